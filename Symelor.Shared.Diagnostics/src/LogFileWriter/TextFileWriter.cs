using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Symelor.Shared.Diagnostics.LogFileWriter
{
    internal class TextFileWriter : IFileWriter
    {
		/// <summary>
		/// Holds only the key and IV; each line is encrypted with a fresh instance in
		/// EncryptStringToBytes.
		/// </summary>
		private readonly RijndaelManaged _rijndaelManaged = new RijndaelManaged();

		public string FullFileName { get; private set; }

		private bool IsAesEncryptionEnabled { get; set; }

		private object StreamWriterLockObject { get; set; }

		private StreamWriter FileWriter { get; set; }

		public int? MaxNumberOfChachedLogEntries { get; set; }
		public bool LogEntriesOverflow { get; private set; }
		private List<LogItem> LastLogEntries { get; }

		/// <summary>
		/// 	Initializes a new instance of the <see cref="TextFileWriter" /> class.
		/// </summary>
		public TextFileWriter()
        {
            LastLogEntries = new List<LogItem>();
			StreamWriterLockObject = new object();
        }

		/// <summary>
		/// 	Enables AES encryption. AES key settings must be define by XML configuration file.
		/// </summary>
		/// <param name="aesKey">The AES key (Base64, 256-bit key).</param>
		/// <param name="aesIv">The AES initiating vector (Base64, 128-bit key).</param>
		/// <param name="aesKeySize">Size of the AES key (Normally 256 bit).</param>
		public void EnableAesEncryption(string aesKey, string aesIv, int aesKeySize)
		{
			// The key size is set before the key. Base64 text that does not decode throws, and a
			// key length that does not match aesKeySize is rejected by the provider.
			_rijndaelManaged.KeySize = aesKeySize;
			_rijndaelManaged.Key = Convert.FromBase64String(aesKey);
			_rijndaelManaged.IV = Convert.FromBase64String(aesIv);
			IsAesEncryptionEnabled = true;
		}

		/// <summary>
		/// 	Disables AES encryption. AES encryption must be enabled before.
		/// </summary>
		public void DisableAesEncryption()
		{
			IsAesEncryptionEnabled = false;
		}

		/// <summary>
		/// 	Creates the log file.
		/// </summary>
		public void Create(string fullFileName)
		{
			lock (StreamWriterLockObject)
			{
				FullFileName = fullFileName;
				// Creates the file or overwrites one of the same name, then writes a plain-text
				// header that is never encrypted.
				FileWriter = File.CreateText(fullFileName);
				FileWriter.WriteLine(string.Format("Created: {0:dd.MM.yyyy HH:mm:ss}", DateTime.Now));
			}
		}

        /// <summary>
        /// 	Closes the log file.
        /// </summary>
        public void Close()
        {
            lock (StreamWriterLockObject)
            {
				if (FileWriter != null)
				{
					FileWriter.Flush();
					FileWriter.Close();
					FileWriter = null;
				}
            }
        }

        /// <summary>
        /// 	Writes the specified log item.
        /// </summary>
        /// <param name="logItem">The log item.</param>
        public void Write(LogItem logItem)
		{
			lock (StreamWriterLockObject)
			{
				if (FileWriter != null)
				{
					string outputString = Logger.GetFormattedString(logItem);
					// Splits on LF so each line is written, and encrypted, on its own. A CR from a
					// CRLF stays at the end of the previous piece.
					var separator = '\n';
					if (outputString.Contains(separator.ToString()))
					{
						string[] lines = outputString.Split(separator);
						foreach (string line in lines)
						{
							WriteLine(line);
						}
					}
					else
					{
						WriteLine(outputString);
					}
					// Null or zero or less disables the cache. At the limit the oldest entry is
					// dropped and the overflow flag stays set from then on.
					if (MaxNumberOfChachedLogEntries != null)
					{
						if (MaxNumberOfChachedLogEntries > 0)
						{
							if (LastLogEntries.Count >= MaxNumberOfChachedLogEntries.Value)
							{
								LastLogEntries.RemoveAt(0);
								LogEntriesOverflow = true;
							}
							LastLogEntries.Add(logItem);
						}
					}
				}
			}
		}

		/// <summary>
		/// 	Gets information about the current log output.
		/// </summary>
		/// <returns>Current log information.</returns>
		public LogInfo GetCurrentLogInfo()
		{
			lock (StreamWriterLockObject)
			{
			var info = new LogInfo
			           	{
			           		FullLogFilePath = FullFileName,
			           		LogEntriesOverflow = LogEntriesOverflow,
			           		NumberOfLogEntries = LastLogEntries.Count,
			           		MaxNumberOfLogEntries = MaxNumberOfChachedLogEntries ?? 0,
			           		LogEntries = new List<string>()
			           	};
			foreach (LogItem logItem in LastLogEntries)
			{
				info.LogEntries.Add(Logger.GetFormattedString(logItem));
			}
			return info;
			}
		}

		private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
		{
			// An empty line is encrypted to a single padding block; only null throws here.
			if (plainText == null)
			{
				throw new ArgumentNullException("plainText");
			}
			if (Key == null || Key.Length == 0)
			{
				throw new ArgumentNullException("Key");
			}
			if (IV == null || IV.Length == 0)
			{
				throw new ArgumentNullException("IV");
			}
			byte[] encrypted;
			using (var aesAlg = new RijndaelManaged())
			{
				aesAlg.Key = Key;
				aesAlg.IV = IV;
				ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
				using (var msEncrypt = new MemoryStream())
				{
					using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (var swEncrypt = new StreamWriter(csEncrypt))
						{
							swEncrypt.Write(plainText);
							swEncrypt.Dispose();
						}
						// Read only after the StreamWriter has been disposed, so the CryptoStream
						// has written its final padded block; e.g. 5 plain bytes give 16 cipher
						// bytes.
						encrypted = msEncrypt.ToArray();
						msEncrypt.Dispose();
					}
					msEncrypt.Dispose();
				}
			}
			return encrypted;
		}

		private void WriteLine(string line)
		{
			if (IsAesEncryptionEnabled)
			{
				// Each line becomes a separate Base64 cipher text under the same key and IV, so it
				// can be decrypted on its own.
				FileWriter.WriteLine(Convert.ToBase64String(EncryptStringToBytes(line, _rijndaelManaged.Key, _rijndaelManaged.IV)));
			}
			else
			{
				FileWriter.WriteLine(line);
			}
			// Flushed after every line, so entries reach the file even if Close is never called.
			FileWriter.Flush();
		}
	}
}
