/*
 * Exports the dump-programmer task to the task wizard host through MEF. It supplies the wizard
 * type to open, the task and group keys, a translated name, the icon and the assembly version;
 * CleanUp and Function do nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using Symelor.Shared.Components.TaskPerformer.Service;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.DumpProgrammer
{
	[Export(typeof(ITaskWizardPlugin))]
	public class DumpProgrammerPlugin : ITaskWizardPlugin
	{
		#region Public Properties

		public int SortNumber => Int32.MaxValue;

		public Type WizardType => typeof(DumpProgrammerWizard);

		public string Key => "AnalyzingDumpProgrammer1460";

		public string GroupKey => "Analyzing";

		public string GroupKeyTranslationKey => "TaskGroupAnalyzing";

		/// <summary>
		/// Decodes the embedded PNG again on every read and returns its first frame, or null when
		/// the resource is not in the assembly.
		/// </summary>
		public ImageSource Image
		{
			get
			{
				var stream = GetType().Assembly.GetManifestResourceStream("Symelor.Est.Plugin.DumpProgrammer.Images.DumpProgrammer.png");

				if (stream != null)
				{
					var decoder = new System.Windows.Media.Imaging.PngBitmapDecoder(stream, System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat, System.Windows.Media.Imaging.BitmapCacheOption.Default);
					return decoder.Frames[0];
				}

				return null;
			}
		}

		public string DefaultName => TranslationManager.Translate("TaskItemAnalyzingDumpProgrammer1460");

		public string TranslationKey => "TaskItemAnalyzingDumpProgrammer1460";

		public string PluginVersion => GetType().Assembly.GetName().Version.ToString();

		public object Tag => null;

		#endregion

		#region Public Methods

		public void CleanUp()
		{
		}

		/// <summary>
		/// Ignores every parameter and always returns null.
		/// </summary>
		public object Function(params object[] parameters)
		{
			return null;
		}

		#endregion
	}
}
