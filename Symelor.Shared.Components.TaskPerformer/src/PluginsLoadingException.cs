/*
 * Exception that carries the names of the plugins that failed to load; ToString prints the
 * message, a fixed heading and then one plugin name per line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Symelor.Shared.Components.TaskPerformer
{
    public class PluginsLoadingException : Exception
    {
        public List<string> Plugins { get; private set; }

        public PluginsLoadingException(string message, List<string> plugins)
            : base(message)
        {
            Plugins = plugins;
        }

        #region ToString

        /// <summary>
        /// Unlike the base ToString, this text leaves out the stack trace and inner exceptions.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine(Message);

            text.AppendLine("Error while loading these plugins:");
            foreach (var plugin in Plugins)
            {
                text.AppendLine(plugin);
            }
            return text.ToString();
        }

        #endregion ToString
    }
}
