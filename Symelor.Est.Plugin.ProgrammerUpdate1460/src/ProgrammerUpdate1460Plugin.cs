/*
 * Exposes the programmer firmware update as a task wizard plugin, found through its MEF export as
 * ITaskWizardPlugin. Most members return a constant: the wizard type to create, the task key, the
 * group key and translation keys. The display name is the translated task key, the image is
 * decoded from an embedded PNG and the version comes from the assembly.
 */
using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460
{
   [Export(typeof(ITaskWizardPlugin))]
   public class ProgrammerUpdate1460Plugin : ITaskWizardPlugin
   {
      public int SortNumber
      {
         get
         {
            return int.MaxValue;
         }
      }
      public object Tag
      {
         get
         {
            return null;
         }
      }
      public Type WizardType
      {
         get
         {
            return typeof(Programmer1460UpdateWizard);
         }
      }
      public string Key
      {
         get
         {
            return "FirmwareUpdateProgrammer1460";
         }
      }

      public string GroupKey
      {
         get
         {
            return "FirmwareUpdate";
         }
      }
      public string GroupKeyTranslationKey
      {
         get
         {
            return "TaskGroupUpdates";
         }
      }
      public ImageSource Image
      {
         get
         {
            // Each read of Image makes a new resource stream and decoder. A missing resource
            // yields null instead of an exception, and only the first frame of the PNG is
            // returned.
            Stream resource = GetType().Assembly.GetManifestResourceStream(
               "Symelor.Est.Plugin.ProgrammerUpdate1460.Images.UpdateProgrammerFirmware.png");
            
            if (resource != null)
            {
               PngBitmapDecoder png = new PngBitmapDecoder(resource,
                  BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
               return png.Frames[0];
            }
            return null;
        }
      }
      public string DefaultName
      {
         get
         {
            // Uses the same key as TranslationKey, but returns it already translated.
            return TranslationManager.Translate("TaskItemFirmwareUpdateProgrammer1460");
         }
      }
      public string TranslationKey
      {
         get
         {
            return "TaskItemFirmwareUpdateProgrammer1460";
         }
      }
      public string PluginVersion
      {
         get
         {
            // Reads the version from this plugin's own assembly, not from the host's.
            return GetType().Assembly.GetName().Version.ToString();
         }
      }
      public void CleanUp()
      {
      }
      public object Function(params object[] parameters)
      {
         return null;
      }
   }
}
