#region Using defines
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.SmartCom.Control;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO;
using System.Xml.XPath;
using System.Xml.Xsl;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

#endregion

namespace Symelor.Garlenor.SmartCom.Data
{
	/// <summary>
	/// This class represents the keyplan data
	/// </summary>
	internal class PdKeyplanDb : PdDb
	{
		#region "Constants"
		/// <summary>
		/// This is the name of the index file in the root folder.
		/// </summary>
		public const string _DbName = "$KPLAN.KDB";
		#endregion

		#region "Member variables"
		string _Path;
		#endregion

		#region "Construction & Destruction"
		public PdKeyplanDb()
		{
			// Set some values to defaults
			_Path = "";
		}

		/// <summary>
		/// This function creates and loads all keyplans from the given path.
		/// It is mostly used with the keyplan file entries for a target system
		/// </summary>
		/// <param name="path">Path without filename</param>
		public PdKeyplanDb(string path)
		{
			// Set the Path
			_Path = path;

			// Read the database
			Load(Path.Combine(_Path, _DbName));
		}

		#region Persistance
		/// <summary>
		/// Saves the database to disk
		/// </summary>
		public void Save()
		{
			// _Path is empty after the default constructor, so the file is then written relative
			// to the working directory.
			Save(Path.Combine(_Path, _DbName));
		}

		/// <summary>
		/// Factory method to create an empty configuration database
		/// </summary>
		/// <param name="path">Path in which the file is created (without the file itself)</param>
		/// <returns></returns>
		static public PdKeyplanDb CreateNewDb(string path)
		{
			// The default constructor gives an empty index; _Path is then set to the given folder
			// and the file is written to the explicit path.
			PdKeyplanDb db = new PdKeyplanDb();
			db._Path = path;
			// Save it to the file
			db.Save(Path.Combine(path, _DbName));

			// Return the new database
			return db;
		}

		/// <summary>
		/// Rebuilds the database from the files located at fileName
		/// </summary>
		/// <param name="fileName"></param>
		protected override void RebuildDb(string fileName)
		{
			// Keyplans cannot be recovered from the folder, so a rebuild writes an empty index.
			// The new database is not kept by this instance.
			CreateNewDb(Path.GetDirectoryName(fileName));
		}
		#endregion region
		#endregion

		#region "Properties"
		/// <summary>
		/// A new collection is built on each access. A blank designation is replaced by the keyplan
		/// name.
		/// </summary>
		public PdKeyplanInfoCollection KeyplanInfo
		{
			get
			{
				PdKeyplanInfoCollection infoColl = new PdKeyplanInfoCollection();

				// Iterate over all keyplans
				foreach (PdDbEntryCollection column in _EntryCollection)
				{
					if (column.Count > 0)
					{
						// Add it to the info struct
						foreach (PdKeyplanDbEntry info in column)
						{
							string desc = info.Designation;
							if (desc.Length == 0)
							{
								desc = info.Keyplan;
							}

							infoColl.Add(new PDKeyplanInfo(
								info.Keyplan,
								desc,
								info.Directory));
						}
					}
				}

				return infoColl;
			}
		}
		#endregion

		#region "Methods"

		/// <summary>
		/// Adds a keyplan to the database
		/// </summary>
		/// <param name="keyplan"></param>
		/// <returns>True if successful, False if the keyplan was not added</returns>
		public bool AddKeyplan(PDKeyplanInfo keyplan)
		{
			// The setters cut Keyplan and Directory to 12 characters and Designation to 20.
			// Duplicates are found by keyplan name only.
			PdKeyplanDbEntry entry = new PdKeyplanDbEntry();
			entry.Keyplan = keyplan.Keyplan;
			entry.Designation = keyplan.Designation;
			entry.Directory = keyplan.Directory;
			if (_EntryCollection[entry.RootKey].Contains(entry))
			{
				return false;
			}
			_EntryCollection[entry.RootKey].Add(entry);
			return true;
		}

		/// <summary>
		/// Removes a keyplan from the database
		/// </summary>
		/// <param name="keyplan"></param>
		/// <returns>True if successful, False if the keyplan doesn't exist</returns>
		public bool RemoveKeyplan(PDKeyplanInfo keyplan)
		{
			PdKeyplanDbEntry entry = new PdKeyplanDbEntry();
			entry.Keyplan = keyplan.Keyplan;
			entry.Designation = keyplan.Designation;
			entry.Directory = keyplan.Directory;
			// Entries match by keyplan name alone; designation and directory are not compared.
			if (_EntryCollection[entry.RootKey].Contains(entry) == false)
			{
				return false;
			}
			_EntryCollection[entry.RootKey].Remove(entry);
			return true;
		}

		/// <summary>
		/// Gets a single keyplan
		/// </summary>
		/// <param name="keyplan"></param>
		/// <returns>the keyplan if found, else null</returns>
		public PDKeyplanInfo GetKeyplanInfo(string keyplan)
		{
			PdKeyplanDbEntry entry = new PdKeyplanDbEntry();
			entry.Keyplan = keyplan;
			if (_EntryCollection[entry.RootKey].Contains(entry))
			{
				foreach (PdKeyplanDbEntry existEntry in _EntryCollection[entry.RootKey])
				{
					if (existEntry.Keyplan.Equals(keyplan))
					{
						return new PDKeyplanInfo(existEntry.Keyplan, existEntry.Designation, existEntry.Directory);
					}
				}
			}
			return null;
		}
		#endregion

		#region "Overridden"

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
			// This uses the same layout as the file index: a 272-byte header, then records of a
			// 10-byte header plus a 54-byte entry. Records with zero flags are skipped.
			while (pos < _LoadedData.Length)
			{
				// Load the entry
				PdDbEntryHeader h = new PdDbEntryHeader(SystemLib.ArrayToArray(_LoadedData, ref pos, PdDbEntryHeader.EntryHeaderSize));
				PdKeyplanDbEntry entry = new PdKeyplanDbEntry(SystemLib.ArrayToArray(_LoadedData, ref pos, PdKeyplanDbEntry.EntrySizeConst));

				// Not empty
				if (h.Flags > 0)
				{
					_EntryCollection[h.RootKey].Add(entry);
				}
			}

			// Return true
			return true;
		}
		#endregion
	}
}
