#region Using defines
using System;
using System.Collections.Generic;
using System.IO;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Control;
#endregion
namespace Symelor.Garlenor.SmartCom.Data
{
	/// <summary>
	/// This database holds all of the files for a specific Keyplan
	/// </summary>
	internal class PdFileDb:PdDb
	{
		#region "Member variables"
		/// <summary>
		/// The file type picks the index file name and decides which folder files RebuildDb
		/// indexes.
		/// </summary>
		enumFILETYPE _FileType;
		string _KeplanPath;
		#endregion
		#region "Construction & Destruction"

		public PdFileDb()
		{}
		/// <summary>
		/// This leaves _KeplanPath null, so RebuildDb returns at once and Save() has no folder;
		/// CreateNewDb saves to an explicit path instead.
		/// </summary>
		public PdFileDb(enumFILETYPE type)
		{
			_FileType = type;
		}
		/// <summary>
		/// Loads the file for the given keyplan
		/// </summary>
		/// <param name="cfRoot">Containing folder for the keyplan</param>
		/// <param name="keyplan">Keyplan to load (not the keyplan key!)</param>
		/// <param name="type"></param>
		public PdFileDb(string cfRoot, string keyplan, enumFILETYPE type)
		{
			Load(cfRoot, keyplan, type);
		}
		/// <summary>
		/// Factory method to create an empty file database
		/// </summary>
		/// <param name="path">Path in which the file is created (without the file itself)</param>
		/// <returns></returns>
		static public PdFileDb CreateNewDb(string path, enumFILETYPE type)
		{
			PdFileDb db = new PdFileDb(type);
			db._KeplanPath = path;
			db.Save( Path.Combine(path, GetFileName(type)));
			return db;
		}
		/// <summary>
		/// Config and partial files of one actuator kind share a single index file. Any type other
		/// than these six throws ArgumentException.
		/// </summary>
		static string GetFileName(enumFILETYPE type)
		{
			string t = "";
			switch (type)
			{
					// Configurations
				case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
				case enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL:
					t = "$CONF.KDB";
					break;
				case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK:
					t = "$TRB.KDB";
					break;
				case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
				case enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL:
					t = "$CONFS.KDB";
					break;
				case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK:
					t = "$TRBS.KDB";
					break;
				default:
					throw new ArgumentException("Incorrect filetype for PdFileDb (GetFileName)");
			}
			return t;
		}

		#endregion
		#region "Properties"
		/// <summary>
		/// The first pass counts entries so the array is sized exactly. The order is bucket order,
		/// then insertion order within a bucket.
		/// </summary>
		public PdFileDbEntry[] FileEntries
		{
			get
			{
				int entryCount;
				PdFileDbEntry[] docs;

				entryCount = 0;
				foreach (PdDbEntryCollection column in _EntryCollection)
				{
					entryCount += column.Count;
				}
				docs = new PdFileDbEntry[entryCount];

				entryCount = 0;
				foreach (PdDbEntryCollection column in _EntryCollection)
				{
					if (column.Count > 0)
					{
						foreach (PdFileDbEntry entry in column)
						{
							docs[entryCount] = entry;
							entryCount++;
						}
					}
				}
				return docs;
			}
		}
		#endregion
		#region "Methods"
		/// <summary>
		/// Adds a single file entry to the database
		/// </summary>
		/// <param name="file"></param>
		/// <returns>True if successful, false if the file already exists</returns>
		public bool AddFile(PdFileDbEntry file)
		{
			// Entries are equal when their long name strings match, and only the bucket for the
			// name's first character is searched.
			if (_EntryCollection[file.RootKey].Contains(file))
			{
				return false;
			}

			_EntryCollection[file.RootKey].Add(file);
			return true;
		}

