using Symelor.Shared.Components.TaskPerformer.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Symelor.Shared.Components.TaskPerformer
{
    /// <summary>
    /// Reads configuration information from the runtime env. specific data file.
    /// </summary>
    public class ApplicationConfiguration
    {
        #region Fields

        /// <summary>
        /// Holds the single shared instance. It is created lazily by Instance, so the configuration
        /// file is read on first access, not at type load.
        /// </summary>
        private static ApplicationConfiguration _Instance;
        private IList<TaskItemRaw> _Tasks;

        #endregion

        #region Properties

        /// <summary>
        /// The singleton instance of this class.
        /// <para>
        /// The instance is created on first access and loads the configuration file
        /// located beside the executable of the current process.
        /// </para>
        /// </summary>
        public static ApplicationConfiguration Instance
        {
            get
            {
                // The first caller pays for the file read, because the constructor loads the
                // configuration file.
                if (_Instance == null)
                {
                    _Instance = new ApplicationConfiguration();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The tasks read from the configuration file
        /// </summary>
        public IEnumerable<TaskItemRaw> Tasks
        {
            get { return _Tasks; }
        }

        /// <summary>
        /// The group keys used in the tasks
        /// </summary>
        public Dictionary<string, string> TaskGroups { get; set; }

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Both collections must exist before LoadConfigurationFile runs, since it adds to them. An
        /// override of LoadConfigurationFile runs before a derived constructor body, so it must not
        /// rely on fields that body sets.
        /// </summary>
        protected ApplicationConfiguration()
        {
            _Tasks = new List<Model.TaskItemRaw>();
            TaskGroups = new Dictionary<string, string>();

            LoadConfigurationFile();
        }

        #endregion

        /// <summary>
        /// Gets the translation key for a task group
        /// </summary>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        public string GetTaskGroupLanguageKey(string groupKey)
        {
            // Unknown keys give null. A null groupKey makes ContainsKey throw
            // ArgumentNullException.
            if (TaskGroups.ContainsKey(groupKey))
            {
                return TaskGroups[groupKey];
            }

            return null;
        }

        protected string GetNodeValue(XmlNode node, string attributeKey)
        {
            // Returns null when the attribute is absent, so callers can tell a missing attribute
            // from an empty value.
            XmlAttribute attr = node.Attributes[attributeKey];
            if (attr != null)
            {
                return attr.Value;
            }
            return null;
        }

        protected virtual void LoadConfigurationFile()
        {
            try
            {
                // The file is looked up in the application's base folder, beside the program. When
                // another program hosts this code, that is the host's folder.
                string configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfiguration.xml");

                // If the file is missing, or anything below throws, Tasks and TaskGroups stay
                // empty and no error is reported.
                if (File.Exists(configFile))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(configFile);


                    // The path is relative to the document, so the root element must be named
                    // Application.
                    XmlNodeList nodes = doc.SelectNodes("Application/Configuration/Tasks/Task");


                    if (nodes != null)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            AddTaskItem(node);
                        }
                    }

                    nodes = doc.SelectNodes("Application/Configuration/TaskGroups/TaskGroup");

                    if (nodes != null)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            AddTaskGroup(node);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // don't care
            }
        }

        private void AddTaskItem(XmlNode node)
        {
            try
            {
                // GroupKey is the only required attribute. If it is missing, the indexer returns
                // null and .Value throws, so the whole task is skipped silently. All other
                // attributes become null when absent.
                TaskItemRaw item = new TaskItemRaw()
                {
                    GroupKey = node.Attributes["GroupKey"].Value,

                    TranslationKey = GetNodeValue(node, "TranslationKey"),
                    Key = GetNodeValue(node, "Key"),

                    ImageFileName = GetNodeValue(node, "ImageFileName"),

                    FullExecutableName = GetNodeValue(node, "FullExecutableName"),
                    CommandLineArguments = GetNodeValue(node, "CommandLineArguments"),
                    DefaultName = GetNodeValue(node, "DefaultName"),
                    Tag = GetNodeValue(node, "Tag")
                };

                // optional
                string visible = GetNodeValue(node, "IsVisible");
                bool isVisible;
                // IsVisible is only overridden by a parseable "true"/"false" (any case). Anything
                // else keeps the item's default.
                if (!string.IsNullOrEmpty(visible))
                {
                    if (bool.TryParse(visible, out isVisible))
                    {
                        item.IsVisible = isVisible;
                    }
                }

                // Duplicate Key values are not checked; every parsed task is added.
                _Tasks.Add(item);
            }
            catch (Exception)
            {
                // don't care
            }
        }

        private void AddTaskGroup(XmlNode node)
        {
            try
            {
                string key = GetNodeValue(node, "Key");
                string translationKey = GetNodeValue(node, "TranslationKey");

                // Groups without a Key are skipped. A repeated Key makes Dictionary.Add throw, so
                // the first group with that key wins.
                if (!string.IsNullOrEmpty(key))
                {
                    TaskGroups.Add(key, translationKey);
                }
            }
            catch (Exception)
            {
                // don't care
            }
        }
    }
}
