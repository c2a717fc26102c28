/*
 * Holds a raw byte array and exposes it three ways: as the array itself, as its first byte, or as
 * a string with one character per byte.
 */
using System;
using System.ComponentModel;

namespace Symelor.Garlenor.SmartCom
{
	/// <summary>
	/// Variable type where the values can be shown and not interpreted in various ways.
	/// </summary>
    [Serializable]
	public class Variant
	{
        private byte[] _Data;
        [Category("Data")]
        public byte[] ByteArray
        {
            get { return _Data; }
            set { _Data = value; }
        }

        [Category("Data")]
        public byte Byte
        {
            // Returns 0 when the array is null or empty, because the failed index is caught.
            get
            {
                try
                {
                    return _Data[0];
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                _Data = new byte[1];
                _Data[0] = value;
            }
        }

        [Category("Data")]
        public string String
        {
            get
            {
                try
                {
                    // Each byte becomes the character with the same code; a null array yields an
                    // empty string.
                    char[] retVal = new char[_Data.Length];
                    for (int i = 0; i < _Data.Length; i++) retVal[i] = (char)_Data[i];
                    return new string(retVal);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // Keeps only the low 8 bits of each character and appends a zero byte, so "AB"
                // becomes 41 42 00 and reads back as "AB\0".
                char[] retVal = value.ToCharArray();
                _Data = new byte[retVal.Length + 1];
                for (int i = 0; i < retVal.Length; i++) _Data[i] = (byte)retVal[i];
                _Data[retVal.Length] = 0;
            }
        }

		public Variant()
		{
			_Data = null;
		}
	}
}
