/*
 * Turns a loaded actuator data file into a list of readable text lines for display. The filename
 * overload detects the file type, loads the matching FileBase subclass and hands it to the
 * FileBase overload. That overload picks sections by the object's exact runtime type. Each section
 * writer appends to the static _Strings list through AddTitle, AddSubTitle and AddEntry. That list
 * is reset at the start of every interpretation and copied into the returned array at the end. The
 * config and Exos views build on the info view, which itself starts with the shared config-base
 * sections.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.Kabafile.Viewer
{
	public class FileViewer
	{
		/// <summary>
		/// Output buffer shared by every section writer. InterpretFile(FileBase) replaces it with a
		/// new list, so lines from a previous call never carry into the next result.
		/// </summary>
		static List<string> _Strings;

		/// <summary>
		/// Loads a file by path and returns its rendering. A load that throws FileException returns
		/// a two-line array of message and stack trace instead of a rendering, and an unrecognised
		/// type returns a single line. Only the loader matching the detected type is used; the
		/// others are created but stay unloaded.
		/// </summary>
		public static string[] InterpretFile(string filename)
		{
			var fileActuatorConfig = new FileActuatorElolegicConfig();
			var fileActuatorConfigEst = new FileActuatorElostarConfig();
			var fileActuatorTraceback = new FileActuatorElolegicTraceback();
			var fileActuatorTracebackEst = new FileActuatorElostarTraceback();
			var fileActuatorInfo = new FileActuatorElolegicInfo();
			var fileActuatorInfoEst = new FileActuatorElostarInfo();
			var fileActuatorPartialConfig = new FileActuatorElolegicPartialConfig();
			var fileActuatorPartialConfigEst = new FileActuatorElostarPartialConfig();
			var fileActuatorExosVNetConfig = new FileActuatorExosVNetConfig();
			FileBase fileToInterpret = null;
			try
			{
				// The type comes from FileBase.GetFileInfo before any loader runs, so only one
				// loader is ever asked to read the file.
				switch (FileBase.GetFileInfo(filename).FileType)
				{
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
						fileActuatorConfig.Load(filename);
						fileToInterpret = fileActuatorConfig;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL:
						fileActuatorPartialConfig.Load(filename);
						fileToInterpret = fileActuatorPartialConfig;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK:
						fileActuatorTraceback.Load(filename);
						fileToInterpret = fileActuatorTraceback;
						break;
					// Summary files share the info loader, so they render exactly like info files.
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY:
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO:
						fileActuatorInfo.Load(filename);
						fileToInterpret = fileActuatorInfo;
						break;
					// The same applies to Elostar: summaries go through the Elostar info loader.
					case enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY:
					case enumFILETYPE.FT_FILETYPE_ACT_EST_INFO:
						fileActuatorInfoEst.Load(filename);
						fileToInterpret = fileActuatorInfoEst;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
						fileActuatorConfigEst.Load(filename);
						fileToInterpret = fileActuatorConfigEst;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL:
						fileActuatorPartialConfigEst.Load(filename);
						fileToInterpret = fileActuatorPartialConfigEst;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK:
						fileActuatorTracebackEst.Load(filename);
						fileToInterpret = fileActuatorTracebackEst;
						break;
					case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
						fileActuatorExosVNetConfig.Load(filename);
						fileToInterpret = fileActuatorExosVNetConfig;
						break;
					default:
						return (new[] { "This is not a SYMELOR file" });
				}
			}
			catch (FileException ex)
			{
				return (new[] { ex.Message, ex.StackTrace });
			}
			// Reached only after a successful load, when fileToInterpret holds the loader the
			// switch chose.
			return InterpretFile(fileToInterpret);
		}

		/// <summary>
		/// Renders an already loaded file. Dispatch compares exact runtime types, so a subclass of
		/// one of the listed types does not match and is reported as unsupported. Every supported
		/// branch writes the header first, then its type-specific sections.
		/// </summary>
		public static string[] InterpretFile(FileBase fileData)
		{
			_Strings = new List<string>();
			try
			{
				if (fileData.GetType() == typeof(FileActuatorElolegicConfig))
				{
					InterpretHeader(fileData);
					InterpretConfigFile(fileData as FileActuatorElolegicConfig);
				}
				else if (fileData.GetType() == typeof(FileActuatorElolegicPartialConfig))
				{
					InterpretHeader(fileData);
					InterpretPartialFile(fileData);
				}
				else if (fileData.GetType() == typeof(FileActuatorElolegicTraceback))
				{
					InterpretHeader(fileData);
					// Both traceback variants are viewed through their common
					// FileActuatorTraceback type and share one renderer.
					InterpretTracebackFile(fileData as FileActuatorTraceback);
				}
				else if (fileData.GetType() == typeof(FileActuatorElostarTraceback))
				{
					InterpretHeader(fileData);
					InterpretTracebackFile(fileData as FileActuatorTraceback);
				}
				else if (fileData.GetType() == typeof(FileActuatorElolegicInfo))
				{
					InterpretHeader(fileData);
					InterpretActuatorInfoFile(fileData as FileActuatorElolegicInfo);
				}
				else if (fileData.GetType() == typeof(FileActuatorElostarInfo))
				{
					InterpretHeader(fileData);
					InterpretActuatorInfoFile(fileData as FileActuatorElostarInfo);
				}
				else if (fileData.GetType() == typeof(FileActuatorElostarConfig))
				{
					InterpretHeader(fileData);
					InterpretConfigFile(fileData as FileActuatorElostarConfig);
				}
				else if (fileData.GetType() == typeof(FileActuatorElostarPartialConfig))
				{
					InterpretHeader(fileData);
					InterpretPartialFile(fileData);
				}
				else if (fileData.GetType() == typeof(FileActuatorExosVNetConfig))
				{
					InterpretHeader(fileData);
					InterpretExosFile(fileData);
				}
				else
				{
					// The type name follows the text with no separator. This title and its dash
					// underline make up the whole body.
					AddTitle("Unsupported Filetype" + fileData.GetType().ToString());
				}
			}
			catch (FileException ex)
			{
				// A FileException during rendering keeps the lines already written and appends an
				// error title after them, so the caller still gets a partial view.
				AddTitle("Invalid File: " + ex.Message);
			}
			// Copies the buffer into a new array, so a later call that resets _Strings does not
			// change an array already returned.
			var retData = new string[_Strings.Count];
			for (int index = 0; index < _Strings.Count; index++)
			{
				retData[index] = _Strings[index];
			}
			return retData;
		}

		/// <summary>
		/// Writes the common FileBase fields as label/value lines, with labels space-padded so the
		/// colons line up. AddEntry drops null or empty values, so a missing Keyplan or Salt simply
		/// produces no line.
		/// </summary>
		private static void InterpretHeader(FileBase file)
		{
			AddTitle("Header");
			AddEntry("Full File name", file.FullFileName.ToString());
			AddEntry("Keyplan       ", file.Keyplan);
			AddEntry("Operator      ", file.Operator);
			AddEntry("File Type     ", file.FileType.ToString());
			AddEntry("Access        ", file.FileProtection.ToString());
			AddEntry("Virtual Master", file.VirtualMaster.ToString());
			// Date and time use the current culture's short formats, joined by one space.
			AddEntry("Changed       ", file.Changed.ToShortDateString() + @" " + file.Changed.ToShortTimeString());
			AddEntry("Crypto Type   ", file.CryptoType.ToString());
			AddEntry("Salt          ", file.Salt);

			// Hashes are shown only when positive, in uppercase hex padded to at least four
			// digits: 0x1A2 prints as 01A2, while 0x12345 prints all five digits.
			if (file.ConfigurationHash > 0)
			{
				AddEntry("Config Hash   ", file.ConfigurationHash.ToString("X4"));
			}

			if (file.CalculatedConfigurationHash > 0)
			{
				AddEntry("Calc.Conf.hash", file.CalculatedConfigurationHash.ToString("X4"));
			}

			AddEntry("Device ID     ", file.DeviceId.ToString());
			AddEntry("Version       ", file.Version.ToString());
			AddEntry("Login Master  ", file.LoginMaster.ToString());
			// A single-space subtitle serves as the blank separator line between sections
			// throughout this class.
			AddSubTitle(" ");
		}

		/// <summary>
		/// Emits the time zone, traceback-setting and transfer-status sections common to info,
		/// config and Exos files. A file that is not a FileActuatorConfigBase gets one diagnostic
		/// line and nothing else.
		/// </summary>
		private static void InterpretConfigBase(FileBase file)
		{
			var fileActuatorConfigBase = file as FileActuatorConfigBase;
			if (fileActuatorConfigBase == null)
			{
				AddEntry("Invalid type in InterpretConfigBase", file.GetType().ToString());
				return;
			}

			// The daylight saving and time zone lines need WorldTimeZone to be present. Each DST
			// boundary shows its rule text and its next date in long date format.
			if (fileActuatorConfigBase.WorldTimeZone != null)
			{
				if (fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule != null)
				{
					AddSubTitle("Daylight Saving Time");
					AddEntry("Active ", fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule.HandleDST.ToString());
					AddEntry("Start ",
						fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule.Start.ToString() +
						" (Next Date: " +
						fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule.Start.NextDate.ToLongDateString() + ")");
					AddEntry("End   ",
						fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule.End.ToString() +
						" (Next Date: " + fileActuatorConfigBase.WorldTimeZone.DaylightSavingTimeRule.End.NextDate.ToLongDateString() +
						")");
				}

				// Zones with an Index of 400 or above are left out of the output.
				if (fileActuatorConfigBase.WorldTimeZone.Index < 400)
				{
					AddSubTitle("Time Zone");
					AddEntry("Index", fileActuatorConfigBase.WorldTimeZone.Index.ToString());
					AddEntry("Name", fileActuatorConfigBase.WorldTimeZone.DisplayName);
				}
			}

			// The four traceback flags are listed only when the file carries them.
			if (fileActuatorConfigBase.TracebackSettingsAvailable)
			{
				AddSubTitle(" ");
				AddTitle("Traceback Settings");
				AddEntry("Actuator Traceback enabled       ", fileActuatorConfigBase.TracebackActuatorEnabled.ToString());
				AddEntry("Media Traceback TwinTime enabled ", fileActuatorConfigBase.TracebackMediaElolegicEnabled.ToString());
				AddEntry("Media Traceback Visitor enabled  ", fileActuatorConfigBase.TracebackMediaVisitorEnabled.ToString());
				AddEntry("Media Traceback Virtual enabled  ", fileActuatorConfigBase.TracebackMediaVirtualEnabled.ToString());
			}

			AddSubTitle(" ");
			AddTitle("Transfer Status");
			// An empty status list prints a placeholder, so the section heading never stands
			// alone.
			if (fileActuatorConfigBase.DownloadStatusList.Count == 0)
			{
				AddSubTitle("No Info available");
			}
			else
			{
				// Entries are numbered from 1 in list order. Each optional field is printed only
				// when present, so different entries may show different sets of lines.
				int index = 1;
				foreach (FileStatus fileStatus in fileActuatorConfigBase.DownloadStatusList)
				{
					AddSubTitle("Entry: " + index.ToString());
					AddEntry("Status         ", fileStatus.Status.ToString());
					AddEntry("Message        ", fileStatus.Message.ToString());
					if (fileStatus.ErrorInfo != null)
					{
						AddEntry("Error Info size", fileStatus.ErrorInfo.Length.ToString());
					}
					if (fileStatus.SupportedFirmwareFeatures != null)
					{
						AddEntry("Firmware Info  ", fileStatus.SupportedFirmwareFeatures.ToString());
					}
					if (fileStatus.ActuatorUID != null)
					{
						AddEntry("Actuator UID   ", fileStatus.ActuatorUID.ToString());
					}
					if (fileStatus.SerialNumber != null)
					{
						AddEntry("Serialnumber   ", fileStatus.SerialNumber.ToString());
					}
					// Battery is listed only when it has a value above zero; a value of 0 is left
					// out just like a missing one.
					if (fileStatus.Battery != null & fileStatus.Battery > 0)
					{
						AddEntry("Battery        ", fileStatus.Battery.ToString());
					}
					if (fileStatus.DeviceId != null)
					{
						AddEntry("Device ID      ", fileStatus.DeviceId.ToString());
					}
					if (fileStatus.Version != null)
					{
						AddEntry("Version        ", fileStatus.Version.ToString());
					}
					// DateTime.MinValue is treated like a missing date and skipped. Other dates
					// print as short dates without the time.
					if (fileStatus.LastProgrammerLogin != null && fileStatus.LastProgrammerLogin != DateTime.MinValue)
					{
						AddEntry("Last Prog.login", ((DateTime)fileStatus.LastProgrammerLogin).ToShortDateString());
					}
					if (fileStatus.LastClockSet != null && fileStatus.LastClockSet != DateTime.MinValue)
					{
						AddEntry("Clock set      ", ((DateTime)fileStatus.LastClockSet).ToShortDateString());
					}
					if (fileStatus.FirmwareVersion != null)
					{
						AddEntry("Firmware Vers. ", fileStatus.FirmwareVersion.ToString());
					}
					// A usage line needs both the count and the capacity and prints them as
					// count/capacity: 12 used of 200 gives "12/200".
					if (fileStatus.MasterNb != null)
					{
						if ( fileStatus.MasterCapacity != null )
							AddEntry("Master usage   ", fileStatus.MasterNb.ToString() + "/" + fileStatus.MasterCapacity.ToString() );
					}
					if (fileStatus.UserNb != null)
					{
						if ( fileStatus.UserCapacity != null )
						AddEntry("User usage     " , fileStatus.UserNb.ToString() + "/" + fileStatus.UserCapacity.ToString() );
					}
					// Timestamp is not nullable, so MinValue is the only sign that it is absent. A
					// present value prints with both date and time.
					if (fileStatus.Timestamp != DateTime.MinValue)
					{
						AddEntry("Timestamp      ", fileStatus.Timestamp.ToString());
					}
					index++;
				}
			}
			AddSubTitle(" ");
		}

		/// <summary>
		/// Lists the traceback flags, then every entry through its own ToString. Entries are
		/// numbered from 000 in at least three digits: the first is 000 and the eleventh is 010.
		/// The format only pads, so index 1000 prints in full.
		/// </summary>
		private static void InterpretTracebackFile(FileActuatorTraceback trb)
		{
			int titlenr = 1;
			int nr = 1;
			AddTitle("Traceback #" + titlenr.ToString());
			AddSubTitle("Flags");
			AddEntry("Enabled    ", trb.Traceback.Enabled.ToString());
			AddEntry("Wrap-around", trb.Traceback.WrapAround.ToString());
			AddEntry("Entries Nb ", trb.Traceback.Count.ToString());
			AddSubTitle("Entries");
			titlenr++;
			nr = 0;
			foreach (PdTracebackEntry tracebackEntry in trb.Traceback)
			{
				AddEntry(nr.ToString("000"), tracebackEntry.ToString());
				nr++;
			}
		}

		/// <summary>
		/// Emits the config-base sections, then time profiles, special days, holidays and time
		/// functions. The Time Profiles heading is always written. Special days and holidays appear
		/// only when their lists are non-empty, and time functions only when TimePro is present.
		/// </summary>
		private static void InterpretActuatorInfoFile(FileActuatorInfo fileToInterpret)
		{
			InterpretConfigBase(fileToInterpret);

			AddTitle("Time information");
			AddSubTitle("Time Profiles");
			foreach (TimeProfile timeProfile in fileToInterpret.TimeProfileList)
			{
				AddEntry("Index ", timeProfile.Index.ToString());
				// Null slots in a window list are skipped rather than rendered.
				foreach (TimeWindow timeWindow in timeProfile.TimeWindowList)
				{
					if (timeWindow != null)
					{
						AddEntry("  Time Window", timeWindow.ToString());
					}
				}
				AddSubTitle(" ");
			}
			if (fileToInterpret.SpecialDays.Count > 0)
			{
				AddSubTitle("Special Days");
				foreach (var specialDay in fileToInterpret.SpecialDays)
				{
					AddEntry("Date ", specialDay.Date.ToLongDateString());
				}
				AddSubTitle(" ");
			}
			if (fileToInterpret.Holidays.Count > 0)
			{
				AddSubTitle("Holidays");
				foreach (var holiday in fileToInterpret.Holidays)
				{
					// Each holiday prints as a Start and End pair in long date format.
					AddEntry("Start ", holiday.Start.ToLongDateString());
					AddEntry("End   ", holiday.End.ToLongDateString());
				}
				AddSubTitle(" ");
			}

			// Time functions use the same window rendering as the profiles above, headed by the
			// recreation time and the function.
			if (fileToInterpret.TimePro != null)
			{
				AddSubTitle("Time Functions");
				AddEntry("Rec-Time ", fileToInterpret.TimePro.TimeProRecreationTime.ToString());
				AddEntry("Function ", fileToInterpret.TimePro.Function.ToString());

				foreach (TimeWindow timeWindow in fileToInterpret.TimePro.TimeWindowList)
				{
					if (timeWindow != null)
					{
						AddEntry("  Time Window", timeWindow.ToString());
					}
				}
				AddSubTitle(" ");
			}
		}

		/// <summary>
		/// Writes the actuator settings shared by config and Exos files: extern module,
		/// miscellaneous settings, box lock, security and blacklist. A file that is not a
		/// FileActuatorConfig gets one diagnostic line and the method returns.
		/// </summary>
		private static void InterpretFileActuatorConfig(FileBase file)
		{
			var fileActuatorConfig = file as FileActuatorConfig;
			if (fileActuatorConfig == null)
			{
				AddEntry("Invalid type in InterpretFileActuatorConfig", file.GetType().ToString());
				return;
			}
			// The Extern Module section is skipped when the module is missing or Inactive. The
			// delay time is shown only in AfterSwitchPressed mode.
			if (fileActuatorConfig.ExternModule != null &&
			    fileActuatorConfig.ExternModule.Mode != ExternModule.ExternModuleMode.Inactive)
			{
				AddSubTitle(" ");
				AddTitle("Extern Module");
				AddEntry("Mode", fileActuatorConfig.ExternModule.Mode.ToString());
				if (fileActuatorConfig.ExternModule.Mode != ExternModule.ExternModuleMode.Inactive)
				{
					AddEntry("Action", fileActuatorConfig.ExternModule.Action.ToString());
					if (fileActuatorConfig.ExternModule.Mode == ExternModule.ExternModuleMode.AfterSwitchPressed)
					{
						AddEntry("Delay Time", fileActuatorConfig.ExternModule.DelayTime.ToString());
					}
				}
			}

			AddSubTitle(" ");
			AddTitle("Misc. Actuator Settings");

			// BoltOpenTime has three renderings: null prints DoNotChange, 65534 prints NotSet, and
			// any other value prints as a number.
			if (fileActuatorConfig.BoltOpenTime != null)
			{
#pragma warning disable 659
				if (fileActuatorConfig.BoltOpenTime == 65534)
#pragma warning restore 659
				{
					AddEntry("Bolt Open Time", "NotSet");
				}
				else
				{
					AddEntry("Bolt Open Time", fileActuatorConfig.BoltOpenTime.ToString());
				}
			}
			else
			{
				AddEntry("Bolt Open Time", "DoNotChange");
			}

			AddEntry("Hackmode State", fileActuatorConfig.Hackmode.ToString());
			AddEntry("Lightring State", fileActuatorConfig.LightRing.ToString());
			AddEntry("Access Buzzer State", fileActuatorConfig.AccessBeep.ToString());

			if (fileActuatorConfig.MutationSignalisation != null)
			{
				AddEntry("Mutation Signalisation", fileActuatorConfig.MutationSignalisation.ToString());
			}

			// Box lock details print only when a configuration exists. Both ends of the operation
			// window use the short time pattern.
			if (fileActuatorConfig.BoxLockConfiguration != null)
			{
				AddSubTitle(" ");
				AddTitle("BoxLock Configuration");
				AddEntry("Box Number", fileActuatorConfig.BoxLockConfiguration.BoxNumber.ToString());
				AddEntry("Operation Mode", fileActuatorConfig.BoxLockConfiguration.OperationMode.ToString());
				AddEntry("Time Mode", fileActuatorConfig.BoxLockConfiguration.TimeFunction.ToString());
				AddEntry("Operation Time Window",
					fileActuatorConfig.BoxLockConfiguration.OperationTimeStart.ToString("t") + @" - " +
					fileActuatorConfig.BoxLockConfiguration.OperationTimeEnd.ToString("t"));
				AddEntry("Maximal usage duration", fileActuatorConfig.BoxLockConfiguration.MaximalUsageDuration.ToString());

				var searchStringString = "";
				// Each byte becomes 0x plus two uppercase hex digits and a trailing space: bytes
				// 0A and FF give "0x0A 0xFF ".
				foreach (var segSearchStringBytes in fileActuatorConfig.BoxLockConfiguration.SegmentSearchString)
				{
					searchStringString += "0x" + segSearchStringBytes.ToString("X2") + @" ";
				}
				AddEntry("Search String", searchStringString);
				AddEntry("Segment Offset", fileActuatorConfig.BoxLockConfiguration.SegmentOffset.ToString());
			}

			// The TwinTimeTerminal line exists only for Elolegic configs, and only when enabled.
			// It is listed within the Misc. section.
			var fileActuatorConfigElo = fileActuatorConfig as FileActuatorElolegicConfig;
			if (fileActuatorConfigElo != null)
			{
				if (fileActuatorConfigElo.TwinTimeTerminalEnabled)
				{
					AddEntry("TwinTimeTerminal", "enabled");
				}
			}

			AddSubTitle(" ");
			AddTitle("Actuator Security");
			// When positive, SPC prints in uppercase hex with at least three digits. Otherwise the
			// not-set note is printed instead.
			if (fileActuatorConfig.Spc > 0)
			{
				AddEntry("SPC ", fileActuatorConfig.Spc.ToString("X3"));
			}
			else
			{
				AddSubTitle("SPC not set (=0x000000)");
			}
			if (fileActuatorConfig.DataConsistency != null)
			{
				AddEntry("Data consistency", fileActuatorConfig.DataConsistency.ToString());
			}
			else
			{
				AddSubTitle("Data consistency not set");
			}

			// Null and empty blacklists are reported separately because, as the printed notes
			// state, they lead to different export handling: an empty list is cleared, while a
			// null one is left untouched.
			if (fileActuatorConfig.Blacklist != null)
			{
				if (fileActuatorConfig.Blacklist.Count > 0)
				{
					AddSubTitle(" ");
					AddTitle("Blacklist, " + fileActuatorConfig.Blacklist.Count + " entries");
					foreach (BlacklistEntry blacklistEntry in fileActuatorConfig.Blacklist)
					{
						// Each entry shows the UID as its label and the expiration date as a short
						// date.
						AddEntry(blacklistEntry.Uid.ToString(), blacklistEntry.ExpirationDateInternal.ToShortDateString());
					}
				}
				else
				{
					AddSubTitle(" ");
					AddTitle("Blacklist empty");
					AddSubTitle("If the device supports Blacklist, the list will be cleared during export");
				}
			}
			else
			{
				AddSubTitle(" ");
				AddTitle("Blacklist is null");
				AddSubTitle("If the device supports Blacklist, the list will NOT be touched during export");
			}
		}

		/// <summary>
		/// Starts with the info view, which also covers the config-base sections, and the actuator
		/// settings. It then adds the Elolegic-only AVC and mode module lines and the master and
		/// user key lists. For Elolegic files this writes a further Actuator Security section after
		/// the one from InterpretFileActuatorConfig.
		/// </summary>
		private static void InterpretConfigFile(FileActuatorEloConfig fileToInterpret)
		{
			InterpretActuatorInfoFile(fileToInterpret);
			InterpretFileActuatorConfig(fileToInterpret);

			var fileActConfigElo = fileToInterpret as FileActuatorElolegicConfig;
			if (fileActConfigElo != null)
			{
				AddSubTitle(" ");
				AddTitle("Actuator Security");
				// AVC has three states: not available (nothing is changed), disabled, or enabled
				// with its value in eight-digit uppercase hex.
				if (fileActConfigElo.AvcInfoAvailable)
				{
					if (fileActConfigElo.AvcEnabled)
					{
						AddEntry("AVC enabled", fileActConfigElo.Avc.ToString("X8"));
					}
					else
					{
						AddSubTitle("AVC disabled");
					}
				}
				else
				{
					AddSubTitle("AVC not set (not changing anything)");
				}

				if (fileActConfigElo.ModeModuleEnabled)
				{
					AddTitle("Mode Module");
					AddEntry("Mode Module UID", fileActConfigElo.ModeModuleUid.ToString());
				}
			}

			AddSubTitle(" ");
			AddTitle("Masters");
			AddEntry("Number of Keys", fileToInterpret.Masters.Count.ToString());
			// Master and time indices print in lowercase hex without padding: MasterIndex 10 and
			// TimeIndex 2 give "  M=a T=2  " before the UID.
			foreach (KeyEntry masterEntry in fileToInterpret.Masters)
			{
				AddSubTitle("  M=" + masterEntry.MasterIndex.ToString("x") + " T=" + masterEntry.TimeIndex.ToString("x") + "  " +
							masterEntry.UID);
			}
			AddSubTitle(" ");
			AddTitle("User Keys");
			AddEntry("Number of Keys", fileToInterpret.UserAuthorisationList.Count.ToString());
			foreach (KeyEntry userEntry in fileToInterpret.UserAuthorisationList)
			{
				// User keys add the TwinTime check flag as its bool text, True or False.
				var lineText = "  M=" + userEntry.MasterIndex.ToString("x") + " T=" + userEntry.TimeIndex.ToString("x") + "  " +
							   userEntry.UID + " TT=" + userEntry.CheckTwinTime;

				// Keys where CheckIsSymelorMedia is false are marked " IButton". The partial view
				// prints the raw flag as KCB instead.
				if (!userEntry.CheckIsSymelorMedia)
				{
					lineText += " IButton";
				}
				AddSubTitle(lineText);
			}
		}

		/// <summary>
		/// Lists the authorisation total and the user keys of a partial config. Unlike the full
		/// config view, it shows no master keys and no config-base sections. It prints the media
		/// flag raw as KCB=True or KCB=False.
		/// </summary>
		private static void InterpretPartialFile(FileBase file)
		{
			var fileActuatorPartialConfig = file as FileActuatorPartialConfig;

			AddSubTitle(" ");
			AddSubTitle("Total number of authorisations");
			// A negative count marks the total as unknown; zero or more is printed as it is.
			if (fileActuatorPartialConfig.CurrentUserNbPartStructure < 0)
			{
				AddSubTitle("Total number of Autorisations not known");
			}
			else
			{
				AddEntry("Total Autorisation nb", fileActuatorPartialConfig.CurrentUserNbPartStructure.ToString());
			}
			AddSubTitle(" ");
			AddTitle("User Keys");
			AddEntry("Number of Keys", fileActuatorPartialConfig.UserAuthorisationList.Count.ToString());
			foreach (KeyEntry userEntry in fileActuatorPartialConfig.UserAuthorisationList)
			{
				AddSubTitle("  M=" + userEntry.MasterIndex.ToString("x") + " T=" + userEntry.TimeIndex.ToString("x") + "  " +
							userEntry.UID + " TT=" + userEntry.CheckTwinTime + " KCB=" + userEntry.CheckIsSymelorMedia);
			}
		}

		/// <summary>
		/// Renders an Exos config: first the info view and the actuator settings, then Exos
		/// sections for the area and actuator indices, segment, traceback, validations and door
		/// groups.
		/// </summary>
		private static void InterpretExosFile(FileBase fileBase)
		{
			InterpretActuatorInfoFile(fileBase as FileActuatorInfo);
			InterpretFileActuatorConfig(fileBase);

			var fileToInterpret = fileBase as FileActuatorExosVNetConfig;
			AddSubTitle(" ");
			AddTitle("Exos General");
			AddEntry("Administration Area", fileToInterpret.AdministrationAreaIndex.ToString());
			AddEntry("Actuator Index", fileToInterpret.ActuatorIndex.ToString());

			AddSubTitle(" ");
			AddTitle("Segment");
			{
				string searchStringString = "";
				// Unlike the box lock search string, each byte here is preceded by a space: bytes
				// 0A and FF give " 0x0A 0xFF".
				foreach (var segSearchStringBytes in fileToInterpret.SegmentSearchString)
				{
					searchStringString += @" 0x" + segSearchStringBytes.ToString("X2");
				}
				AddEntry("Search String", searchStringString);
			}

			AddEntry("Segment Offset", fileToInterpret.SegmentOffset.ToString());

			AddSubTitle(" ");
			AddTitle("Traceback");
			AddEntry("Traceback enabled", fileToInterpret.TracebackActuatorEnabled.ToString());

			// The fill-level threshold is shown as a percentage only when the full event is
			// enabled; otherwise the line reads disabled.
			if (fileToInterpret.TracebackFullEventEnabled)
			{
				AddEntry("Max fill level", fileToInterpret.TracebackFullThresholdPercent + @"%");
			}
			else
			{
				AddEntry("Max fill level", "disabled");
			}

			AddSubTitle(" ");
			AddTitle("Validations");
			AddEntry("Actuator Validation Duration Index", fileToInterpret.ActuatorValidationDurationIndex.ToString());
			AddEntry("Mode", fileToInterpret.ValidationMode.ToString());
			// HasValidationEndHour decides whether the line shows the hour value or "none".
			if (fileToInterpret.HasValidationEndHour)
			{
				AddEntry("Validation End Hour", fileToInterpret.ValidationEndHour.ToString());
			}
			else
			{
				AddEntry("Validation End Hour", "none");
			}

			AddSubTitle(@"Validation Durations");
			// Prints one line per duration, labelled by its index.
			foreach (ValidationDuration validationDuration in fileToInterpret.ValidationDurations)
			{
				AddEntry(validationDuration.Index.ToString(), validationDuration.Duration.ToString());
			}

			AddSubTitle(" ");
			AddTitle("Door Groups");
			foreach (DoorGroup doorGroup in fileToInterpret.DoorGroups)
			{
				// A door group without a time profile prints as "TP = always (0)"; otherwise the
				// line shows the profile's index.
				if (doorGroup.TimeProfile != null)
				{
					AddEntry(doorGroup.Index.ToString(), @"TP = " + doorGroup.TimeProfile.Index);
				}
				else
				{
					AddEntry(doorGroup.Index.ToString(), @"TP = always (0)");
				}
			}
		}

		/// <summary>
		/// Writes the title framed by three asterisks on each side, then a dash line of the same
		/// length: "Header" becomes "*** Header ***", 14 characters, underlined by 14 dashes.
		/// </summary>
		private static void AddTitle(string title)
		{
			_Strings.Add(@"*** " + title + @" ***");
			_Strings.Add(new string('-', 8 + title.Length));
		}

		/// <summary>
		/// Appends the text unchanged as one line; callers pass " " for a blank separator.
		/// </summary>
		private static void AddSubTitle(string title)
		{
			_Strings.Add(title);
		}

		/// <summary>
		/// Appends "label:  value" with two spaces after the colon. Null or empty values add
		/// nothing, so an optional field drops out of the output instead of leaving a bare label.
		/// </summary>
		private static void AddEntry(string entry, string val)
		{
			if (val == null)
			{
				return;
			}
			if (val.Length > 0)
			{
				_Strings.Add(entry + @":  " + val);
			}
		}
	}
}
