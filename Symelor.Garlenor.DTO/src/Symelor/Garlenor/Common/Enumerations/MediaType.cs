namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The role of a medium in the system (user, master, security card, ...). Set by name only.
    /// </summary>
    public enum MediaType
    {
        Undefined,
        UndefinedTransponder,
        User,
        UserMedia,
        MasterA,
        MasterB,
        MasterMedia,
        SecurityMedia,
        ScC1,
        ScC2,
        StandardTransponder,
        MasterCard,
        ChallengeCard,
        MobileKey,
        // Other names of the system cards CreateScC1/CreateScC2 make (IAM or SAM segment with
        // function level 1 or 63, and the stamp+F0 data segment).
        StandardCard = ScC1,
        IntegrityCard = ScC2
    }
}