		public PdFileDbEntry SearchFile(ActuatorName logicalName)
		{
			// The probe entry has an empty FAT name because only the long name takes part in
			// Contains and Remove.
			PdFileDbEntry entry = new PdFileDbEntry(logicalName, "");
			if (_EntryCollection[entry.RootKey].Contains(entry))
			{
				foreach (PdFileDbEntry existEntry in _EntryCollection[entry.RootKey])
				{
					// The stored entry is returned, so its FAT name comes back with it.
					if (existEntry.LongName.Name.Equals(logicalName.Name))
					{
						return existEntry;
					}

				}
			}
			return null;
		}
		/// <summary>
		/// Removes a single file entry from the database
		/// </summary>
		/// <param name="logicalName"></param>
		/// <returns>Always true</returns>
		public bool RemoveFile(ActuatorName logicalName)
		{
			PdFileDbEntry entry = new PdFileDbEntry(logicalName, "");
			// This returns true whether or not a matching entry was present.
			_EntryCollection[entry.RootKey].Remove(entry);
			return true;
		}
		/// <summary>
		/// Loads the given keyplan file
		/// </summary>
		/// <param name="cfRoot"></param>
		/// <param name="keyplan"></param>
		public void Load(string cfRoot, string keyplan, enumFILETYPE type)
		{
			string keyplanFile;
			string fileName;

			// Find the keyplan we need
			_CfRoot = cfRoot;
			_FileType=type;
			// Find the keyplan file
			PdKeyplanDb keyplanDb = new PdKeyplanDb(cfRoot);
			// The keyplan index is read from cfRoot on every call. An unknown keyplan throws
			// ArgumentException.
			PDKeyplanInfo keyplanInfo = keyplanDb.GetKeyplanInfo(keyplan);
			if (keyplanInfo == null)
			{
				throw new ArgumentException("Keyplan " + keyplan + " not found");
			}

			// RebuildDb depends on _KeplanPath, so it is set before the index file is loaded.
			_KeplanPath = Path.Combine(cfRoot, keyplanInfo.Directory);

			fileName =GetFileName(type);
			keyplanFile = Path.Combine(_KeplanPath, fileName);
			Load(keyplanFile);
		}
		/// <summary>
		/// Rebuild the file from the keyplan path
		/// </summary>
		/// <param name="fileName"></param>
		protected override void RebuildDb(string fileName)
		{
			// With no keyplan folder there is nothing to scan, and the index is left as it is.
			if (_KeplanPath == null || _KeplanPath.Length == 0)
			{
				return;
			}

			string fullfile = Path.Combine(_KeplanPath, fileName);
			// Remove the file
			if (File.Exists(fullfile))
			{
				// Clearing the attributes lets a read-only index file be deleted.
				File.SetAttributes(fullfile, FileAttributes.Normal);
				File.Delete(fullfile);
			}

			// Create an empty PFileDb
			PdFileDb db = CreateNewDb(Path.GetDirectoryName(fileName), _FileType);

			// Read all of the files in the folder
			DirectoryInfo di = new DirectoryInfo(_KeplanPath);
			// Files that cannot be read are skipped by the empty catch. Only files of _FileType
			// are indexed, under their name on disk.
			foreach (FileInfo fi in di.GetFiles())
			{
				try
				{
					// Get the info structure with the name from the file
					FileInformation info = Symelor.Garlenor.Kabafile.FileBase.GetFileInfo(Path.Combine(_KeplanPath,fi.Name));
					if (info.FileType == _FileType)
					{
						// Add to the file database with FAT name
						db.AddFile(new PdFileDbEntry(new ActuatorName(info.FullFileName), fi.Name));
					}
				}
				catch
				{
				}
			}
			db.Save(fullfile);
		}

		/// <summary>
		/// Load overriden to read the file infos in
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public override bool Load(string fileName)
		{
			if (base.Load(fileName) == false)
			{
				return false;
			}

			// Add the file entries
			int pos = PdDbHeader.HeaderSize;
			// Entries start after a 272-byte header. Each record is a 10-byte header plus a
			// 54-byte entry, 64 bytes in all. Records with zero flags are empty slots and are
			// skipped.
			while (pos < _LoadedData.Length)
			{
				// Load the entry
				PdDbEntryHeader h = new PdDbEntryHeader(SystemLib.ArrayToArray(_LoadedData, ref pos, PdDbEntryHeader.EntryHeaderSize));
				PdFileDbEntry entry = new PdFileDbEntry(SystemLib.ArrayToArray(_LoadedData, ref pos, PdFileDbEntry.EntrySizeConst));

				// Not empty
				if (h.Flags > 0)
				{
					_EntryCollection[h.RootKey].Add(entry);
				}
			}

			// Return true
			return true;
		}
		/// <summary>
		/// Saves the file to the original path
		/// </summary>
		public void Save()
		{
			// Save in the current keyplan
			string fileName = Path.Combine(_KeplanPath, GetFileName(_FileType));
			// _KeplanPath is set only by Load(cfRoot, keyplan, type), so that call must come
			// first.
			Save(fileName);
		}

		#endregion
	}
}
