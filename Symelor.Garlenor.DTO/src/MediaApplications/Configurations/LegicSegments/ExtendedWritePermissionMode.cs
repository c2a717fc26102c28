namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element 'XWP' of type 'enumXWP'.
    /// </summary>
    public enum ExtendedWritePermissionMode : byte
    {
        /// <summary>
        /// Values 0 to 2 mirror WriteExceptionMode.
        /// </summary>
        AnyWrite = 0,
        OnlyDecrementally = 1,
        OnlyIncrementally = 2,
        NoExtendedWritePermission = AnyWrite,
        On = 3,
        Part = 4,
        OrganisationOrMasterKey = 5,
    }
}
