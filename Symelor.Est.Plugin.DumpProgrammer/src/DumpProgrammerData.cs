/*
 * Holds the state the dump wizard's steps share: the chosen directory and file name, the
 * firmware-directory flag, the device and the command result. It also builds the output path from
 * the directory and file name.
 */
using System;
using System.Globalization;
using Symelor.Garlenor.PumoriController.Device;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Drivers;

namespace Symelor.Est.Plugin.DumpProgrammer
{
	public class DumpProgrammerData : IDeviceData
	{
		public string FileName { get; set; }

		public string DirectoryName { get; set; }

		public bool IncludeFirmwareDirectory { get; set; }

		public IDevice Device { get; set; }

		public CommandResult Result { get; set; }

		/// <summary>
		/// Joins the two parts with exactly one backslash and adds one only when the directory
		/// lacks it. Returns null if either part is null or empty. Unlike CreateFullFileName, it
		/// never appends ".zip".
		/// </summary>
		public string FullFileName
		{
			get
			{
				if (!string.IsNullOrEmpty(DirectoryName) && !string.IsNullOrEmpty(FileName))
				{
					if (DirectoryName.EndsWith(@"\"))
					{
						return DirectoryName + FileName;
					}

					return DirectoryName + @"\" + FileName;
				}

				return null;
			}
		}

		/// <summary>
		/// Joins the parts the same way but appends ".zip" unless the name already ends with it in
		/// any letter case; e.g. ("C:\Dumps", "img") gives "C:\Dumps\img.zip".
		/// </summary>
		public static string CreateFullFileName(string directoryName, string fileName)
		{
			if (!string.IsNullOrEmpty(directoryName) && !string.IsNullOrEmpty(fileName))
			{
				if (!directoryName.EndsWith(@"\"))
				{
					directoryName = directoryName + @"\";
				}

				if (!fileName.EndsWith(".zip", true, CultureInfo.CurrentCulture))
				{
					return directoryName + fileName + ".zip";
				}

				return directoryName + fileName;
			}

			return null;
		}
	}
}
