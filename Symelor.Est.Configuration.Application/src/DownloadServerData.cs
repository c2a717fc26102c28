using System.Collections.Generic;

namespace Symelor.Est.Configuration
{
   /// <summary>
   /// The download server and the firmware files to fetch from it, as given in the
   /// DownloadSection of AppConfiguration.xml.
   /// </summary>
   public class DownloadServerData
   {
      public string Adress { get; set; }
      public string UserName { get; set; }
      public string Password { get; set; }
      public List<string> DeviceFirmwareFilePaths { get; set; }
      public List<string> ActuatorFirmwareFilePaths { get; set; }
   }
}
