/*
 * Pairs one DesFire file with one Classic file as two independent, settable references. Nothing
 * here links or checks them, so either one may be null.
 */
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Mifare file pair class
    /// </summary>
    public class MifareFilePair
    {
        public DesFireFile DesFireFile
        {
            get;
            set;
        }

        public ClassicFile ClassicFile
        {
            get;
            set;
        }
    }
}
