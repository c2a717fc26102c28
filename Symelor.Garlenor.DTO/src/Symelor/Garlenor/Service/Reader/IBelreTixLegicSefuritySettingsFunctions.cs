using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The LEGIC security settings the reader works with.
    /// </summary>
    public interface IBelreTixLegicSefuritySettingsFunctions
    {
        LegicSecuritySettings LegicSecuritySettings { set; }
    }
}
