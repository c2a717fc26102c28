/*
 * Loads application settings by running the base loading step and then reading an XML file next to
 * the executable for download-server details and a notifier XML path. The shared instance is
 * created on first access to Instance. GetDownloadServerData turns the single DownloadSection
 * element into a DownloadServerData object, decrypting the password and collecting firmware file
 * paths. Any exception while reading is swallowed, so properties not yet assigned keep their
 * earlier values.
 */
using Symelor.Shared.Components.TaskPerformer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Symelor.Est.Configuration.Application
{
   public class AppConfiguration : ApplicationConfiguration
   {
      private static AppConfiguration _Instance;
      public static AppConfiguration Instance
      {
         get
         {
            // The instance is built on the first read of Instance and reused after that.
            if (_Instance is null)
            {
               _Instance = new AppConfiguration();
            }
            return _Instance;
         }
      }
      public DownloadServerData DownloadServerData { get; private set; }
      public string SymelorNotifierXmlPath { get; private set; }
      protected override void LoadConfigurationFile()
      {
         base.LoadConfigurationFile();
         try
         {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfiguration.xml");
            if (File.Exists(path))
            {
               XmlDocument xmlDoc = new XmlDocument();
               xmlDoc.Load(path);
               XmlNodeList downloadSections = xmlDoc.SelectNodes("Application/Configuration/DownloadSection");
               // Only exactly one DownloadSection is accepted; zero or several leave
               // DownloadServerData unassigned.
               if (downloadSections != null && downloadSections.Count == 1)
               {
                  DownloadServerData = GetDownloadServerData(downloadSections[0]);
               }
               XmlNodeList notifierSections = xmlDoc.SelectNodes("Application/Configuration/SymelorNotifier");
               // As with the download section, zero or several SymelorNotifier elements leave the
               // path unassigned.
               if (notifierSections != null && notifierSections.Count == 1)
               {
                  SymelorNotifierXmlPath = GetNodeValue(notifierSections[0], "XmlPath");
               }
            }
         }
         catch (Exception)
         {
         }
      }
      private DownloadServerData GetDownloadServerData(XmlNode node)
      {
         XmlNode serverNode = node.SelectSingleNode("Server");
         DownloadServerData serverData = new DownloadServerData
         {
            Adress = GetNodeValue(serverNode, "Name"),
            UserName = GetNodeValue(serverNode, "User"),
         };
         // Address and user are both required; if either is blank the whole section yields null,
         // and the password and firmware entries are never read.
         if (string.IsNullOrWhiteSpace(serverData.Adress) ||
             string.IsNullOrWhiteSpace(serverData.UserName))
         {
            return null;
         }

         string password = GetNodeValue(serverNode, "Password");
         // A blank password leaves Password unassigned instead of being passed to Decrypt.
         if (!string.IsNullOrWhiteSpace(password))
         {
            serverData.Password = DownloadServerLoginEncryption.Decrypt(password);
         }

         XmlNodeList list = node.SelectNodes("DeviceFirmware");
         // Entries with a blank Path are skipped, so three DeviceFirmware elements with one blank
         // Path give two paths; with no such elements the property is not assigned.
         if (list != null && list.Count > 0)
         {
            List<string> filenames = new List<string>();
            foreach (XmlNode filenameNode in list)
            {
               string filename = GetNodeValue(filenameNode, "Path");
               if (!string.IsNullOrWhiteSpace(filename))
               {
                  filenames.Add(filename);
               }
            }
            serverData.DeviceFirmwareFilePaths = filenames;
         }

         // Same collection rules as for device firmware, applied to ActuatorFirmware elements.
         list = node.SelectNodes("ActuatorFirmware");
         if (list != null && list.Count > 0)
         {
            List<string> filenames = new List<string>();
            foreach (XmlNode filenameNode in list)
            {
               string filename = GetNodeValue(filenameNode, "Path");
               if (!string.IsNullOrWhiteSpace(filename))
               {
                  filenames.Add(filename);
               }
            }
            serverData.ActuatorFirmwareFilePaths = filenames;
         }

         return serverData;
      }
   }
}
