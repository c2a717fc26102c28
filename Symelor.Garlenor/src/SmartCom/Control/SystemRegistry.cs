using System;
using Microsoft.Win32;

namespace Symelor.Garlenor.SmartCom.Control
{
	/// <summary>
	/// Integer settings of SmartCom in the registry, one key per section under
	/// HKEY_CURRENT_USER\Software\SmartCom (e.g. "USB Settings", "Update"). A value that is
	/// missing or can't be read gives the default.
	/// </summary>
	internal class SystemRegistry
	{
		private const string _RootKey = @"Software\SmartCom\";
		private readonly string _Section;

		internal SystemRegistry(string section)
		{
			_Section = section;
		}

		internal static int Read(string section, string name, int defaultValue)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_RootKey + section))
				{
					object value = key == null ? null : key.GetValue(name);
					return value == null ? defaultValue : Convert.ToInt32(value);
				}
			}
			catch (Exception exc)
			{
				SystemDebugLog.WriteLine("Registry read " + section + "\\" + name + ": " + exc.Message);
				return defaultValue;
			}
		}

		internal int Read(string name, int defaultValue)
		{
			return Read(_Section, name, defaultValue);
		}

		internal void Write(string name, int value)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_RootKey + _Section))
				{
					key.SetValue(name, value, RegistryValueKind.DWord);
				}
			}
			catch (Exception exc)
			{
				SystemDebugLog.WriteLine("Registry write " + _Section + "\\" + name + ": " + exc.Message);
			}
		}
	}
}
