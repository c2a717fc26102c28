/*
 * Encrypts and decrypts byte arrays with a Rijndael cipher built from a fixed static key and
 * initial vector, and unpacks ZIP archives whose entries hold data encrypted that way. Encrypt and
 * the byte-array Decrypt share only Key and InitialVector, so Decrypt reverses Encrypt. The
 * file-based Decrypt checks its arguments, reads each non-empty archive entry into memory and
 * passes it through the byte-array Decrypt. It writes each result to a new file named from the
 * destination directory, the given file name, an underscore and the entry name without any
 * ".encoded" suffix.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Globalization;


namespace Symelor.Garlenor.PumoriController.Misc
{
    public class ActuatorDumpCryptoProvider
    {
        // 256 bit
        static readonly byte[] Key = new byte[32]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        // 128 bit (for 128 bit block size)
        static readonly byte[] InitialVector = new byte[16]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };


        /// <summary>
        /// Rijndael.Create defaults to 128-bit blocks, CBC mode and PKCS7 padding, so the output is
        /// rounded up to the next whole block. For example, 20 bytes become 32, and exactly 16
        /// bytes also become 32 because a full padding block is added.
        /// </summary>
        public static byte[] Encrypt(byte[] plainData)
        {
            Rijndael rijndael = Rijndael.Create();
            using (MemoryStream cipherDataMemStream = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(cipherDataMemStream, rijndael.CreateEncryptor(Key, InitialVector), CryptoStreamMode.Write))
                {
                    cs.Write(plainData, 0, plainData.Length);
                }

                // Disposing the CryptoStream writes the final padded block, so ToArray must run
                // after the inner using; ToArray still works on the MemoryStream although it was
                // closed with it.
                return cipherDataMemStream.ToArray();
            }
        }

        /// <summary>
        /// Padding is checked and removed when the CryptoStream is disposed, so input that is not
        /// whole 16-byte blocks or has bad padding fails there with a CryptographicException, not
        /// at Write.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherData)
        {
            Rijndael rijndael = Rijndael.Create();
            using (MemoryStream plainDataMemStream = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(plainDataMemStream, rijndael.CreateDecryptor(Key, InitialVector), CryptoStreamMode.Write))
                {
                    cs.Write(cipherData, 0, cipherData.Length);
                }

                return plainDataMemStream.ToArray();
            }
        }

        /// <summary>
        /// The checks run in order: all three names non-empty, a ".zip" source name, an existing
        /// source file, then an existing destination directory. The first failure throws and
        /// nothing is written.
        /// </summary>
        public static void Decrypt(string sourceFullFileName, string destinationDirectoryName, string destinationFileName)
        {
            if (string.IsNullOrEmpty(sourceFullFileName) ||
                string.IsNullOrEmpty(destinationDirectoryName) ||
                string.IsNullOrEmpty(destinationFileName))
            {
                throw new ArgumentNullException("The file or directory names must not be null or String.Empty!", innerException: null);
            }

            // Only the name is tested, case-insensitively, so "DUMP.ZIP" passes; the content is
            // first read when ZipArchive opens it.
            if (sourceFullFileName.EndsWith(".zip", true, System.Globalization.CultureInfo.InvariantCulture) == false)
            {
                throw new ArgumentException("The original full file name must be a ZIP-file.");
            }

            if (File.Exists(sourceFullFileName) == false)
            {
                throw new FileNotFoundException("The source file does not exist.", sourceFullFileName);
            }

            if (Directory.Exists(destinationDirectoryName) == false)
            {
                throw new DirectoryNotFoundException("The destination directory does not exist!");
            }

            // Both "C:\out" and "C:\out\" end up as "C:\out\", so the concatenation below always
            // forms a path.
            if (!destinationDirectoryName.EndsWith(@"\"))
            {
                destinationDirectoryName += @"\";
            }

            string textSeparator = "_";

            // For example, directory "C:\out\" and name "dump" give the prefix "C:\out\dump_".
            string nameNewFileBegin = destinationDirectoryName + destinationFileName + textSeparator;

            // The ZipArchive closes this stream when it is disposed.
            FileStream fileStreamSource = File.OpenRead(sourceFullFileName);
            using (ZipArchive zipSource = new ZipArchive(fileStreamSource))
            {
                foreach (ZipArchiveEntry entry in zipSource.Entries)
                {
                    // Entries whose uncompressed length is zero, such as folder entries, are
                    // skipped and produce no file.
                    if (entry.Length > 0)
                    {
                        byte[] dataEncrypted = new byte[entry.Length];
                        using (Stream entryStream = entry.Open())
                        {
                            int offset = 0;
                            int bytesRead;
                            // Read may return fewer bytes than asked for, so the loop advances the
                            // offset until the buffer is full or Read returns 0.
                            while (offset < dataEncrypted.Length &&
                                   (bytesRead = entryStream.Read(dataEncrypted, offset, dataEncrypted.Length - offset)) > 0)
                            {
                                offset += bytesRead;
                            }
                        }
                        byte[] dataDecrypted = ActuatorDumpCryptoProvider.Decrypt(dataEncrypted);

                        string entryPostfix;

                        // For "log.txt.encoded" (length 15), IndexOf searches from index 7 and
                        // finds the 8-character suffix there, and Remove keeps "log.txt".
                        if (entry.Name.EndsWith(".encoded"))
                        {
                            entryPostfix = entry.Name.Remove(entry.Name.IndexOf(".encoded", entry.Name.Length - 8));
                        }
                        else
                        {
                            entryPostfix = entry.Name;
                        }

                        // For example, the prefix "C:\out\dump_" and the entry "log.txt" give
                        // "C:\out\dump_log.txt".
                        string destinationFullFileName = nameNewFileBegin + entryPostfix;

                        // File.Create overwrites an existing file, so two entries that share a
                        // name after the suffix is stripped leave only the later one.
                        using (FileStream fileStreamDestination = File.Create(destinationFullFileName))
                        {
                            fileStreamDestination.Write(dataDecrypted, 0, dataDecrypted.Length);
                        }
                    }
                }
            }
        }


    }
}
