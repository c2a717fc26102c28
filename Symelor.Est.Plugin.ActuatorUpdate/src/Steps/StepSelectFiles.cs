/*
 * Runs the wizard step in which firmware archives from a local folder are compared with those
 * stored on the programmer, and chosen for transfer. Zip files in the chosen folder fill
 * DataContext.FilesOnComputer. A device job reads the programmer's files into
 * DataContext.FilesOnProgrammer, and both lists are shown through grouped collection views.
 * Whenever either list changes, the programmer tree is rebuilt first and then the computer tree,
 * because each computer file's status depends on whether a programmer file has the same name
 * without extension. Connection events reload the programmer list on connect and cancel the wizard
 * once on loss or disconnect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware;
using ActuatorFirmwareData = Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware.ActuatorFirmwareData;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Garlenor.PumoriController.Misc;

namespace Symelor.Est.Plugin.ActuatorUpdate.Steps
{
    class StepSelectFiles : WizardStepBase<ActuatorUpdateData>
    {
        #region Fields

        /// <summary>
        /// Grouped default view over DataContext.FilesOnComputer, created once in OnActivated. The
        /// property getter dereferences it, so it must be set before any read.
        /// </summary>
        private ICollectionView _FilesOnComputer;
        private ICollectionView _FilesOnProgrammer;
        private Structure _StructurePc;
        private Structure _StructurePd;

        #endregion

        #region Control Properties

        /// <summary>
        /// Set on first activation so that the views, grouping, first loads and DataChanged hook
        /// are set up only once per step instance, even if the step is shown again.
        /// </summary>
        private bool HasBeenLoaded { get; set; }
        /// <summary>
        /// Makes the disconnect handling (unsubscribe, message box, Cancel) happen once. It is
        /// reset on each activation.
        /// </summary>
        private bool IsProgrammerDisconnected { get; set; }
        /// <summary>
        /// Lock taken around the check and set of IsProgrammerDisconnected in the connection
        /// handler.
        /// </summary>
        private object ProgrammerDisconnectedLockObject { get; set; }

        #endregion

        #region View Properties

        public ICollectionView FilesOnComputer
        {
            // Refreshes the view on every read, so bindings and the loops in SetupStructurePc and
            // IsOnProgrammer see current contents and grouping.
            get 
            {
                _FilesOnComputer.Refresh();
                return _FilesOnComputer; 
            }

            set
            {
                this._FilesOnComputer = value;
                Notify("FilesOnComputer");
            }
        }

        public ICollectionView FilesOnProgrammer
        {
            get
            {
                _FilesOnProgrammer.Refresh();
                return _FilesOnProgrammer;
            }

            set
            {
                this._FilesOnProgrammer = value;
                Notify("FilesOnProgrammer");
            }
        }

        /// <summary>
        /// Tree built from the computer list by SetupStructurePc. It is always replaced as a whole,
        /// so the setter's notification is what updates the view.
        /// </summary>
        public Structure StructurePc
        {
            get { return _StructurePc; }
            set 
            {
                _StructurePc = value;
                Notify("StructurePc");
            }
        }

        public Structure StructurePd
        {
            get { return _StructurePd; }
            set 
            { 
                _StructurePd = value;
                Notify("StructurePd");
            }
        }

        /// <summary>
        /// Backed by DataContext.ActuatorFwFilesPath, so the folder stored here is the one read on
        /// first activation.
        /// </summary>
        public string LocalFileDirectory
        {
            get { return DataContext.ActuatorFwFilesPath; }

            set
            {
                DataContext.ActuatorFwFilesPath = value;
                Notify("LocalFileDirectory");
            }
        }

        #endregion

        public StepSelectFiles()
            : base(true, false, true, false)
        {
            this.IsProgrammerDisconnected = false;
            // The lock object must exist before any connection event arrives, since the handler
            // locks on it.
            this.ProgrammerDisconnectedLockObject = new Object();
        }

        /// <summary>
        /// Runs on the UI thread: a call from another thread is re-invoked synchronously through
        /// the dispatcher and then returns. ConnectionLost or Disconnected is acted on only the
        /// first time after activation. States other than these and Connected are ignored.
        /// </summary>
        private void OnProgrammerConnectionStateChanged(object sender, ConnectionStateEventArgs args)
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new EventHandler<ConnectionStateEventArgs>(OnProgrammerConnectionStateChanged), sender, args);
                return;
            }

            // A programmer connected while the step is shown has its firmware files read.
            if (args.ConnectionState == ConnectionState.Connected)
            {
                this.LoadFirmwareFromProgrammer();
                return;
            }

            lock (ProgrammerDisconnectedLockObject)
            {
                if (!IsProgrammerDisconnected)
                {
                    if ((args.ConnectionState == ConnectionState.ConnectionLost) || (args.ConnectionState == ConnectionState.Disconnected))
                    {
                        IsProgrammerDisconnected = true;
                        // Unsubscribing here stops further events from reaching this step once it
                        // has decided to cancel. OnActivated subscribes again.
                        Pd1460DeviceManager.Instance.ConnectionStateChanged -= OnProgrammerConnectionStateChanged;

                        MessageBox.Show(TranslationManager.Translate("WizardUpdateActuatorChooseFilesProgrammerDisconnectedMsg"),
                                        TranslationManager.Translate("MainWindowApplicationName"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk);

                        Cancel();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new ProgrammerFileInfo with the same five fields, so the programmer-side entry
        /// does not share the info object with the computer-side entry. Data is assigned as is, not
        /// cloned. Null in gives null out.
        /// </summary>
        private static ProgrammerFileInfo CreateCopy(ProgrammerFileInfo source)
        {
            if (source == null)
            {
                return null;
            }

            return new ProgrammerFileInfo
            {
                FileName = source.FileName,
                FileSize = source.FileSize,
                FolderName = source.FolderName,
                Modified = source.Modified,
                Data = source.Data
            };
        }

        /// <summary>
        /// Rebuilds the computer tree from the current view and sets each file's status on the way.
        /// Example: a.zip locally and a.zip on the programmer both have the name a without
        /// extension, so the local entry becomes OnProgrammer; b.zip with no match stays
        /// OnComputer. It reads FilesOnProgrammer, so the programmer list must be current for the
        /// statuses to be right.
        /// </summary>
        private void SetupStructurePc()
        {
            Structure structure = new Structure();

            foreach (var singleFile in this.FilesOnComputer)
            {
                var singleActuatorFirmwareData = singleFile as ActuatorFirmwareData;

                if (this.IsOnProgrammer(singleActuatorFirmwareData))
                {
                    singleActuatorFirmwareData.Status = ActuatorFirmwareStatus.OnProgrammer;
                }
                else
                {
                    singleActuatorFirmwareData.Status = ActuatorFirmwareStatus.OnComputer;
                }

                structure.AddFirmware(singleFile as ActuatorFirmwareData);
            }

            this.StructurePc = structure;
        }

        /// <summary>
        /// Linear scan with an ordinal, case-sensitive comparison of names without extension.
        /// Folder and group are not compared, so equal names in different groups count as a match.
        /// </summary>
        private bool IsOnProgrammer(ActuatorFirmwareData data)
        {
            foreach (ActuatorFirmwareData fileOnProgrammer in this.FilesOnProgrammer)
            {
                if (string.Equals(data.FileNameWithoutExtension, fileOnProgrammer.FileNameWithoutExtension))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the programmer tree from the programmer view as it stands; the status of these
        /// entries is not touched.
        /// </summary>
        private void SetupStructurePd()
        {
            Structure structure = new Structure();

            foreach (var singleFile in this.FilesOnProgrammer)
            {
                structure.AddFirmware(singleFile as ActuatorFirmwareData);
            }

            this.StructurePd = structure;
        }

        /// <summary>
        /// Handler for the static ActuatorFirmwareData.DataChanged event. The programmer tree comes
        /// first so that SetupStructurePc compares against current data.
        /// </summary>
        private void OnFirmwareDataChanged()
        {
            this.SetupStructurePd();
            this.SetupStructurePc();
        }

        /// <summary>
        /// The translated text is a format string that takes the file or folder name as argument
        /// {0}. With isSilent set, nothing is shown.
        /// </summary>
        private void ShowMessage(string messageKey, string fullFileName, bool isSilent)
        {
            if (isSilent)
            {
                return;
            }

            MessageBox.Show(String.Format(TranslationManager.Translate(messageKey), fullFileName), 
                TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Subscribes to connection changes on every activation, while list setup and the first
        /// loads happen only on the first one. Both views are created before any loading, because
        /// LoadFirmwareFromFolder and SetupStructurePd read them through getters that would fail on
        /// null fields. The folder is read silently, so no message boxes appear when the step
        /// opens.
        /// </summary>
        protected override void OnActivated()
        {
            this.IsProgrammerDisconnected = false;
            Pd1460DeviceManager.Instance.ConnectionStateChanged += OnProgrammerConnectionStateChanged;

            if (!HasBeenLoaded)
            {
                HasBeenLoaded = true;

                if (DataContext.FilesOnComputer == null)
                {
                    DataContext.FilesOnComputer = new ActuatorFirmwareDataCollection("FilesOnComputer");
                }

                // Re-raises the collection's property changes as changes of this step with the
                // same property name, so bindings on those names update.
                DataContext.FilesOnComputer.PropertyChanged += (s, e) => Notify(e.PropertyName);

                // The default view is shared by every binding to the same collection, so the
                // grouping added here applies wherever that view is used.
                ICollectionView filesOnComputer = CollectionViewSource.GetDefaultView(DataContext.FilesOnComputer);
                // Groups items by their Group property, passed through
                // FirmwareGroupValueConverter.
                PropertyGroupDescription filesOnComputerGroupDescription =
                    new PropertyGroupDescription { PropertyName = "Group", Converter = new FirmwareGroupValueConverter() };

                filesOnComputer.GroupDescriptions.Add(filesOnComputerGroupDescription);

                this.FilesOnComputer = filesOnComputer;

                if (DataContext.FilesOnProgrammer == null)
                {
                    DataContext.FilesOnProgrammer = new ActuatorFirmwareDataCollection("FilesOnProgrammer");
                }

                DataContext.FilesOnProgrammer.PropertyChanged += (s, e) => Notify(e.PropertyName);

                ICollectionView filesOnProgrammer = CollectionViewSource.GetDefaultView(DataContext.FilesOnProgrammer);
                PropertyGroupDescription filesOnProgrammerGroupDescription =
                    new PropertyGroupDescription { PropertyName = "Group", Converter = new FirmwareGroupValueConverter() };

                filesOnProgrammer.GroupDescriptions.Add(filesOnProgrammerGroupDescription);

                this.FilesOnProgrammer = filesOnProgrammer;

                this.LoadFirmwareFromFolder(DataContext.ActuatorFwFilesPath, true);
                // Builds the programmer tree from whatever list the data context already holds. A
                // connected programmer is then read as a job, which rebuilds both trees when done.
                this.SetupStructurePd();

                if (Pd1460DeviceManager.Instance.IsProgrammerConnected)
                {
                    this.LoadFirmwareFromProgrammer();
                }

                ActuatorFirmwareData.DataChanged += this.OnFirmwareDataChanged;
            }
        }

        /// <summary>
        /// Drops both subscriptions while the step is not shown.
        /// </summary>
        protected override void OnDeactivated()
        {
            Pd1460DeviceManager.Instance.ConnectionStateChanged -= OnProgrammerConnectionStateChanged;

            ActuatorFirmwareData.DataChanged -= this.OnFirmwareDataChanged;
        }

        protected override IWizardStep OnNext()
        {
            // With nothing marked for adding or deleting, a hint is shown and null is returned
            // instead of the next step.
            if (DataContext.FilesToAdd.Count == 0 && DataContext.FilesToDelete.Count == 0)
            {
                MessageBox.Show(TranslationManager.Translate("WizardUpdateActuatorChooseFilesNoChangesMsg"),
                                TranslationManager.Translate("MainWindowApplicationName"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);

                return null;
            }

            return base.OnNext();
        }

        protected override IWizardStep GetNextStep()
        {
            return WizardContext.GetStep<StepWritingFiles>();
        }

        public override void OnClosing()
        {
            base.OnClosing();

            // Unsubscribes after the base handling, so a closed wizard no longer reacts to
            // programmer connection changes.
            Pd1460DeviceManager.Instance.ConnectionStateChanged -= OnProgrammerConnectionStateChanged;
        }

        /// <summary>
        /// Replaces the computer list with the zip files directly in path; this Directory.GetFiles
        /// overload does not search subfolders. A missing folder or a failed read leaves the list
        /// empty. Only denied access is reported to the user; other errors are only logged. The
        /// path is stored even when nothing was found.
        /// </summary>
        public void LoadFirmwareFromFolder(string path, bool isSilent)
        {
            DataContext.FilesOnComputer.Clear();

            string[] files = new string[0];

            if (Directory.Exists(path))
            {
                try
                {
                    files = Directory.GetFiles(path, "*.zip");
                }
                catch (UnauthorizedAccessException x)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), x);
                    ShowMessage("FolderPathNotAvailableMessage", path, isSilent);
                }
                catch (Exception x)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), x);
                }
            }

            foreach (string singleFile in files)
            {
                // Created for the FilesOnComputer collection with status OnComputer.
                // SetupStructurePc below may change that to OnProgrammer.
                ActuatorFirmwareData data = ActuatorFirmwareData.CreateDataFromFile(singleFile, DataContext.FilesOnComputer, ActuatorFirmwareStatus.OnComputer);

                // Only entries accepted by the signature check are added; rejected files are
                // reported unless isSilent is set.
                if (FirmwareSignatureVisualizer.CheckAndShowMessage(data, singleFile, isSilent))
                {
                    DataContext.FilesOnComputer.Add(data);
                }
            }

            this.SetupStructurePc();
            this.LocalFileDirectory = path;
        }

        /// <summary>
        /// Reads the firmware files on the programmer as a device job. The programmer's list is
        /// filled when the job has run.
        /// </summary>
        private void LoadFirmwareFromProgrammer()
        {
            Job job = new Job(new ReadActuatorFirmwareFilesTask());
            job.Executed += this.OnReadActuatorFirmwareFilesTaskExecuted;

            job.Execute();
        }

        private void OnReadActuatorFirmwareFilesTaskExecuted(object sender, JobExecutedEventArgs args)
        {
            // Job completion may arrive on a worker thread, and the lists are bound to the view.
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new JobExecutedEventHandler(OnReadActuatorFirmwareFilesTaskExecuted), sender, args);
                return;
            }

            // On failure the programmer list and both trees keep their earlier contents, and only
            // a warning is logged.
            if (args.Result != CommandResult.Successful)
            {
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, "The firmware files on the programmer could not be read: " + args.Result);
                return;
            }

            // Single throws unless exactly one ReadActuatorFirmwareFilesTask is among the executed
            // tasks; the job was built with one such task.
            DataContext.SetFilesOnProgrammer(args.ExecutedJob.ExecutedTasks.OfType<ReadActuatorFirmwareFilesTask>().Single().ActuatorFirmwareInfos);

            // As after adding: the programmer tree first, then the computer-side statuses.
            this.SetupStructurePd();
            this.SetupStructurePc();
        }

        /// <summary>
        /// Changes only the lists, not the device: each selected computer entry is copied into
        /// FilesOnProgrammer with fresh copies of its file infos. Duplicates are not checked, so a
        /// file passed twice is added twice. The matching computer entries then become OnProgrammer
        /// through the name comparison in SetupStructurePc.
        /// </summary>
        public void AddFilesToProgrammer(List<ActuatorFirmwareData> actuatorFirmwareDatas)
        {
            foreach (var singleAf in actuatorFirmwareDatas)
            {
                ActuatorFirmwareData copy = new ActuatorFirmwareData(DataContext.FilesOnProgrammer)
                {
                    FullFileName = singleAf.FullFileName,
                    Group = singleAf.Group,
                    Status = ActuatorFirmwareStatus.OnComputer,
                    ActuatorFirmwareFileInfo = CreateCopy(singleAf.ActuatorFirmwareFileInfo),
                    LegicOsFileInfo = CreateCopy(singleAf.LegicOsFileInfo),
                    LegicOsmFileInfo = CreateCopy(singleAf.LegicOsmFileInfo),
                    LegicOs5FileInfo = CreateCopy(singleAf.LegicOs5FileInfo),
                    EmberFirmwareFileInfo = CreateCopy(singleAf.EmberFirmwareFileInfo),
                    ActuatorFirmwareLinkFile = CreateCopy(singleAf.ActuatorFirmwareLinkFile),
                    BluetoothApplicationFileInfo = CreateCopy(singleAf.BluetoothApplicationFileInfo),
                    BluetoothBootloaderFileInfo = CreateCopy(singleAf.BluetoothBootloaderFileInfo)
                };

                DataContext.FilesOnProgrammer.Add(copy);
            }

            this.SetupStructurePd();
            this.SetupStructurePc();
        }
    }
}
