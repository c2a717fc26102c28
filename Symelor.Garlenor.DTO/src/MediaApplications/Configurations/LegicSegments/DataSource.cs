namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    /// <summary>
    /// Values correspond to element 'DataSource' of type 'enumDataSource'
    /// </summary>
    public enum DataSource : byte
    {
        /// <summary>
        /// Source of the data.
        /// </summary>
        Data = 0,
        Stamp = 1,
        Manual = 2,
        Evd = Data,
    }
}
