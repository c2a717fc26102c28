/*
 * Walks the programmer's drive three levels deep to find firmware files. Once the current
 * directory is known, it moves to the root and lists it. The root listing queues a listing of the
 * firmware directory. That listing queues one listing per group directory, placed between a change
 * into the group and a change back out. Each group listing turns its plain files into
 * ActuatorFirmwareInfo entries. Each GetDirectoryInfoCommand is queued together with its path in
 * DirectoriesToList, so answers are matched to directories by their order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.FileSystem;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks.ActuatorFirmware
{
    /// <summary>
    /// Lists the actuator firmware files on the programmer: one <see cref="ActuatorFirmwareInfo"/>
    /// for each firmware file in a directory /FIRMWARE/&lt;FolderName&gt;, with the link file (*.lnk)
    /// of the same name beside it, as <see cref="WriteActuatorFirmwareFilesTask"/> writes them and
    /// <see cref="DeleteActuatorFirmwareFilesTask"/> deletes them. No /FIRMWARE gives an empty list.
    /// </summary>
    public class ReadActuatorFirmwareFilesTask : Task
    {
        private const string RootDirectory = "/";
        private static readonly string FirmwareDirectory = RootDirectory + TaskHelper.FirmwareDirectoryName;

        /// <summary>
        /// The directories whose listings are queued, in the order they are listed.
        /// </summary>
        private Queue<string> DirectoriesToList { get; set; }

        public List<ActuatorFirmwareInfo> ActuatorFirmwareInfos { get; private set; }

        public ReadActuatorFirmwareFilesTask()
        {
            DirectoriesToList = new Queue<string>();
            ActuatorFirmwareInfos = new List<ActuatorFirmwareInfo>();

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
                AddCommands(TaskHelper.GetCommandsForChangeDirectory(getCurrentDirectory.FullDirectoryName, RootDirectory));
                List(RootDirectory);
            }

            var getDirectoryInfo = executedCommand as GetDirectoryInfoCommand;
            if (getDirectoryInfo != null)
            {
                string directory = DirectoriesToList.Dequeue();
                // Names of the real subdirectories of the listed directory; plain files are used
                // only in the group branch below.
                var directories = getDirectoryInfo.FilesAndDirectories.Where(entry => entry.IsRealDirectory).Select(entry => entry.Name);

                if (directory == RootDirectory)
                {
                    // The firmware directory exists once a firmware file has been written.
                    string firmwareDirectory = directories.FirstOrDefault(name => string.Equals(name, TaskHelper.FirmwareDirectoryName, StringComparison.OrdinalIgnoreCase));
                    if (firmwareDirectory != null)
                    {
                        AddCommand(new ChangeDirectoryCommand(firmwareDirectory));
                        List(FirmwareDirectory);
                    }
                }
                else if (directory == FirmwareDirectory)
                {
                    foreach (string groupDirectory in directories)
                    {
                        AddCommand(new ChangeDirectoryCommand(groupDirectory));
                        // A group directory is enqueued by its bare name, not a full path. Its
                        // listing therefore falls to the else branch, and the name becomes
                        // FolderName, which is the form
                        // WriteActuatorFirmwareFilesTask.GetDirectories expects.
                        List(groupDirectory);
                        // The listing runs while the programmer is inside the group, and going
                        // back up keeps the next group's change relative to the firmware
                        // directory.
                        AddCommand(new ChangeDirectoryCommand(".."));
                    }
                }
                else
                {
                    AddFirmwareFiles(directory, getDirectoryInfo.FilesAndDirectories
                        .Where(entry => (entry.Flags & (FileOrDirectoryFlags.Directory | FileOrDirectoryFlags.Volume)) == 0).ToList());
                }
            }

            return true;
        }

        private void List(string directory)
        {
            AddCommand(new GetDirectoryInfoCommand());
            DirectoriesToList.Enqueue(directory);
        }

        /// <summary>
        /// Every non-link file becomes one info. Its link file is the .lnk file whose name without
        /// extension matches case-insensitively, e.g. FW01.BIN pairs with fw01.lnk. A firmware file
        /// with no such link gets a null link, and a link file with no firmware file is not
        /// reported. Two firmware files with the same base name share one link file.
        /// </summary>
        private void AddFirmwareFiles(string folderName, List<FileOrDirectoryInfo> files)
        {
            foreach (var firmwareFile in files.Where(file => !IsLinkFile(file)))
            {
                var linkFile = files.FirstOrDefault(file => IsLinkFile(file) &&
                    string.Equals(Path.GetFileNameWithoutExtension(file.Name), Path.GetFileNameWithoutExtension(firmwareFile.Name), StringComparison.OrdinalIgnoreCase));

                ActuatorFirmwareInfos.Add(new ActuatorFirmwareInfo
                {
                    ActuatorFirmwareFile = CreateFileInfo(firmwareFile, folderName),
                    ActuatorFirmwareLinkFile = linkFile == null ? null : CreateFileInfo(linkFile, folderName)
                });
            }
        }

        private static bool IsLinkFile(FileOrDirectoryInfo file)
        {
            return file.Name.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// FolderName carries only the group directory name, not the path to it.
        /// </summary>
        private static ProgrammerFileInfo CreateFileInfo(FileOrDirectoryInfo file, string folderName)
        {
            return new ProgrammerFileInfo
            {
                FileName = file.Name,
                FolderName = folderName,
                FileSize = file.FileSize,
                Modified = file.Modified.RepresentedDateTime
            };
        }
    }
}
