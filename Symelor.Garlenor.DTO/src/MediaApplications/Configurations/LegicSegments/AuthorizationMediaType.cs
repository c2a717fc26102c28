namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Value 1 is not assigned.
    /// </summary>
    public enum AuthorizationMediaType : byte
    {
        //Legic Segment Authorization media types
        NoMaster = 0x00, //	not used (IAM Light Authorization through DFAA area)	
        SAMPlus = 2, //	SAM Authorization for SAM, IAM, XAM
        IAMPlus = 3, //	IAM Authorization for GAM, MolD(Locker)
        Single = NoMaster,
    }
}
