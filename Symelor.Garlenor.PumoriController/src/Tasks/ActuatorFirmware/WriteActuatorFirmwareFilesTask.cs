/*
 * Uploads a set of firmware files in one pass, queued once the current directory is known.
 * Starting from the root, each file gets a create and a change for every directory level, a delete
 * and a write of the file, then one change back up per level. Each file's commands therefore start
 * and end at the root. Results of directory creation are ignored in both result handlers; any
 * other unsuccessful result makes CommandExecuted return false.
 */
using System.Collections.Generic;
using System.Linq;

using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware
{
    /// <summary>
    /// Writes actuator firmware files to the programmer: the firmware and its link file into
    /// /FIRMWARE/&lt;FolderName&gt;, the shared components (Legic OS, Ember, Bluetooth) into their
    /// own directories at the root. Missing directories are created. Files are written in
    /// ascending DownloadOrder, each one replacing a file of the same name.
    /// </summary>
    public class WriteActuatorFirmwareFilesTask : Task
    {
        private static readonly string[] RootDirectoryNames =
        {
            TaskHelper.LegicOsDirectoryName, TaskHelper.LegicOsmDirectoryName, TaskHelper.LegicOs5DirectoryName,
            TaskHelper.EmberFirmwareDirectoryName, TaskHelper.BluetoothApplicationFirmwareDirectoryName,
            TaskHelper.BluetoothBootloaderFirmwareDirectoryName, TaskHelper.FirmwareDirectoryName
        };

        private List<ProgrammerFileInfo> Files { get; set; }

        public WriteActuatorFirmwareFilesTask(List<ActuatorFirmwareInfo> actuatorFirmwareInfos)
        {
            // OrderBy keeps the original order for equal DownloadOrder values, so within one info
            // the link file stays ahead of the firmware file.
            Files = actuatorFirmwareInfos
                .SelectMany(info => new[]
                {
                    info.LegicOsFile, info.LegicOsmFile, info.LegicOs5File, info.EmberFirmwareFile,
                    info.BluetoothApplicationFileInfo, info.BluetoothBootloaderFileInfo,
                    info.ActuatorFirmwareLinkFile, info.ActuatorFirmwareFile
                })
                .Where(file => file != null)
                .OrderBy(file => file.DownloadOrder)
                .ToList();

            AddCommand(new GetCurrentDirectoryCommand());
        }

        /// <summary>
        /// The directories from the root to where the file belongs.
        /// </summary>
        internal static string[] GetDirectories(ProgrammerFileInfo file)
        {
            // The name match is case-sensitive. A FolderName equal to one of these names,
            // including the firmware directory name itself, puts the file directly under the root.
            // Any other name, e.g. a group folder G, gives two levels: the firmware directory,
            // then G.
            if (RootDirectoryNames.Contains(file.FolderName))
            {
                return new[] { file.FolderName };
            }
            return new[] { TaskHelper.FirmwareDirectoryName, file.FolderName };
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            // An existing directory is no error here.
            if (executedCommand is CreateDirectoryCommand)
            {
                return true;
            }

            if (result != CommandResult.Successful)
            {
                return false;
            }

            var getCurrentDirectory = executedCommand as GetCurrentDirectoryCommand;
            if (getCurrentDirectory != null)
            {
                var commands = TaskHelper.GetCommandsForChangeDirectory(getCurrentDirectory.FullDirectoryName, "/");
                foreach (var file in Files)
                {
                    var directories = GetDirectories(file);
                    foreach (var directory in directories)
                    {
                        // For a group folder G this adds a create and a change for the firmware
                        // directory and then for G. With the delete, the write and the two changes
                        // to the parent below, that makes eight commands.
                        commands.Add(new CreateDirectoryCommand(directory));
                        commands.Add(new ChangeDirectoryCommand(directory));
                    }
                    commands.Add(new DeleteFileCommand(file.FileName));
                    commands.Add(new WriteFileCommand(file.FileName, file.Data));
                    foreach (var directory in directories)
                    {
                        commands.Add(new ChangeDirectoryCommand(".."));
                    }
                }
                AddCommands(commands);
                // The directory query counts one step. Each queued command counts its own
                // TotalSteps but at least one, so commands reporting more steps weigh more.
                TotalSteps = 1 + commands.Sum(command => System.Math.Max(1, ((Command)command).TotalSteps));
            }

            return true;
        }

        protected override bool CommandExecuted(CommandExecutedEventArgs args)
        {
            // The base handler is not reached for directory creation, matching the early return in
            // the other overload.
            return args.ExecutedCommand is CreateDirectoryCommand || base.CommandExecuted(args);
        }
    }
}
