using System;
using System.IO;

namespace Symelor.Est.Configuration
{
   /// <summary>
   /// The per-user folders of the program, below the user's application data folder in
   /// "Symelor", where the program keeps its other per-user files too.
   /// </summary>
   public static class Paths
   {
      private static string UserDataPath
      {
         get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Symelor"); }
      }

      /// <summary>
      /// Where the firmware files for the devices are looked for first.
      /// </summary>
      public static string UserFirmwareDevicesPath
      {
         get { return Path.Combine(UserDataPath, "Firmware", "Devices"); }
      }

      /// <summary>
      /// Where the dumps of a programmer are saved by default.
      /// </summary>
      public static string UserDiagnosticsProgrammerDumpPath
      {
         get { return Path.Combine(UserDataPath, "Diagnostics", "ProgrammerDump"); }
      }
   }
}
