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
        StandardCard,
        StandardTransponder,
        IntegrityCard,
        MasterCard,
        ChallengeCard,
        MobileKey
    }
}
