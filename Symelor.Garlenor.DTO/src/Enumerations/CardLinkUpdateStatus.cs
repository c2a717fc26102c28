namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Zero means success; nonzero codes name the failure from reading the definition file.
    /// </summary>
    public enum CardLinkUpdateStatus : int
    {
        /// <summary>The CardLink was updated succesfully</summary>
        Successful = 0,
        /// <summary>Error while reading CardLink Definition File</summary>
        SizeError = 1,
        /// <summary>CRC error while reading CardLink Definition File</summary>
        CrcError = 2,
        /// <summary>Indicates a data inconsistency in the read CardLink Definition File</summary>
        InconsistentData = 3,
    }
}
