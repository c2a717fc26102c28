/*
 * Stores the last dump file name and directory per user through .NET application settings. The
 * file name defaults to "ProgrammerImage.zip". The directory has no default, so the wizard treats
 * it as empty until it is saved.
 */
using System.Configuration;

namespace Symelor.Est.Plugin.DumpProgrammer
{
	public class UserSettings : ApplicationSettingsBase
	{
		#region Public Properties

		[UserScopedSetting]
		[DefaultSettingValue("ProgrammerImage.zip")]
		public string DumpProgrammer1460FileName
		{
			get
			{
				return (string)this["DumpProgrammer1460FileName"];
			}
			set
			{
				this["DumpProgrammer1460FileName"] = value;
			}
		}

		[UserScopedSetting]
		public string DumpProgrammer1460DirectoryName
		{
			get
			{
				return (string)this["DumpProgrammer1460DirectoryName"];
			}
			set
			{
				this["DumpProgrammer1460DirectoryName"] = value;
			}
		}

		#endregion
	}
}
