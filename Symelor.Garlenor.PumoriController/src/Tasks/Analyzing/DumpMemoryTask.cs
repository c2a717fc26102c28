/*
 * Builds a zip of the programmer's files in three phases chained through CommandExecuted. First,
 * directories are listed breadth-first from the root, one listing in flight at a time, collecting
 * plain files with their directory. When no directory is left, the files are read one by one in
 * collected order. After the last read, the zip is written on the host and the programmer is moved
 * back to its starting directory. All phases share CurrentDirectory, so each change is computed
 * from where the queued commands leave off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Tasks.Analyzing
{
    /// <summary>
    /// Copies the whole drive of the programmer into a zip file: first every directory is listed
    /// (the firmware directory only when asked for), then every file is read, then the zip is
    /// written with one entry per file under its path. A zip that can't be written ends the task
    /// with <see cref="CommandResult.Pd1460WriteFileError"/>.
    /// </summary>
    public class DumpMemoryTask : Task
    {
        private const string RootDirectory = "/";

        private string FullZipFileName { get; set; }
        private bool IncludeFirmwareDirectory { get; set; }

        /// <summary>
        /// Directory the commands queued so far leave the programmer in.
        /// </summary>
        private string CurrentDirectory { get; set; }
        private string StartDirectory { get; set; }
        /// <summary>
        /// Directory whose listing is awaited; this holds because a new listing is queued only
        /// after the previous answer.
        /// </summary>
        private string ListedDirectory { get; set; }
        private Queue<string> DirectoriesToList { get; set; }
        private List<ProgrammerFile> Files { get; set; }
        /// <summary>
        /// Index of the next file to read, and also the number of Files whose Data is set.
        /// </summary>
        private int NumberOfReadFiles { get; set; }

        public DumpMemoryTask(string fullZipFileName, bool includeFirmwareDirectory)
        {
            FullZipFileName = fullZipFileName;
            IncludeFirmwareDirectory = includeFirmwareDirectory;
            DirectoriesToList = new Queue<string>();
            Files = new List<ProgrammerFile>();

            AddCommand(new GetCurrentDirectoryCommand());
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            if (result != CommandResult.Successful)
            {
                return false;
            }

            if (executedCommand is GetCurrentDirectoryCommand getCurrentDirectory)
            {
                CurrentDirectory = getCurrentDirectory.FullDirectoryName;
                StartDirectory = CurrentDirectory;
                DirectoriesToList.Enqueue(RootDirectory);
                ListNextDirectory();
            }
            else if (executedCommand is GetDirectoryInfoCommand getDirectoryInfo)
            {
                foreach (var entry in getDirectoryInfo.FilesAndDirectories)
                {
                    if (entry.IsRealDirectory)
                    {
                        // At the root, the firmware directory (any case) is skipped unless asked
                        // for; in deeper directories a directory of that name is listed.
                        if (IncludeFirmwareDirectory || ListedDirectory != RootDirectory ||
                            !string.Equals(entry.Name, TaskHelper.FirmwareDirectoryName, StringComparison.OrdinalIgnoreCase))
                        {
                            // Paths are built from the listed parent, e.g. A under the root
                            // becomes /A and B under it /A/B.
                            DirectoriesToList.Enqueue(Combine(ListedDirectory, entry.Name));
                        }
                    }
                    else if ((entry.Flags & (Services.FileSystem.FileOrDirectoryFlags.Directory | Services.FileSystem.FileOrDirectoryFlags.Volume)) == 0)
                    {
                        Files.Add(new ProgrammerFile
                        {
                            Name = entry.Name,
                            Path = ListedDirectory,
                            FullFileName = Combine(ListedDirectory, entry.Name),
                            Modified = entry.Modified
                        });
                    }
                }
                ListNextDirectory();
            }
            else if (executedCommand is ReadFileCommand readFile)
            {
                // Only one read is queued at a time, so the answer belongs to the file at
                // NumberOfReadFiles. Missing data is stored as an empty array so the zip can still
                // write the entry.
                Files[NumberOfReadFiles].Data = readFile.FileData ?? new byte[0];
                NumberOfReadFiles++;
                ReadNextFile();
            }

            return true;
        }

        private void ListNextDirectory()
        {
            if (DirectoriesToList.Count > 0)
            {
                ListedDirectory = DirectoriesToList.Dequeue();
                ChangeDirectory(ListedDirectory);
                AddCommand(new GetDirectoryInfoCommand());
            }
            else
            {
                // Progress steps are counted from here, one per file. With no files this is zero,
                // and the zip is written with no entries.
                TotalSteps = Files.Count;
                ReadNextFile();
            }
        }

        private void ReadNextFile()
        {
            if (NumberOfReadFiles < Files.Count)
            {
                var file = Files[NumberOfReadFiles];
                // The percentage counts files finished before this one, e.g. the second of three
                // files reports 1 * 100 / 3 = 33.
                FireSimpleFileTransferingEvent(NumberOfReadFiles * 100 / Files.Count, file, Files.Count, NumberOfReadFiles);
                ChangeDirectory(file.Path);
                AddCommand(new ReadFileCommand(file.Name));
                return;
            }

            // All files read: the last event (current == total) announces the zip.
            FireSimpleFileTransferingEvent(100, Files.Count > 0 ? Files[Files.Count - 1] : null, Files.Count, Files.Count);
            if (!WriteZipFile())
            {
                Abort(CommandResult.Pd1460WriteFileError);
                return;
            }
            // Only reached after the zip was written; it returns the programmer to the directory
            // found at the start.
            ChangeDirectory(StartDirectory);
        }

        private bool WriteZipFile()
        {
            try
            {
                using (var zipStream = new FileStream(FullZipFileName, FileMode.Create, FileAccess.Write))
                using (var zip = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    foreach (var file in Files)
                    {
                        // Entry names are full programmer paths without the leading slash, e.g.
                        // /A/B.TXT becomes A/B.TXT.
                        var entry = zip.CreateEntry(file.FullFileName.TrimStart('/'));
                        // The zip format stores no date before 1980, and
                        // ZipArchiveEntry.LastWriteTime throws for one, so older files keep the
                        // entry's default time.
                        if (file.Modified.Year >= 1980)
                        {
                            entry.LastWriteTime = file.Modified;
                        }
                        using (var entryStream = entry.Open())
                        {
                            entryStream.Write(file.Data, 0, file.Data.Length);
                        }
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                // Any exception while creating or filling the file becomes false and is logged
                // only when the logger is on.
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), exception);
                }
                return false;
            }
        }

        private void ChangeDirectory(string directory)
        {
            // With no directory known, e.g. a null start directory, no change is queued.
            if (directory == null)
            {
                return;
            }
            AddCommands(TaskHelper.GetCommandsForChangeDirectory(CurrentDirectory, directory));
            // Updated as soon as the commands are queued, not when they run, because later changes
            // are computed from it.
            CurrentDirectory = directory;
        }

        private static string Combine(string directory, string name)
        {
            return directory.EndsWith("/") ? directory + name : directory + "/" + name;
        }
    }
}
