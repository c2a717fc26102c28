/*
 * Represents a block-structured device file whose first block is a header, which most properties
 * read and write. BinaryData serialises every block in order and appends a footer holding two
 * copies of a SHA-1 hash over the preceding bytes. Loading reads tag/length records and hands each
 * block to a callback: the instance overload rebuilds the header and footer in the block list, and
 * the static overload fills the shared static header for GetFileInfo. A footer record is checked
 * against one rebuilt from the bytes before it, and data without a footer fails validation.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.Kabafile
{
    public abstract class FileBase
    {
        #region Members

        #region Variables
        /// <summary>
        /// Header block of this file, also held in _Blocks; replaced when a loaded file supplies a
        /// header record.
        /// </summary>
        internal BlockHeader _Header;
        /// <summary>
        /// Footer parsed from loaded data; BinaryData removes any footer from _Blocks and writes a
        /// freshly computed one instead.
        /// </summary>
        private BlockFooter _Footer;
        /// <summary>
        /// Filled by GetFileInfo through HandleLoadedDataStatic and shared by every static call, so
        /// each call overwrites the previous result.
        /// </summary>
        static private BlockHeader _StaticHeader;
        static private BlockFooter _StaticFooter;
        #endregion
        
        #endregion

        /// <summary>
        /// Ordered blocks that BinaryData concatenates; the constructor seeds it with _Header.
        /// </summary>
        internal BlockList _Blocks;

        #region Properties


        public virtual uint ConfigurationHash
        {
            get { return this._Header.ConfigurationHash; }
            set {  this._Header.ConfigurationHash = value; }
        }

        public int ConfigurationHashAsInt
        {
            // Reinterprets the unsigned hash, which in the default unchecked context maps
            // 0xFFFFFFFF to -1 and back.
            get { return (int)this._Header.ConfigurationHash; }
            set { this._Header.ConfigurationHash = (uint)value; }
        }

        public virtual uint CalculatedConfigurationHash
        {
            get { return this._Header.CalculatedConfigurationHash; }
        }

        public virtual Media LoginMaster
        {
            get { return this._Header.LoginMaster; }
            set { this._Header.LoginMaster = value; }
        }

        public DTO.Actuator.ProgrammingMasterType LoginMasterType
        {
            get
            {
                // Only MasterA and MasterB have a counterpart; every other media type reads as
                // NotSet.
                switch (this.LoginMaster.MediaType)
                {
                    case Media.MediaTypes.MasterA:
                        return DTO.Actuator.ProgrammingMasterType.MasterA;
                    case Media.MediaTypes.MasterB:
                        return DTO.Actuator.ProgrammingMasterType.MasterB;
                    default:
                        return DTO.Actuator.ProgrammingMasterType.NotSet;
                }
            }
            set
            {
                // NotSet and any unmapped value throw, so LoginMasterType cannot be used to clear
                // the media type.
                switch (value)
                {
                    case DTO.Actuator.ProgrammingMasterType.MasterA:
                        this.LoginMaster.MediaType = Media.MediaTypes.MasterA;
                        break;
                    case DTO.Actuator.ProgrammingMasterType.MasterB:
                        this.LoginMaster.MediaType = Media.MediaTypes.MasterB;
                        break;
                    default:
                        throw new ArgumentException("Invalid login master type: " + value.ToString());
                }
            }
        }

        public enumCRYPTO_TYPE CryptoType
        {
            get { return this._Header.CryptoType; }
            set { this._Header.CryptoType = value; }
        }
        public string Operator
        {
            get { return TrimString(this._Header.Operator); }
            set { this._Header.Operator = value; }
        }
        public DeviceId DeviceId
        {
            get { return this._Header.DeviceId; }
            set { this._Header.DeviceId = value; }
        }
        public int Version
        {
            get { return this._Header.Version; }
            set { this._Header.Version = value; }
        }

        public string Salt
        {
            get
            {
                string saltString = "";

                // A null salt yields the text "No Salt" rather than an empty string; an empty
                // array yields "".
                if (this._Header.Salt == null)
                {
                    return "No Salt";
                }
                
                // Builds two uppercase hex digits per byte, for example {0x0A, 0xFF} gives "0AFF".
                foreach (byte salt in this._Header.Salt)
                {
                    saltString += salt.ToString("X2");
                }
                return saltString; 
            }
            set ///< in visible format
            {
                this._Header.Salt = value == null ? null : value.ToHexByteArray();
            }
        }

        public byte[] SaltAsByteArray
        {

            get
            {
                return this._Header.Salt;
            }
            set
            {
                this._Header.Salt = value;
            }
        }
                         
        public string Keyplan 
        {
            get
            {
                // A null keyplan reads as an empty string, whereas Operator and FullFileName pass
                // null through TrimString unchanged.
                if (this._Header.Keyplan == null)
                {
                    return ""; 
                }

                return TrimString(this._Header.Keyplan);
            }
            set { this._Header.Keyplan = value; }
        }

        public enumFILETYPE FileType
        {
            get { return this._Header.FileType; } 
        }
        public System.DateTime Changed
        {
            get { return this._Header.Changed; }
            set { this._Header.Changed = value; }
        }

        public enumVIRTUAL_MASTER VirtualMaster
        {
            get { return this._Header.VirtualMaster; }
            set 
            {
                // Any virtual master forces read-only protection; the FileProtection setter calls
                // back here only for RW, so the two setters do not recurse.
                if (value != enumVIRTUAL_MASTER.FT_VIRTUAL_MASTER_NONE)
                {
                    this.FileProtection = enumFILE_PROTECTION.FT_FILE_ACCESS_R;
                }
                this._Header.VirtualMaster = value; 
            }
        }

        public virtual enumFILE_PROTECTION FileProtection
        {
            get { return this._Header.FileProtection; }
            set
            {
                // Making the file read-write clears the virtual master, the reverse of the rule in
                // VirtualMaster; the nested call does not loop because NONE leaves protection
                // untouched.
                if (value == enumFILE_PROTECTION.FT_FILE_ACCESS_RW)
                {
                    this.VirtualMaster = enumVIRTUAL_MASTER.FT_VIRTUAL_MASTER_NONE; 
                }
                this._Header.FileProtection = value; 
            }
        }

        public ActuatorName FullFileName
        {
            get { return new ActuatorName(TrimString(this._Header.FullFileName)); }
            set { this._Header.FullFileName = value.ToString(); }
        }

        internal byte[] BinaryData
        {
            // The getter has side effects: it drops any footer from the block list, calls Flavour
            // on the header, stamps Changed with the current time and stores a new calculated
            // configuration hash, so every read changes the header.
            get
            {
                int size = 0;

                this._Blocks.RemoveFooter();
                this._Header.Flavour();
                this._Header.Changed = DateTime.Now;

                String hash = "";

                // Block bytes are cached here because each block's BinaryData is read only once,
                // and the total size must be known before the output array is allocated.
                System.Collections.Generic.List<byte[]> byteList = new System.Collections.Generic.List<byte[]>(this._Blocks.Count);
                


                foreach (BlockBase block in this._Blocks)
                {
                    byte[] blockData = block.BinaryData;
                    byteList.Add(blockData);

                    // Null block data adds nothing to the size, the hash string or the output.
                    if (blockData != null)
                    {
                        size += blockData.Length;
                                                
                        // Add Block Data Hash
                        hash += block.DataHash;  
                    }
                }

                // The calculated hash comes from the concatenated DataHash strings of all non-null
                // blocks, in list order.
                this._Header.SetCalculatedConfigurationHash(hash);

                // The footer length does not depend on its input, so a one-byte dummy gives the
                // size: 8 + 6 + 4 bytes of fixed markers plus two 20-byte SHA-1 hashes, 58 bytes
                // in all.
                size += CreateFooter(new byte[1],0).Length;
                
                byte[] file  = new byte[size];
              
               
                int offset = 0;


                foreach (byte[] blockData in byteList)
                {
                    if (blockData != null)
                    {
                        blockData.CopyTo(file, offset);
                        offset += blockData.Length;
                    }
                }
                
                
                 // Create the file footer. 
                byte[] footer = CreateFooter(file,offset);
                // The footer hash covers bytes 0 to offset, meaning every block but not the footer
                // itself.
                footer.CopyTo(file, offset);

                return file;
            }
        }

        #endregion


        /// <summary>
        /// CTOR
        /// </summary>
        
        protected FileBase(DeviceId deviceId, int version, enumFILETYPE fileType)
        {
            this._Header = new BlockHeader();
            this._Header.FileType = fileType;
            // The login master's technology is derived from the file type.
            this._Header.LoginMaster.Technology = Symelor.Garlenor.Kabafile.Domain.Media.GetMediaTechnology(fileType);
            this._Header.DeviceId = deviceId;
            this._Header.Version = version;

            this._Blocks = new BlockList();
            // The header must be in the block list so that BinaryData writes it; HandleLoadedData
            // swaps it when a loaded header arrives.
            this._Blocks.AddHeader(this._Header);

            this._DeviceId = deviceId;
        }


        /// <summary>
        /// Copy of the constructor argument; the DeviceId property reads and writes the header
        /// value instead, so later changes there do not reach this field.
        /// </summary>
        protected DeviceId _DeviceId;

        /// <summary>
        /// Trims value strings.
        /// </summary>
        /// <param name="val">String to be trimmed.</param>
        /// <returns>Trimmed string.</returns>
        private static string TrimString(string val)
        {
            // Removes trailing NUL and space characters only, for example "AB\0\0 " becomes "AB";
            // leading characters are kept.
            char[] trimChars = {(char)0,(char)32};

            if (val != null)
            {
                return val.TrimEnd(trimChars);
            }
            else
            {
                return null;
            }
            
        }


        public uint RecalculateConfigurationHash()
        {
            // Reading BinaryData is what recomputes the header's calculated hash; the serialised
            // bytes are discarded.
            var data = this.BinaryData;

            return this._Header.CalculatedConfigurationHash;
        }


        internal void SaveAs(String fileName)
        {
            // A null or empty FullFileName is rejected before anything is written.
            if (this._Header.FullFileName == null)
            {
                throw new FileContentsExeption("FullFileName must be defined!" );
            }

            if (this._Header.FullFileName.Length == 0)
            {
                throw new FileContentsExeption("FullFileName must be defined!");
            }
                                    
            try
            {
                  // FileMode.Create overwrites an existing file.
                  FileStream outStream = new FileStream(fileName, FileMode.Create);
                  BinaryWriter bw = new BinaryWriter(outStream);
                  bw.Write(BinaryData);
                  bw.Close();
                  outStream.Close();
            }

            catch (Exception ex)
            {
                // Any failure, including one raised while BinaryData builds the bytes, is logged
                // and reported as FileAccessDenied.
                SystemDebugLog.WriteLine(ex.Message);
                throw new FileException("File not found", FileException.ExceptionReason.FileAccessDenied);
            }
        }

        private static byte[] CreateFooter(byte[] data, int len)
        {
            SHA1CryptoServiceProvider cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
          
            // SHA-1 over the first len bytes of data; during loading, len stops just before the
            // footer's tag and length words.
            byte[] hash = cryptoTransformSHA1.ComputeHash(data,0,len);

            byte[] start = new byte[] { 0xdd, 0xee, 0x1a, 0x00, 0x01, 0xdd, 0x0A, 0x00 };
            byte[] middle = new byte[] { 0x01, 0xdd, 0x02, 0xdd, 0x0a, 0x00 };
            byte[] end = new byte[] { 0x02, 0xdd, 0xdd , 0xee };

            int hashLen =hash.Length;

            // The layout is start bytes, hash, middle bytes, the same hash again, then end bytes.
            byte[] ret = new byte[start.Length + middle.Length + end.Length + 2*hashLen];

            int j=0;
            int i=0;
            for (j=0;j<start.Length ;j++)
            {
                ret[i] = start[j];
                i++;
            }

            for (j=0;j<hash.Length ;j++)
            {
                ret[i] = hash[j];
                i++;
            }

            for (j=0;j<middle.Length ;j++)
            {
                ret[i] = middle[j];
                i++;
            }

            for (j=0;j<hash.Length ;j++)
            {
                ret[i] = hash[j];
                i++;
            }

            for (j=0;j<end.Length ;j++)
            {
                ret[i] = end[j];
                i++;
            }

            return ret;
        }

        public static FileInformation GetFileInfo(String fileName)
        {
            bool ok = false;
            // The static header and footer are reset first so that a failed read cannot return
            // data from an earlier call.
            _StaticHeader = new BlockHeader();
            _StaticFooter = new BlockFooter();

            try
            {
                ok = LoadFile(new HandleLoadedDataDelegate(FileBase.HandleLoadedDataStatic), fileName);
            }
            catch (Symelor.Garlenor.Kabafile.FileException fe)
            {
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine(">>> "+fe.Message);
            }

            // LoadFile returns false on most errors and FileException is caught above, so both
            // cases become ArgumentException here.
            if (ok == false)
            {
                throw new ArgumentException("Not a KEF file");
            }

            return _StaticHeader.FileHeaderInfo;
        }

        public static FileInformation GetFileInfo(Byte[] fileData)
        {
            bool ok = false;
            _StaticHeader = new BlockHeader();
            _StaticFooter = new BlockFooter();

            try
            {
                // Reaching the next line means parsing and footer verification finished; other
                // exception types pass through to the caller.
                HandleLoadedData(new HandleLoadedDataDelegate(FileBase.HandleLoadedDataStatic), fileData);
                ok = true;
            }
            catch (FileException fe)
            {
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine(">>> "+fe.Message);
            }

            if (ok == false)
            {
                throw new ArgumentException("Not a KEF file");
            }

            return _StaticHeader.FileHeaderInfo;
        }


        /// <summary>
        /// Handle the loaded data.
        /// </summary>
        private static void HandleLoadedDataStatic(ushort tag, byte[] data)
        {
            // Only the header and footer records are kept; all other tags are ignored here.
            switch (tag)
            {
                case (ushort)BlockTag.FILE_STARTTAG: _StaticHeader = new BlockHeader(data); break;
                case Definitions.FT_FOOTER: _StaticFooter = new BlockFooter(data); break;
                default: break;
            }
        }

        internal virtual void HandleLoadedData(ushort tag, byte[] data)
        {
            switch (tag)
            {
                case (ushort)BlockTag.FILE_STARTTAG:
                    // Removes the header created by the constructor so that the block list holds
                    // one header, the one taken from the file.
                    this._Blocks.Remove(this._Header);
                    this._Header = new BlockHeader(data);
                    this._Blocks.AddHeader(this._Header);
                    break;

                case Definitions.FT_FOOTER:
                    this._Footer = new BlockFooter(data);
                    // The loaded footer goes into the block list; BinaryData removes it again
                    // before saving.
                    this._Blocks.AddFooter(this._Footer);
                    break;
                default:
                    break;
            }
        }


       
        /// <summary>
        /// Load 
        /// </summary>
        
        delegate void HandleLoadedDataDelegate(ushort tag, byte[] data);

        private static bool LoadFile(HandleLoadedDataDelegate handler, string fileName)
        {
            FileStream fs = null;
            BinaryReader br = null;

            try
            {                
                FileInfo fi = new FileInfo(fileName);
                // The whole file is read into memory in one call and parsed from the buffer.
                byte[] buff = new byte[fi.Length];
                
                fs = new System.IO.FileStream(fileName, FileMode.Open);
                br = new System.IO.BinaryReader(fs);
                br.Read(buff, 0, (int)fi.Length);

                FileBase.HandleLoadedData(handler, buff);

            }
            catch( FileValidationException fve)
            {
                // Validation failures are logged and rethrown as a new FileValidationException;
                // every other exception makes the method return false.
                SystemDebugLog.WriteLine("FileBase.LoadFile:"+fve.Message);
                throw new FileValidationException();
            }
                       
            catch (Exception ex)
            {
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine(ex.Message);
                return false;
            }
            finally
            {
                // The empty catch also absorbs the error raised when the stream or reader was
                // never created, for example when the file could not be opened.
                try
                {
                    br.Close();
                    fs.Close();
                }
                catch
                {
                    ;
                }
            }
            
            return true;
        }

        private static void HandleLoadedData(HandleLoadedDataDelegate handler,byte[] data)
        {
            int index = 0;

            ushort tag = 0;
            ushort length;
            byte[] blockData;

            BlockFooter loadedFooter = null;
            BlockFooter calculatedFooter = null;
                
            // Parsing stops at the end of the data or at a zero byte where the next tag would
            // begin.
            while (index < data.Length && data[index] != 0)
            {
                tag = Symelor.Garlenor.SmartCom.Control.SystemLib.ArrayToUShort(data, ref index);

                // A zero tag reads no length and goes back to the loop test.
                if (tag == 0)
                {
                    continue;
                }
                // The length field counts 16-bit words, so the byte count is twice the stored
                // value; for example, 26 gives 52 bytes.
                length = (ushort)(Symelor.Garlenor.SmartCom.Control.SystemLib.ArrayToUShort(data, ref index)*2);

                if (length > 0)
                {
                    blockData = Symelor.Garlenor.SmartCom.Control.SystemLib.ArrayToArray(data, ref index, length);

                    // The handler sees every record with non-empty data before the footer check
                    // runs.
                    handler(tag, blockData);

                    if (tag == Definitions.FT_FOOTER)
                    {
                        loadedFooter = new BlockFooter(blockData);
                        
                        // The footer is rebuilt from the bytes before this record: the current
                        // index minus the block data minus the 4 bytes of tag and length.
                        byte[] otherfooter = CreateFooter(data, (index-blockData.Length-4));
                        int i=4;
                        // Skipping the first 4 bytes and the last 2 of the 58-byte rebuilt footer
                        // leaves 52 bytes, which matches how the stored footer's data was read.
                        calculatedFooter = new BlockFooter(Symelor.Garlenor.SmartCom.Control.SystemLib.ArrayToArray(otherfooter, ref i, (otherfooter.Length-6)));
                        
                        loadedFooter.Verify(calculatedFooter);
                    }
                }

                // Each record ends with one more 16-bit word, which is read and discarded.
                Symelor.Garlenor.SmartCom.Control.SystemLib.ArrayToUShort(data, ref index);
            }

            // Data without a footer record is rejected even when every record parsed.
            if (loadedFooter == null)
            {
                throw new FileValidationException();
            }

        }

        internal virtual bool Load(String fileName)
        {
            bool ok = false;

            try
            {
                ok = LoadFile(new HandleLoadedDataDelegate(this.HandleLoadedData), fileName);
            }
            catch (FileValidationException fve)
            {
                // On validation failure the object is reset before rethrowing, so no partially
                // loaded header remains.
                this.Destroy();
                throw new FileValidationException();
            }
            catch (Exception ex)
            {
                // Other errors are logged and the method returns false, as ok was never set.
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine(ex.Message);
            }

            return ok;
        }


        internal virtual bool Load(Byte[] data)
        {
            try
            {                
                HandleLoadedData(new HandleLoadedDataDelegate(this.HandleLoadedData), data);
            }
            catch (FileValidationException fve)
            {
                this.Destroy();
                throw new FileValidationException();
            }
            catch (Exception ex)
            {
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        protected virtual void Destroy()
        {
            // Clears every block but does not add the new header to the list or reset _Footer.
            this._Blocks.Clear();
            this._Header = new BlockHeader();
        }
    }
}
