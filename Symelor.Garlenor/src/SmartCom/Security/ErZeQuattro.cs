using System;
using System.Security.Cryptography;
using System.Text;

namespace Symelor.Garlenor.SmartCom.Security
{
    /// <summary>
    /// Symmetric stream cipher for the encrypted values of actuator files (LIB_CARD, AVC, SPC) and
    /// for the media data of a PD session. The key stream is SHA-1 over key and block counter;
    /// Crypt XORs it over the data, so the same call encrypts and decrypts. Every call starts at
    /// the beginning of the key stream.
    /// The original key phrase and derivation are not known: values written by this class read
    /// back with it, values written by a device do not.
    /// </summary>
    internal class ErZeQuattro
    {
        #region constants
        internal const int SaltLength = 8;
        private const string _DefaultPhrase = "Symelor.Garlenor.Kabafile";
        #endregion

        #region variables
        private byte[] _Key;
        private byte[] _SessionKey;
        #endregion

        #region constructors
        /// <summary>
        /// Container for a PD session; the key is set by GenerateSessionSalt.
        /// </summary>
        internal ErZeQuattro()
        {
        }

        internal ErZeQuattro(byte[] key)
        {
            _Key = key;
        }
        #endregion

        #region static methods
        internal static string GetDefaultPhrase()
        {
            return _DefaultPhrase;
        }

        /// <summary>
        /// Key = SHA-1 over the phrase (one byte per character) followed by the salt.
        /// </summary>
        internal static byte[] GetKey(string phrase, byte[] salt)
        {
            byte[] phraseBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(phrase ?? "");
            byte[] input = new byte[phraseBytes.Length + (salt == null ? 0 : salt.Length)];
            Array.Copy(phraseBytes, input, phraseBytes.Length);
            if (salt != null)
            {
                Array.Copy(salt, 0, input, phraseBytes.Length, salt.Length);
            }
            using (SHA1 sha = SHA1.Create())
            {
                return sha.ComputeHash(input);
            }
        }

        /// <summary>
        /// 8 random bytes, never all zero.
        /// </summary>
        internal static byte[] GenerateSalt()
        {
            byte[] salt = new byte[SaltLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                do
                {
                    rng.GetBytes(salt);
                } while (Array.TrueForAll(salt, b => b == 0));
            }
            return salt;
        }
        #endregion

        #region methods
        /// <summary>
        /// Encrypts or decrypts data with the key given to the constructor.
        /// </summary>
        internal byte[] Crypt(byte[] data)
        {
            return Crypt(_Key, data);
        }

        /// <summary>
        /// Creates the 8-byte salt sent in the session setup and derives the session key from it.
        /// </summary>
        internal byte[] GenerateSessionSalt()
        {
            byte[] salt = GenerateSalt();
            _SessionKey = GetKey(GetDefaultPhrase(), salt);
            return salt;
        }

        /// <summary>
        /// Encrypts or decrypts data with the key of the current session.
        /// </summary>
        internal byte[] SessionCrypt(byte[] data)
        {
            return Crypt(_SessionKey, data);
        }

        private static byte[] Crypt(byte[] key, byte[] data)
        {
            if (key == null)
            {
                throw new InvalidOperationException("No key set");
            }
            if (data == null)
            {
                return null;
            }
            byte[] result = new byte[data.Length];
            byte[] input = new byte[key.Length + 4];
            Array.Copy(key, input, key.Length);
            using (SHA1 sha = SHA1.Create())
            {
                byte[] stream = null;
                for (int i = 0; i < data.Length; i++)
                {
                    int pos = i % 20;
                    if (pos == 0)
                    {
                        int block = i / 20;
                        input[key.Length] = (byte)block;
                        input[key.Length + 1] = (byte)(block >> 8);
                        input[key.Length + 2] = (byte)(block >> 16);
                        input[key.Length + 3] = (byte)(block >> 24);
                        stream = sha.ComputeHash(input);
                    }
                    result[i] = (byte)(data[i] ^ stream[pos]);
                }
            }
            return result;
        }
        #endregion
    }
}
