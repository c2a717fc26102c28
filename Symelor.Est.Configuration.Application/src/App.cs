using System;
using System.Windows;
using Symelor.Shared.Components.TaskPerformer;
using Symelor.Shared.Components.TaskPerformer.Controller;
using Symelor.Shared.Components.TaskPerformer.View;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Globalization.Translation.TranslationProviders;

namespace Symelor.Est.Configuration.Application
{
   /// <summary>
   /// The program: a window listing the tasks of the plugins found in the Plugins folder beside
   /// the executable; choosing one starts its wizard.
   /// </summary>
   public class App : System.Windows.Application
   {
      [STAThread]
      public static void Main()
      {
         new App().Run();
      }

      protected override void OnStartup(StartupEventArgs e)
      {
         base.OnStartup(e);

         // The texts in the Languages folder beside the executable; the plugins add their own.
         TranslationManager.RegisterTranslationProvider(new StandardTextTranslationProvider());

         // Initialised here rather than in the constructor, so a plugin folder that fails to load
         // is reported once and the plugins that did load are still offered.
         TaskController.AutomaticallyDoFirstInitialisation = false;
         TaskController.Instance.AddLanguageFromPluginFolders = true;
         try
         {
            TaskController.Instance.InitializeTaskController();
         }
         catch (PluginsLoadingException ex)
         {
            MessageBox.Show(ex.ToString(), TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Warning);
         }

         var taskChooser = new TaskChooserListBox();
         taskChooser.LoadTasks();
         MainWindow = new Window
         {
            Title = TranslationManager.Translate("MainWindowApplicationName"),
            Width = 480,
            Height = 560,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Content = taskChooser
         };
         MainWindow.Show();
      }

      protected override void OnExit(ExitEventArgs e)
      {
         TaskController.Instance.CleanUpTasks();
         TaskController.Instance.Dispose();
         base.OnExit(e);
      }
   }
}
