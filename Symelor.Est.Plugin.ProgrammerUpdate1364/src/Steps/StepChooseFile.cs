/*
 * Lets the user pick a firmware zip package and, when Next is pressed, unpacks it for the later
 * steps. Every change notification from the shared DataContext reruns the validation. It enables
 * Next only for an existing .zip path containing "KEF_" whose archive holds a non-empty .bin
 * entry, and it fills the language list from the non-empty .lng entries. On Next, exactly one
 * programmer must be on USB. The chosen .lng and the .bin are then written to the temp folder,
 * their paths go into DataContext, and the firmware version is read from the .bin.
 */
using Symelor.Shared.Drivers;
using Symelor.Shared.Drivers.Usb.Ftdi;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Symelor.Est.Plugin.ProgrammerUpdate1364.Steps
{
    public class StepChooseFile : WizardStepBase<FirmwareUpdateData>
    {
        /// <summary>
        /// Pairs the text shown in the language list with the archive entry name that is extracted
        /// when that language is chosen.
        /// </summary>
        public class LanguagePair
        {
            public string DisplayName { get; set; }
            public string LanguageFile { get; set; }
        }

        private bool _IsLanguageComboBoxVisible;
        private bool _IsLanguageComboBoxEnabled;

        /// <summary>
        /// AvailableLanguageFiles is the backing list and AllAvailableLanguageFiles the view over
        /// it; the view does not see changes to the list until Refresh is called.
        /// </summary>
        public List<LanguagePair> AvailableLanguageFiles { get; set; }

        public CollectionView AllAvailableLanguageFiles { get; set; }

        public string SelectedLanguageFile
        {
            get
            {
                // The view's current item is the selection. It is null when the package has no
                // language entries, and then OnNext extracts no .lng file.
                LanguagePair lngPair = AllAvailableLanguageFiles.CurrentItem as LanguagePair;
                if (lngPair != null)
                {
                    return lngPair.LanguageFile;
                }
                return null;
            }
        }

        public bool IsLanguageComboBoxVisible
        {
            get
            {
                return _IsLanguageComboBoxVisible;
            }
            set
            {
                ChangeAndNotify(ref _IsLanguageComboBoxVisible, value, "IsLanguageComboBoxVisible");
            }
        }

        public bool IsLanguageComboBoxEnabled
        {
            get
            {
                return _IsLanguageComboBoxEnabled;
            }
            set
            {
                ChangeAndNotify(ref _IsLanguageComboBoxEnabled, value, "IsLanguageComboBoxEnabled");
            }
        }

        public StepChooseFile() : base(false, false, true, false)
        {
            AvailableLanguageFiles = new List<LanguagePair>();
            AllAvailableLanguageFiles = new CollectionView(AvailableLanguageFiles);
        }

        #region private methods

        /// <summary>
        /// Returns true at the first .bin entry with a non-zero uncompressed length. EndsWith with
        /// the invariant culture is case-sensitive, so an entry ending in .BIN does not count. Only
        /// InvalidDataException is caught here, so other errors while opening the file propagate.
        /// </summary>
        private bool IsZipFileOk()
        {
            try
            {
                using (var zipArchive = new ZipArchive(File.OpenRead(DataContext.ZipFullFileName)))
                {
                    foreach (ZipArchiveEntry entry in zipArchive.Entries)
                    {
                        if (entry.Name.EndsWith(".bin", StringComparison.InvariantCulture))
                        {
                            if (entry.Length > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                // A corrupt archive, or a file that is no zip at all, is not usable either.
            }
            return false;
        }

        /// <summary>
        /// Collects the entry names, not paths, of non-empty .lng entries in archive order. It has
        /// no exception handling and is only called after IsZipFileOk accepted the same archive.
        /// </summary>
        private List<string> GetLanguageFiles()
        {
            List<string> lngFiles = new List<string>();
            using (var zipArchive = new ZipArchive(File.OpenRead(DataContext.ZipFullFileName)))
            {
                foreach (ZipArchiveEntry entry in zipArchive.Entries)
                {
                    if (entry.Name.EndsWith(".lng", StringComparison.InvariantCulture))
                    {
                        if (entry.Length > 0)
                        {
                            lngFiles.Add(entry.Name);
                        }
                    }
                }
            }
            return lngFiles;
        }

        /// <summary>
        /// Reads until the buffer is full or the entry ends, since one Read of a compressed stream
        /// may return less; the buffer length comes from the entry's uncompressed Length.
        /// </summary>
        private void CreateFile(string fullFileName, ZipArchiveEntry zipArchiveEntry)
        {
            // FileMode.Create overwrites a file of the same name left in the temp folder by an
            // earlier run.
            using (var fileStream = new FileStream(fullFileName, FileMode.Create))
            {
                byte[] buffer = new byte[zipArchiveEntry.Length];
                using (Stream stream = zipArchiveEntry.Open())
                {
                    int offset = 0;
                    int read;
                    while (offset < buffer.Length && (read = stream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }
                fileStream.Write(buffer, 0, buffer.Length);
            }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Scans the file for the first occurrence of "KEF_" and returns the 11 ASCII characters
        /// that start there. It returns null when the file is missing or holds no marker.
        /// </summary>
        internal static string GetFirmwareVersion(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    // The whole file is loaded into memory so the search runs over a byte array.
                    byte[] bytes = new byte[fileInfo.Length];
                    fileStream.Read(bytes, 0, bytes.Length);

                    for (int i = 0; i + 11 <= fileInfo.Length; i++)
                    {
                        // The byte check is a cheap prefilter before decoding four characters. The
                        // loop stops where fewer than the 11 bytes of a version remain, so a
                        // marker there counts as none.
                        if (bytes[i] == 0x4B && Encoding.ASCII.GetString(bytes, i, 4).Equals("KEF_"))
                        {
                            return Encoding.ASCII.GetString(bytes, i, 11);
                        }
                    }

                    fileStream.Close();
                }
            }
            return null;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The handler is subscribed before the first check, so later changes to the path are
        /// revalidated. It is then called directly with nulls, which it ignores, so the preselected
        /// path is validated as soon as the step opens.
        /// </summary>
        protected override void OnActivated()
        {
            DataContext.PropertyChanged += OnDataContextPropertyChanged;
            OnDataContextPropertyChanged(null, null);
        }

        protected override IWizardStep OnNext()
        {
            //Check if there are any programmers on USB
            DeviceManager deviceManager;
            FtdiSettings ftdiSettings = new FtdiSettings()
            {
                Baudrate = 38400,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                ReadTimeOut = 1000,
                WriteTimeOut = 1000
            };
            deviceManager = new FtdiDeviceManager(0x0403, 0xD7F8, ftdiSettings);
            var devices = deviceManager.Lookup();
            // With no programmer, or with more than one, a message is shown and returning null
            // keeps the wizard on this step.
            if (devices.Count == 0)
            {
                string message = TranslationManager.Translate("WizardPd1364FwChooseFileNoneProgrammer");
                string caption = TranslationManager.Translate("WizardPd1364FwTitle");
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }
            else if (devices.Count > 1)
            {
                string message = TranslationManager.Translate("WizardPd1364FwChooseFileTooManyProgrammers");
                string caption = TranslationManager.Translate("WizardPd1364FwTitle");
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }

            //Create files from zip
            string tempPath = Path.GetTempPath();
            // Reset so a stale language file from an earlier pass is not used. Only the language
            // chosen in the list is extracted; when several ".bin" entries match, the last one wins.
            DataContext.LanguageUpdateFullFileName = null;
            // Entry names exclude their folder inside the archive, so each file lands directly in
            // the temp folder under its bare name.
            using (var zipArchive = new ZipArchive(File.OpenRead(DataContext.ZipFullFileName)))
            {
                foreach (ZipArchiveEntry entry in zipArchive.Entries)
                {
                    if (entry.Name.EndsWith(".lng", StringComparison.InvariantCulture) && entry.Length > 0 && entry.Name == SelectedLanguageFile)
                    {
                        string lngFilePath = Path.Combine(tempPath, entry.Name);
                        DataContext.LanguageUpdateFullFileName = lngFilePath;
                        CreateFile(lngFilePath, entry);
                    }
                    else if (entry.Name.EndsWith(".bin", StringComparison.InvariantCulture) && entry.Length > 0)
                    {
                        string binFilePath = Path.Combine(tempPath, entry.Name);
                        // IsZipFileOk already required a non-empty .bin entry, so this branch runs
                        // at least once for the archive that validation accepted.
                        DataContext.FirmwareUpdateFullFileName = binFilePath;
                        CreateFile(binFilePath, entry);
                    }
                }
            }
            // The version is null if the ".bin" holds no marker: such a package is refused and the
            // wizard stays on this step. A version found has the 11 characters the Substring needs.
            DataContext.FirmwareVersionFile = GetFirmwareVersion(DataContext.FirmwareUpdateFullFileName);
            if (DataContext.FirmwareVersionFile == null)
            {
                string message = TranslationManager.Translate("WizardPdFwChooseFileFileInvalidMsg");
                string caption = TranslationManager.Translate("WizardPd1364FwTitle");
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }

            //Check if new firmware is already host mode 
            if (string.Equals(DataContext.FirmwareVersionFile.Substring(9, 2),"HA") || string.Equals(DataContext.FirmwareVersionFile.Substring(9, 2), "IA"))
            {
                // Characters 9 and 10 are the last two of the 11-character version, so a version
                // ending in "HA" or "IA" marks the new firmware as host mode.
                DataContext.IsUpdatedFirmwareHostMode = true;
            }
            else
            {
                // Any other ending, such as "GA", gives false. The flag is set on every successful
                // Next, so it never keeps a value from an earlier package.
                DataContext.IsUpdatedFirmwareHostMode = false;
            }
            // Only reached after the programmer count, the extraction and the version check have
            // all passed.
            return base.OnNext();
        }

        #endregion

        /// <summary>
        /// The sender and event arguments are not read, so any property change on DataContext,
        /// whichever property it names, reruns the full check.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The list and the combo box are reset first, so a path rejected below leaves no
            // languages from the previous package.
            IsLanguageComboBoxVisible = false;
            AvailableLanguageFiles.Clear();

            if (string.IsNullOrWhiteSpace(DataContext.ZipFullFileName) == true)
            {
                CanNext = false;
                return;
            }

            if (File.Exists(DataContext.ZipFullFileName) == false)
            {
                CanNext = false;
                return;
            }

            if (DataContext.ZipFullFileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase) == false)
            {
                CanNext = false;
                return;
            }
            if (DataContext.ZipFullFileName.Contains("KEF_") == false)
            {
                CanNext = false;
                return;
            }

            if (IsZipFileOk() == false)
            {
                CanNext = false;
                return;
            }

            List<string> lngFiles =  GetLanguageFiles();
            foreach (string lngFile in lngFiles)
            {
                // Drops the first 18 characters and the 4-character ".lng" extension. For a
                // 24-character name, only the characters at indexes 18 and 19 remain as the
                // display name.
                string displayName = lngFile.Remove(0, 18);
                displayName = displayName.Remove(displayName.Length - 4, 4);
                AvailableLanguageFiles.Add(new LanguagePair()
                {
                    LanguageFile = lngFile, DisplayName = displayName
                });
            }
            // Refresh makes the view pick up the rebuilt list. Moving to the first item then gives
            // SelectedLanguageFile a value without any user action.
            AllAvailableLanguageFiles.Refresh();
            //Select first language
            AllAvailableLanguageFiles.MoveCurrentToFirst();

            // With one language the box is shown but cannot be changed. With none it is hidden,
            // and Next is still allowed.
            IsLanguageComboBoxEnabled = AvailableLanguageFiles.Count > 1;
            IsLanguageComboBoxVisible = AvailableLanguageFiles.Count > 0;
            CanNext = true;
        }
    }
}
