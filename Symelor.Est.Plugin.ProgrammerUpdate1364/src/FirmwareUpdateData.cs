using System.ComponentModel;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364
{
    /// <summary>
    /// Carries the chosen package, the files extracted from it and the result between the wizard
    /// steps. Only ZipFullFileName raises PropertyChanged: the choose-file step checks the package
    /// again on every change.
    /// </summary>
    public class FirmwareUpdateData : INotifyPropertyChanged
    {
        private string _ZipFullFileName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ZipFullFileName
        {
            get { return _ZipFullFileName; }
            set
            {
                _ZipFullFileName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ZipFullFileName"));
            }
        }

        public string FirmwareUpdateFullFileName { get; set; }

        public string LanguageUpdateFullFileName { get; set; }

        public string FirmwareVersionFile { get; set; }

        public bool IsUpdatedFirmwareHostMode { get; set; }

        public UpdateResult Result { get; set; }
    }
}
