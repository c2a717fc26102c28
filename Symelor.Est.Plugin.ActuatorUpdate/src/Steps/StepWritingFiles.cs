/*
 * Carries out on the programmer the changes chosen in StepSelectFiles, then moves to StepFinished.
 * On activation, the files marked for deletion are removed by one device job. Only when that job
 * reports Success does a second job write the files marked for adding; either phase is skipped
 * when its list is null or empty. Job progress is shown through Progress, while Status and
 * StatusText tell which phase runs. The last job result is kept in DataContext.Result for the
 * following step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware;
using Symelor.Garlenor.PumoriController;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware;
using Symelor.Garlenor.PumoriController.Tasks;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Wpf.Wizard;

namespace Symelor.Est.Plugin.ActuatorUpdate.Steps
{
    public class StepWritingFiles : WizardStepBase<ActuatorUpdateData>
    {
        #region Fields
        
        private UpdatingStatus _Status;
        private string _StatusText;
        /// <summary>
        /// Both phases write into this one value from the running job's Executing events.
        /// </summary>
        private int _Progress;

        #endregion

        #region View Properties

        public UpdatingStatus Status
        {
            get
            {
                return this._Status;
            }

            set
            {
                this._Status = value;
                Notify("Status");
            }
        }

        public int Progress
        {
            get { return _Progress; }
            set
            {
                _Progress = value;
                Notify("Progress");
            }
        }

        public string StatusText
        {
            get { return _StatusText; }
            set
            {
                // Raises a change only when the text differs, unlike Status and Progress, which
                // notify on every set.
                if (this._StatusText != value)
                {
                    this._StatusText = value;
                    Notify("StatusText");
                }
            }
        }
        #endregion

        public StepWritingFiles()
            : base(false, false, false, false)
        {
            // Back stays disabled for the whole step, including after a job fails.
            this.CanBack = false;
        }

        #region Overrides

        /// <summary>
        /// Starts the chain DeleteFiles, WriteFiles, FinishedUpdating. Each link is started from
        /// the previous job's completion handler, not from here.
        /// </summary>
        protected override void OnActivated()
        {
            this.DeleteFiles();
        }

        private void OnTaskExecuting(object sender, JobExecutingEventArgs args)
        {
            this.Progress = args.Progress;
        }

        /// <summary>
        /// The result is stored before branching. After a failed delete, DataContext.Result holds
        /// that failure and no file is written. On Success it is overwritten by the write job's
        /// result if a write job runs, and otherwise it stays Success.
        /// </summary>
        private void OnDeleteActuatorFirmwareFilesTaskExecuted(object sender, JobExecutedEventArgs args)
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new JobExecutedEventHandler(OnDeleteActuatorFirmwareFilesTaskExecuted), sender, args);
                return;
            }

            // Written on the UI thread, after the dispatcher check above.
            DataContext.Result = args.Result;

            if (args.Result == CommandResult.Success)
            {
                this.WriteFiles();
            }
            else
            {
                FinishedUpdating();
            }
        }

        private void OnWriteActuatorFirmwareFilesTaskExecuted(object sender, JobExecutedEventArgs args)
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new JobExecutedEventHandler(OnWriteActuatorFirmwareFilesTaskExecuted), sender, args);
                return;
            }

            DataContext.Result = args.Result;

            // Whatever the write result, the wizard goes on to StepFinished, and the result is
            // passed on in DataContext.Result.
            FinishedUpdating();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the firmware file and the link file of each entry are sent for deletion. The
        /// entry's other file infos are not included.
        /// </summary>
        private void DeleteFiles()
        {
            var filesToDelete = DataContext.FilesToDelete;

            if (filesToDelete != null && filesToDelete.Count > 0)
            {
                Status = UpdatingStatus.Deleting;
                StatusText = TranslationManager.Translate("WizardUpdateActuatorChooseFilesDeletingInfo");

                List<ActuatorFirmwareInfo> setups = new List<ActuatorFirmwareInfo>();
                foreach (ActuatorFirmwareData data in filesToDelete)
                {
                    setups.Add(new ActuatorFirmwareInfo
                    {
                        ActuatorFirmwareFile = data.ActuatorFirmwareFileInfo,
                        ActuatorFirmwareLinkFile = data.ActuatorFirmwareLinkFile,
                    });
                }

                Job job = new Job(new DeleteActuatorFirmwareFilesTask(setups));
                job.Executing += this.OnTaskExecuting;
                job.Executed += this.OnDeleteActuatorFirmwareFilesTaskExecuted;

                job.Execute();
            }
            else
            {
                this.WriteFiles();
            }
        }

        /// <summary>
        /// Builds one ActuatorFirmwareInfo per file to add. Firmware and link file go into the
        /// folder named by the first four characters of Group, so Group must be at least four
        /// characters long or Substring throws; for example Group "ABCD-1" gives folder "ABCD".
        /// ActuatorFirmwareFileInfo is dereferenced here, so each entry must have it.
        /// </summary>
        private void WriteFiles()
        {
            var filesToAdd = DataContext.FilesToAdd;

            if (filesToAdd != null && filesToAdd.Count > 0)
            {
                Status = UpdatingStatus.Writing;
                StatusText = TranslationManager.Translate("WizardUpdateActuatorChooseFilesWritingInfo");

                List<ActuatorFirmwareInfo> setups = new List<ActuatorFirmwareInfo>();
                foreach (ActuatorFirmwareData data in filesToAdd)
                {
                    var setup = new ActuatorFirmwareInfo();
                    setup.ActuatorFirmwareFile = new ProgrammerFileInfo
                    {
                        FileName = data.ActuatorFirmwareFileInfo.FileName,
                        FolderName = data.Group.Substring(0, 4),
                        Data = data.ActuatorFirmwareFileInfo.Data,
                        DownloadOrder = 2
                    };

                    // Ember, Legic and Bluetooth files are added only when the entry has a link
                    // file. Each goes to its own fixed folder from TaskHelper instead of the group
                    // folder, and none gets a DownloadOrder.
                    if (data.ActuatorFirmwareLinkFile != null)
                    {
                        setup.ActuatorFirmwareLinkFile = new ProgrammerFileInfo
                        {
                            FileName = data.ActuatorFirmwareLinkFile.FileName,
                            FolderName = data.Group.Substring(0, 4),
                            Data = data.ActuatorFirmwareLinkFile.Data,
                            DownloadOrder = 1
                        };

                        if (data.EmberFirmwareFileInfo != null)
                        {
                            setup.EmberFirmwareFile = new ProgrammerFileInfo
                            {
                                FileName = data.EmberFirmwareFileInfo.FileName,
                                FolderName = TaskHelper.EmberFirmwareDirectoryName,
                                Data = data.EmberFirmwareFileInfo.Data
                            };
                        }

                        if (data.LegicOsFileInfo != null)
                        {
                            setup.LegicOsFile = new ProgrammerFileInfo
                            {
                                FileName = data.LegicOsFileInfo.FileName,
                                FolderName = TaskHelper.LegicOsDirectoryName,
                                Data = data.LegicOsFileInfo.Data
                            };
                        }

                        if (data.LegicOsmFileInfo != null)
                        {
                            setup.LegicOsmFile = new ProgrammerFileInfo
                            {
                                FileName = data.LegicOsmFileInfo.FileName,
                                FolderName = TaskHelper.LegicOsmDirectoryName,
                                Data = data.LegicOsmFileInfo.Data
                            };
                        }

                        if (data.LegicOs5FileInfo != null)
                        {
                            setup.LegicOs5File = new ProgrammerFileInfo
                            {
                                FileName = data.LegicOs5FileInfo.FileName,
                                FolderName = TaskHelper.LegicOs5DirectoryName,
                                Data = data.LegicOs5FileInfo.Data
                            };
                        }

                        if (data.BluetoothApplicationFileInfo != null)
                        {
                            setup.BluetoothApplicationFileInfo = new ProgrammerFileInfo
                            {
                                FileName = data.BluetoothApplicationFileInfo.FileName,
                                FolderName = TaskHelper.BluetoothApplicationFirmwareDirectoryName,
                                Data = data.BluetoothApplicationFileInfo.Data
                            };
                        }

                        if (data.BluetoothBootloaderFileInfo != null)
                        {
                            setup.BluetoothBootloaderFileInfo = new ProgrammerFileInfo
                            {
                                FileName = data.BluetoothBootloaderFileInfo.FileName,
                                FolderName = TaskHelper.BluetoothBootloaderFirmwareDirectoryName,
                                Data = data.BluetoothBootloaderFileInfo.Data
                            };
                        }
                    }

                    setups.Add(setup);
                }

                // All entries go into one task and one job, so the whole list gets a single
                // result.
                Job job = new Job(new WriteActuatorFirmwareFilesTask(setups));
                job.Executing += this.OnTaskExecuting;
                job.Executed += this.OnWriteActuatorFirmwareFilesTaskExecuted;

                job.Execute();

            }
            else
            {
                this.FinishedUpdating();
            }
        }

        private void FinishedUpdating()
        {
            // Makes StepFinished current directly, without going through the Next handling.
            this.WizardContext.SetCurrentStep(this.WizardContext.GetStep<StepFinished>());
        }

        #endregion
    }
}
