/*
 * Base class for a database kept in three binary files: a main file holding a 272-byte header
 * followed by entry blocks, a .HDB file of two-byte hashes and a .SDB file of two-byte sort
 * indexes. Load reads the main file into memory and parses its header. When the file is missing or
 * shorter than the header, Load first has the subclass's RebuildDb recreate it. Save lays out the
 * 63 slot collections one after another, each with a contiguous key range, writes all three files
 * and then marks them with the System attribute.
 */
using System;
using System.IO;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// modify database
    /// </summary>
    internal abstract class PdDb
    {
        #region Flags

        protected PdDbHeader _Header;
        protected string _CfRoot;
        protected PdDbEntryCollection[] _EntryCollection;
        protected byte[] _LoadedData;

        #endregion

        #region Methods abtract

        /// <summary>
        /// to rebuil database of this file respectively recieve database from the actuator
        /// specific method
        /// </summary>
        /// <param name="fileName"></param>
        protected abstract void RebuildDb(string fileName);

        #endregion

        #region Constructors

        /// <summary>
        /// One empty collection per header slot, so Save can index any of the 63 slots without null
        /// checks.
        /// </summary>
        public PdDb()
        {
            _Header = new PdDbHeader();
            _EntryCollection = new PdDbEntryCollection[PdDbHeader.HeaderEntryNb];
            for (int i = 0; i < PdDbHeader.HeaderEntryNb; i++)
            {
                _EntryCollection[i] = new PdDbEntryCollection();
            }
        }

        #endregion

        #region Methods

        public virtual bool Load(string fileName)
        {
            // RebuildDb must leave a file at fileName. Otherwise FileInfo.Length below throws
            // FileNotFoundException.
            if (!File.Exists(fileName))
            {
                RebuildDb(fileName);
            }

            FileInfo fi = new FileInfo(fileName);
            if (fi.Length < PdDbHeader.HeaderSize)
            {
                RebuildDb(fileName);
                // Load is called again after the rebuild, so RebuildDb must write at least
                // HeaderSize bytes for this call to return.
                return Load(fileName);
            }

            _LoadedData = new byte[fi.Length];

            try
            {
                // ReadWrite sharing lets other handles keep the file open for writing while it is
                // read.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                BinaryReader br = new BinaryReader(fs);
                br.Read(_LoadedData, 0, (int)fi.Length);
                fs.Close(); //br.Close() will close the FileStream itself
                br.Close();
            }
            catch
            {
                // On any read failure the old header remains, while _LoadedData already holds the
                // new buffer.
                return false;
            }

            // Only the header is parsed. The entry data stays as raw bytes in _LoadedData.
            _Header = new PdDbHeader(_LoadedData);

            return true;
        }

        // I1235 
        private void MakeFileWritable(string filename)
        {
            try
            {
                // always start from normal
                if (File.Exists(filename))
                {
                    // Clears attributes set by ProtectFile so that the FileMode.Create open in
                    // Save can overwrite the file.
                    File.SetAttributes(filename, FileAttributes.Normal);
                }
            }
            catch
            { }
        }

        // I1235 
        private void ProtectFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    // Normal has effect only when used alone, so the file ends up marked System.
                    File.SetAttributes(filename, FileAttributes.System | FileAttributes.Normal);
                }
            }
            catch
            { }
        }

        // save ".cdb file" on pc
        public void Save(string fileName)
        {
            string hashFileName = "";
            string sortFileName = "";

            FileStream cdbFileStream = null;
            BinaryWriter cdbBW = null;

            FileStream hashFileStream = null;
            BinaryWriter hashBW = null;

            FileStream sortFileStream = null;
            BinaryWriter sortBW = null;

            // save cdb
            try
            {
                MakeFileWritable(fileName);
                cdbFileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                cdbBW = new BinaryWriter(cdbFileStream);
            }
            catch
            {
                // A failed open is only logged. cdbBW stays null, so the first write below throws,
                // and that exception is logged and rethrown.
                SystemDebugLog.WriteLine("PdDb: Access denied to " + fileName);
            }

            // save hash
            try
            {
                // Companion files sit beside the main file with the same base name: data/x.cdb
                // gets data/x.HDB and data/x.SDB.
                hashFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));
                hashFileName = hashFileName + ".HDB";
                MakeFileWritable(hashFileName);
                hashFileStream = new FileStream(hashFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                hashBW = new BinaryWriter(hashFileStream);
            }
            catch
            {
                SystemDebugLog.WriteLine("PdDb: Access denied to " + hashFileName);
            }

            // save sort
            try
            {
                sortFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));
                sortFileName = sortFileName + ".SDB";
                MakeFileWritable(sortFileName);
                sortFileStream = new FileStream(sortFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                sortBW = new BinaryWriter(sortFileStream);
            }
            catch
            {
                SystemDebugLog.WriteLine("PdDb: Access denied to " + sortFileName);
            }

            try
            {
                // Prepare Db File
                _Header = new PdDbHeader();
                _Header.SortingValid = true;
                ushort idx = 0;
                for (int i = 0; i < PdDbHeader.HeaderEntryNb; i++)
                {
                    if (_EntryCollection[i].Count > 0)
                    {
                        _Header.Entries[i]._EntryNb = (ushort)(_EntryCollection[i].Count);
                        _Header.Entries[i]._Key = idx;
                        // Keys run consecutively across slots. With 3 entries in slot 0 and 2 in
                        // slot 5, slot 0 gets key 0, slot 5 gets key 3, and MaxKey is 5. idx is a
                        // ushort, so a total above 65535 wraps.
                        idx += (ushort)_EntryCollection[i].Count;
                    }
                }
                _Header.MaxKey = idx;

                // The header goes first, then the entry block of each non-empty slot in the same
                // slot order used to assign keys, so the PKeys in the blocks match the header.
                cdbBW.Write(_Header.BinaryHeader);

                idx = 0;
                for (int i = 0; i < PdDbHeader.HeaderEntryNb; i++)
                {
                    if (_EntryCollection[i].Count > 0)
                    {
                        // GetBinaryData sorts the collection before writing it, so the sort
                        // indexes written next are simply the consecutive keys in that sorted
                        // order.
                        cdbBW.Write(_EntryCollection[i].GetBinaryData(idx));

                        for (int j = 0; j < _EntryCollection[i].Count; j++)
                        {
                            ushort s = (ushort)(j + idx);
                            sortBW.Write(s);
                        }
                        // HashValues sorts again and emits one ushort per entry, in the same order
                        // as the entry block.
                        hashBW.Write(_EntryCollection[i].HashValues);

                        idx += (ushort)_EntryCollection[i].Count;
                    }
                }

                // padding byte
                ushort sortPadding = 0xFFFF;
                // Both companion files end with one terminator ushort. The hash terminator 0
                // cannot match a real hash, because CreateHash turns 0 into 1.
                sortBW.Write(sortPadding);
                ushort hashPadding = 0x0000;
                hashBW.Write(hashPadding);
            }
            catch (Exception e)
            {
                SystemDebugLog.WriteLine(e.Message);
                // After the rethrow, the finally block still closes whatever streams were opened,
                // and ProtectFile is not reached.
                throw;
            }
            finally
            {
                // write out files
                try
                {
                    // Each close has its own try, so a null writer left by a failed open does not
                    // stop the other files from being closed.
                    cdbBW.Close();
                    cdbFileStream.Close();
                }
                catch
                { }
                try
                {
                    sortBW.Close();
                    sortFileStream.Close();
                }
                catch
                { }
                try
                {
                    hashBW.Close();
                    hashFileStream.Close();
                }
                catch
                { }
            }
            // I1235 
            ProtectFile(fileName);
            ProtectFile(hashFileName);
            ProtectFile(sortFileName);
        }
        #endregion
    }
}
