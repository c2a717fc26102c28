/*
 * Keeps one process-wide list of launchable tasks, built from plugins found through MEF and then
 * reshaped by the application configuration. Initialisation builds an aggregate catalog from the
 * entry assembly and each plugin subfolder. It composes that catalog into this object to fill the
 * two ImportMany properties, and can register per-plugin translation folders. The task list is
 * built lazily on the first read of Tasks: plugin tasks are created, then reordered, overridden
 * and filtered by configured entries, renumbered and sorted, their groups recorded and their names
 * translated. Names are refreshed whenever the translation manager reports a language change.
 */
using Symelor.Shared.Common;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Globalization.Translation.TranslationProviders;
using Symelor.Shared.Wpf.Wizard;
using Symelor.Shared.Components.TaskPerformer.Model;
using Symelor.Shared.Components.TaskPerformer.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Symelor.Shared.Components.TaskPerformer.Controller
{
    public class TaskController : INotifyPropertyChanged, IDisposable
    {
        #region Fields
        private static object _InstanceLock = new object();
        private static TaskController _Instance;
        private bool _ScanForPlugins = true;
        /// <summary>
        /// Defaults to a Plugins folder beside the entry executable; without an entry assembly it
        /// is empty, so Directory.Exists fails and no plugin folder is scanned.
        /// </summary>
        private string _PluginsPath = Assembly.GetEntryAssembly() == null ? string.Empty : Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Plugins";
        private string _LanguageFolderName = "Languages";
        private bool _AddLanguageFromPluginFolders = false;
        /// <summary>
        /// Static because the private constructor reads it; it must be set before the first access
        /// to Instance to have any effect.
        /// </summary>
        private static bool _AutomaticallyDoFirstInitialisation = true;
        private IList<TaskItem> _VisibleTasks;
        /// <summary>
        /// Created by InitializeTaskController and disposed in Dispose.
        /// </summary>
        private CompositionContainer _CompositionContainer;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        public static TaskController Instance
        {
            get
            {
                // The lock lets concurrent first reads create only one controller. If the
                // constructor throws, _Instance stays null and the next read tries again.
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new TaskController();
                    }

                    return _Instance;
                }
            }
        }

        public static bool AutomaticallyDoFirstInitialisation
        {
            get { return _AutomaticallyDoFirstInitialisation; }
            set { _AutomaticallyDoFirstInitialisation = value; }
        }

        [ImportMany(typeof(ITaskPlugin))]
        public IEnumerable<ITaskPlugin> TaskPlugins { get; set; }

        [ImportMany(typeof(ITaskWizardPlugin))]
        public IEnumerable<ITaskWizardPlugin> TaskWizardPlugins { get; set; }

        public IEnumerable<TaskItem> Tasks
        {
            get
            {
                // The list is rebuilt on any read while it is null or empty, so an application
                // with no tasks repeats LoadTaskList on every access.
                if (TasksInternal == null || TasksInternal.Count == 0)
                {
                    LoadTaskList();
                }

                return TasksInternal;
            }
        }

        public IList<TaskItem> VisibleTasks
        {
            get
            {
                // A separate copy of Tasks made once, so later rebuilds of the internal list do
                // not reach it; assignment goes through ChangeAndNotify with the name
                // VisibleTasks.
                if (_VisibleTasks == null)
                {
                    _VisibleTasks = new List<TaskItem>(Tasks);
                }

                return _VisibleTasks;
            }

            set
            {
                this.PropertyChanged.ChangeAndNotify(ref this._VisibleTasks, value, this, "VisibleTasks");
            }
        }

        /// <summary>
        /// Like ScanForPlugins, PluginsPath and LanguageFolderName, this is read only inside
        /// InitializeTaskController; under automatic initialisation the defaults are already used,
        /// so a changed value matters only for a later call.
        /// </summary>
        public bool AddLanguageFromPluginFolders
        {
            get { return _AddLanguageFromPluginFolders; }
            set { _AddLanguageFromPluginFolders = value; }
        }

        public bool ScanForPlugins
        {
            get { return _ScanForPlugins; }
            set { _ScanForPlugins = value; }
        }

        public string PluginsPath
        {
            get { return _PluginsPath; }
            set { _PluginsPath = value; }
        }

        public string LanguageFolderName
        {
            get { return _LanguageFolderName; }
            set { _LanguageFolderName = value; }
        }

        private IList<TaskItem> TasksInternal { get; set; }

        /// <summary>
        /// Directory of this assembly, used by GetImage as the base for relative image file names.
        /// </summary>
        private string AssemblyPath { get; set; }
        #endregion

        #region Constructors
        private TaskController()
        {
            // Initialisation runs before the language handler is subscribed and before
            // AssemblyPath is set; neither is needed yet, because the task list is only built
            // later through Tasks.
            if (AutomaticallyDoFirstInitialisation)
            {
                this.InitializeTaskController();
            }

            TranslationManager.LanguageChanged += this.OnLanguageChanged;
            this.AssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        #endregion

        #region Methods
        /// <summary>
        /// ComposeParts here fills TaskPlugins and TaskWizardPlugins, which LoadTaskList reads
        /// later; once Tasks holds items, calling this again does not rebuild the list.
        /// </summary>
        public void InitializeTaskController()
        {
            try
            {
                var catalog = new AggregateCatalog();

                if (Assembly.GetEntryAssembly() != null)
                {
                    catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetEntryAssembly()));
                }

                var partsWithExceptionsOnLoad = new List<string>();

                if (this.ScanForPlugins)
                {
                    var pluginsPath = this.PluginsPath;

                    if (Directory.Exists(pluginsPath))
                    {
                        // Only direct subfolders get a catalog, one each, so assemblies placed
                        // straight in PluginsPath are not picked up by this loop.
                        foreach (string subdir in Directory.GetDirectories(pluginsPath))
                        {
                            try
                            {
                                catalog.Catalogs.Add(new SafeDirectoryCatalog(subdir));

                                if (this.AddLanguageFromPluginFolders)
                                {
                                    // For example, a subfolder Plugins\Reports with the default
                                    // name gives Plugins\Reports\Languages.
                                    var languageFolder = subdir + "\\" + this.LanguageFolderName;

                                    if (Directory.Exists(languageFolder))
                                    {
                                        TranslationManager.RegisterTranslationProvider(new StandardTextTranslationProvider(languageFolder));
                                    }
                                }
                            }
                            catch (FileLoadException fle)
                            {
                                //Only load what we can
                                if (Logger.IsOn)
                                {
                                    Logger.LogCatch(MethodBase.GetCurrentMethod(), fle);
                                }

                                // The failing folder is recorded by the file name of the assembly
                                // that could not load, and the loop moves on so the remaining
                                // folders still load.
                                partsWithExceptionsOnLoad.Add(Path.GetFileName(fle.FileName));
                                continue;
                            }
                        }
                    }
                }

                // Composition runs even when some folders failed, so the plugins that did load are
                // imported before the error below is raised.
                this._CompositionContainer = new CompositionContainer(catalog);
                AttributedModelServices.ComposeParts(this._CompositionContainer, this);

                if (partsWithExceptionsOnLoad.Count > 0)
                {
                    // Thrown inside the try, so it passes through one of the catch blocks below,
                    // which logs it and rethrows it.
                    throw new PluginsLoadingException("Error while loading plugins!", partsWithExceptionsOnLoad);
                }
            }
            catch (ReflectionTypeLoadException reflEx)
            {
                // Loader exceptions are gathered one per line so the log shows each type load
                // failure next to the outer exception.
                var loaderExceptionsMessage = string.Empty;

                if (reflEx.LoaderExceptions != null)
                {
                    foreach (var exception in reflEx.LoaderExceptions)
                    {
                        loaderExceptionsMessage += exception.ToString() + "\n";
                    }
                }

                if (Logger.IsOn)
                {
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Fatal, reflEx.ToString() + "\nLoaderExceptions:\n" + loaderExceptionsMessage);
                }

                // A bare throw keeps the original stack trace; when this runs from the
                // constructor, the Instance getter fails too.
                throw;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                throw;
            }
        }

        public void Dispose()
        {
            if (this._CompositionContainer != null)
            {
                this._CompositionContainer.Dispose();
            }

            // Clearing the singleton makes the next Instance read build and initialise a new
            // controller.
            _Instance = null;
        }

        public void CleanUpTasks()
        {
            // Reading Tasks here can itself run LoadTaskList if the list is still empty.
            foreach (TaskItem task in this.Tasks)
            {
                if (task.CleanUpMethod != null)
                {
                    try
                    {
                        // Exceptions from one clean-up are swallowed so the remaining tasks are
                        // still cleaned up.
                        task.CleanUpMethod.Invoke();
                    }
                    catch
                    {
                        //Just try to clean up we dont need to know abou any exceptions here!
                    }
                }
            }
        }

        /// <summary>
        /// Creating tasks from plugins and from the configuration. Doing Sorting
        /// </summary>
        private void LoadTaskList()
        {
            // Each call starts from an empty list, discarding any earlier tasks.
            this.TasksInternal = new List<TaskItem>();

            //First creating the Tasks from plugins
            #region TaskPlugins
            if (this.TaskWizardPlugins != null)
            {
                // Wizard plugins are added first, so at equal SortNumber they stay ahead of plain
                // plugins, because OrderBy is a stable sort.
                foreach (ITaskWizardPlugin taskPlugin in this.TaskWizardPlugins)
                {
                    TaskItem taskItem = new TaskItem();
                    taskItem.Key = taskPlugin.Key;
                    taskItem.GroupKey = taskPlugin.GroupKey;
                    taskItem.GroupKeyTranslationKey = taskPlugin.GroupKeyTranslationKey;
                    taskItem.Image = taskPlugin.Image;
                    taskItem.DefaultName = taskPlugin.DefaultName;
                    taskItem.TranslationKey = taskPlugin.TranslationKey;
                    taskItem.Version = taskPlugin.PluginVersion;
                    taskItem.Tag = taskPlugin.Tag;
                    taskItem.CleanUpMethod = taskPlugin.CleanUp;
                    taskItem.FunctionMethod = taskPlugin.Function;
                    taskItem.SortNumber = taskPlugin.SortNumber;

                    // Wizard tasks get a wizard type and no RunMethod.
                    taskItem.SetWizard(taskPlugin.WizardType);
                    this.TasksInternal.Add(taskItem);
                }
            }

            if (this.TaskPlugins != null)
            {
                foreach (ITaskPlugin taskPlugin in this.TaskPlugins)
                {
                    TaskItem taskItem = new TaskItem();
                    taskItem.Key = taskPlugin.Key;
                    taskItem.GroupKey = taskPlugin.GroupKey;
                    taskItem.GroupKeyTranslationKey = taskPlugin.GroupKeyTranslationKey;
                    taskItem.Image = taskPlugin.Image;
                    taskItem.DefaultName = taskPlugin.DefaultName;
                    taskItem.TranslationKey = taskPlugin.TranslationKey;
                    taskItem.Version = taskPlugin.PluginVersion;
                    taskItem.Tag = taskPlugin.Tag;
                    taskItem.RunMethod = taskPlugin.Run;
                    taskItem.CleanUpMethod = taskPlugin.CleanUp;
                    taskItem.FunctionMethod = taskPlugin.Function;
                    taskItem.SortNumber = taskPlugin.SortNumber;
                    this.TasksInternal.Add(taskItem);
                }
            }
            #endregion

            //Now load the config
            #region Config
            var taskRaws = new List<TaskItemRaw>(ApplicationConfiguration.Instance.Tasks);


            // This branch runs only when configured entries exist; otherwise tasks keep the order
            // given by their plugin SortNumber.
            if (taskRaws != null && taskRaws.Count > 0)
            {
                //Call OrderBy because the TasksInternal are volatile and can be changed during the following actions.
                this.TasksInternal = new List<TaskItem>(this.TasksInternal.OrderBy(t => t.SortNumber));

                // Each configured entry moves its task to the entry's position, clamped to the
                // list length. Example: plugins A, B, C sorted 0, 1, 2 and config C, A; C moves to
                // index 0 giving C, A, B, then A is removed and reinserted at index 1, still C, A,
                // B.
                foreach (var taskRaw in taskRaws)
                {
                    //Check if the task from the config file is already known
                    var existingTask = this.TasksInternal.FirstOrDefault(t => t.Key != null && t.Key.Equals(taskRaw.Key));
                    // Keys compare with case-sensitive string equality, and plugin tasks without a
                    // Key never match.
                    if (existingTask != null)
                    {
                        this.TasksInternal.Remove(existingTask);
                        this.TasksInternal.Insert(Math.Min(taskRaws.IndexOf(taskRaw), this.TasksInternal.Count), existingTask);
                        // For a matched task, visibility always comes from the configuration,
                        // while each field below replaces the plugin value only when the
                        // configured value is non-empty.
                        existingTask.IsVisible = taskRaw.IsVisible;

                        if (!string.IsNullOrEmpty(taskRaw.GroupKey))
                        {
                            existingTask.GroupKey = taskRaw.GroupKey;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.GroupKeyTranslationKey))
                        {
                            existingTask.GroupKeyTranslationKey = taskRaw.GroupKeyTranslationKey;
                        }

                        //Set the custom values
                        if (!string.IsNullOrEmpty(taskRaw.TranslationKey))
                        {
                            existingTask.TranslationKey = taskRaw.TranslationKey;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.FullExecutableName))
                        {
                            existingTask.FullExecutableName = taskRaw.FullExecutableName;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.ImageFileName))
                        {
                            existingTask.ImageFileName = taskRaw.ImageFileName;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.DefaultName))
                        {
                            existingTask.DefaultName = taskRaw.DefaultName;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.CommandLineArguments))
                        {
                            existingTask.CommandLineArguments = taskRaw.CommandLineArguments;
                        }

                        if (!string.IsNullOrEmpty(taskRaw.Tag))
                        {
                            existingTask.Tag = taskRaw.Tag;
                        }
                    }
                    else
                    {
                        var task = new TaskItem();
                        task.Key = taskRaw.Key;
                        task.GroupKey = taskRaw.GroupKey;
                        task.GroupKeyTranslationKey = taskRaw.GroupKeyTranslationKey;
                        task.TranslationKey = taskRaw.TranslationKey;
                        task.FullExecutableName = taskRaw.FullExecutableName;
                        task.ImageFileName = taskRaw.ImageFileName;
                        task.DefaultName = taskRaw.DefaultName;
                        task.CommandLineArguments = taskRaw.CommandLineArguments;
                        task.Tag = taskRaw.Tag;
                        // Tasks that exist only in the configuration load their image from disk; a
                        // missing file leaves Image null.
                        task.Image = this.GetImage(taskRaw.ImageFileName);

                        // A configured-only task is added only when marked visible, and it is
                        // appended at the end of the list at this point.
                        if (taskRaw.IsVisible)
                        {
                            this.TasksInternal.Add(task);
                        }								
                    }
                }

                //Remove all invisible tasks. From now on we only work with visible tasks and get increased performance
                this.TasksInternal = new List<TaskItem>(this.TasksInternal.Where(t => t.IsVisible));
                //Restore the SortNumbers
                for (var i = 0; i < this.TasksInternal.Count(); i++)
                {
                    // Renumbers the remaining tasks 0 to n-1 in their current order, so the final
                    // sort keeps the configured order. Example: remaining C, B, D get 0, 1, 2.
                    this.TasksInternal[i].SortNumber = i;
                }
            }
            #endregion

            //Sorting
            this.TasksInternal = new List<TaskItem>(this.TasksInternal.OrderBy(t => t.SortNumber));

            //Add Groups to TaskGroups config
            foreach (var task in this.TasksInternal.Where(t => !string.IsNullOrWhiteSpace(t.GroupKeyTranslationKey) && !string.IsNullOrWhiteSpace(t.GroupKey)))
            {
                // Only the first task seen for a group key registers its translation key; keys
                // already present, including ones from the configuration, are left as they are.
                if (!ApplicationConfiguration.Instance.TaskGroups.ContainsKey(task.GroupKey))
                {
                    ApplicationConfiguration.Instance.TaskGroups.Add(task.GroupKey, task.GroupKeyTranslationKey);
                }
            }

            //Translate the names of the tasks
            this.OnLanguageChanged();
        }

        private ImageSource GetImage(string fileName)
        {
            string finalFileName = null;

            // Rooted paths are used as given; anything else, null included, is joined to
            // AssemblyPath, and a null name yields a folder path ending in a separator, which
            // File.Exists rejects.
            if (fileName != null && Path.IsPathRooted(fileName))
            {
                finalFileName = fileName;
            }
            else
            {
                finalFileName = this.AssemblyPath + "\\" + fileName;
            }

            // A missing file gives a null image instead of an exception.
            if (File.Exists(finalFileName))
            {
                return new BitmapImage(new Uri(finalFileName));
            }
            else
            {
                return null;
            }
        }

        private void OnLanguageChanged()
        {
            if (this.TasksInternal != null)
            {
                foreach (TaskItem task in this.TasksInternal)
                {
                    // DefaultName is used only when the key is unknown and a default exists;
                    // otherwise the key goes to Translate even if it is unknown.
                    if (!TranslationManager.ExistsKey(task.TranslationKey) && !string.IsNullOrEmpty(task.DefaultName))
                    {
                        task.Name = task.DefaultName;
                    }
                    else
                    {
                        task.Name = TranslationManager.Translate(task.TranslationKey);
                    }
                }
            }
        }

        /// <summary>
        /// Adapter for TranslationManager.LanguageChanged; the culture argument is ignored because
        /// names are translated again through the manager.
        /// </summary>
        private void OnLanguageChanged(object sender, EventArgs<CultureInfo> args)
        {
            this.OnLanguageChanged();
        }
        #endregion
    }
}
