/*
 * Deletes each given firmware and link file by walking the programmer's directories. The task
 * first asks for the current directory. When that answer arrives, it queues, for every file in
 * turn, the commands that move from where the previous file left off to the file's directory,
 * followed by the delete. Directories come from WriteActuatorFirmwareFilesTask.GetDirectories, so
 * both tasks agree on where a file lives.
 */
using System.Collections.Generic;
using System.Linq;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware
{
    /// <summary>
    /// Deletes actuator firmware files and their link files from the programmer, each from the
    /// directory <see cref="WriteActuatorFirmwareFilesTask"/> writes it to.
    /// </summary>
    public class DeleteActuatorFirmwareFilesTask : Task
    {
        private List<ProgrammerFileInfo> Files { get; set; }

        public DeleteActuatorFirmwareFilesTask(List<ActuatorFirmwareInfo> actuatorFirmwareInfos)
        {
            // Null files of an info are dropped, so an info without a link file contributes only
            // its firmware file.
            Files = actuatorFirmwareInfos
                .SelectMany(info => new[] { info.ActuatorFirmwareFile, info.ActuatorFirmwareLinkFile })
                .Where(file => file != null)
                .ToList();

            AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
            {
                return false;
            }

            var getCurrentDirectory = executedCommand as GetCurrentDirectoryCommand;
            if (getCurrentDirectory != null)
            {
                string currentDirectory = getCurrentDirectory.FullDirectoryName;
                var commands = new List<ICommand>();
                foreach (var file in Files)
                {
                    string directory = "/" + string.Join("/", WriteActuatorFirmwareFilesTask.GetDirectories(file));
                    commands.AddRange(TaskHelper.GetCommandsForChangeDirectory(currentDirectory, directory));
                    commands.Add(new DeleteFileCommand(file.FileName));
                    // Tracks where the queued commands leave the programmer, so the next file's
                    // directory change starts from there rather than from the directory first
                    // reported.
                    currentDirectory = directory;
                }
                AddCommands(commands);
                // One step for the directory query already done plus one per queued command.
                TotalSteps = 1 + commands.Count;
            }

            return true;
        }
    }
}
