using System.Collections.Generic;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.FileSystem.Commands;

namespace Symelor.Garlenor.PumoriController.Tasks
{
    public class TaskHelper
    {
        public static readonly string FirmwareDirectoryName = "FIRMWARE";
        public static readonly string LegicOsDirectoryName = "OS";
        public static readonly string LegicOsmDirectoryName = "OSM";
        public static readonly string LegicOs5DirectoryName = "OS5";

        public static readonly string EmberFirmwareDirectoryName = "EMBER";

        public static readonly string BluetoothApplicationFirmwareDirectoryName = "BT_APP";
        public static readonly string BluetoothBootloaderFirmwareDirectoryName = "BT_BL";
        
        public static readonly string KeyPlanDirectoryName = "KEYPLAN";
        public static readonly string StatisticDirectoryName = "STAT";
        public static readonly string KeyPlanInfoFileName = "INFO.KPI";

        /// <summary>
        /// Compares two directory paths and returns the array of change directory commands. The first argument should be root-relative. The second directory should be current-directory-relative.
        /// e.g.
        /// current: "/lo/stat/"
        /// requested: "../key/"
        /// requested command: "/../key/" (root-relative) tested on android with: cd ..; cd key
        /// </summary>
        /// <param name="currentDirectory">The current directory.</param>
        /// <param name="requestedDirectory">The requested directory. Can be relative to current.</param>
        /// <returns>An array describing how to get from the current directory to the requested directory</returns>
        internal static List<ICommand> GetCommandsForChangeDirectory(string currentDirectory, string requestedDirectory)
        {
            var commands = new List<ICommand>();

            string[] currentDirectorys;

            // Null or empty means root; the split drops empty entries, so leading, trailing or
            // doubled slashes have no effect.
            if (string.IsNullOrEmpty(currentDirectory))
                currentDirectorys = new string[0];
            else
                currentDirectorys = currentDirectory.Split(new[] { '/' },
                    System.StringSplitOptions.RemoveEmptyEntries);

            string[] requestedDirectorys;
            if (string.IsNullOrEmpty(requestedDirectory))
                requestedDirectorys = new string[0];
            else
                requestedDirectorys = requestedDirectory.Split(new[] { '/' },
                    System.StringSplitOptions.RemoveEmptyEntries);

            // eradicate duplicates
            int i = 0;
            // i ends at the length of the common prefix; example: current "/lo/stat/" with
            // requested "/lo/key/" gives i = 1.
            for (int j = System.Math.Min(currentDirectorys.Length, requestedDirectorys.Length); i < j; i++)
            {
                if (currentDirectorys[i] != requestedDirectorys[i]) break;
            }
            // add .. commands foreach remaining current directory part
            int counter = currentDirectorys.Length - i;
            for (int j = 0; j < counter; j++)
            {
                commands.Add(new ChangeDirectoryCommand(".."));
            }
            // add each requested directory part/command
            for (int j = i; j < requestedDirectorys.Length; j++)
            {
                commands.Add(new ChangeDirectoryCommand(requestedDirectorys[j]));
            }

            return commands;
        }
    }
}
