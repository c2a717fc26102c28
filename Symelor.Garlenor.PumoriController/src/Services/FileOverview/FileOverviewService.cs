namespace Symelor.Garlenor.PumoriController.Services.FileOverview
{
    /// <summary>
    /// Lazily created singleton for the file overview service, registered with the service manager
    /// under SAPI 21.
    /// </summary>
    internal class FileOverviewService : Service
    {
        #region Constants

        internal const byte SAPI = 21;

        #endregion

        #region Static Fields and Properties

        private static FileOverviewService _Instance;
        internal static FileOverviewService Instance
        {
            get
            {
                // The instance is created and registered on first access only, so AddService runs
                // once per process.
                if (_Instance == null)
                {
                    _Instance = new FileOverviewService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Gets the SAPI of the file overview service.
        /// </summary>
        internal override byte Sapi => SAPI;

        #endregion

        #region Constructors

        /// <summary>
        /// A singleton - so the constructor is made private.
        /// </summary>
        private FileOverviewService()
        { }

        #endregion
    }
}
