/*
 * Holds a unique identifier as a byte array and converts it to and from hex text and 32-bit or
 * 24-bit numbers. The array is stored least significant byte first: StringValue prints it in
 * reverse so the last byte comes first, and the numeric getters weight byte i by 256^i. Comparison
 * through both IComparable and IComparer orders identifiers by their hex text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.Kabafile.Domain
{
	[Serializable()]
	public class Uid : IComparable, IComparer
    {
        #region Fields 
		byte[] _Uid;
        #endregion

        #region Properties 
		public byte[] Value
		{
			get
			{
				return this._Uid;
			}
			set
			{
				this._Uid = value;
			}
		}

		/// <summary>
		/// for user
		/// </summary>
		public string StringValue
		{
			get
			{
				string uidString = "";

				// Walks from the last byte to the first, emitting two uppercase hex digits each:
				// bytes {0x34, 0x12} give "1234", and an empty array gives "".
				for (int i = this._Uid.Length; i > 0; i--)
				{
					uidString += this._Uid[i -1].ToString("X2");
				}
				return uidString;
			}
			set
			{
				try
				{
					string numberString = value.Trim();
					int length = numberString.Length;
					// An odd digit count is padded with a leading zero so the pairs line up: "ABC"
					// becomes "0ABC" and is stored as {0xBC, 0x0A}.
					if ( (length % 2) == 1)
					{
						numberString = "0" + numberString;
						length++;
					}

					this._Uid = new byte[length / 2];
					for (int i=0; i < length; i += 2)
					{
						string subString = numberString.Substring(i, 2);
						this._Uid[length /2 -1 - i/2] = Convert.ToByte(subString, 16);
					}
				}
				catch
				{
					// Any failure, including null input or a non-hex pair, is logged when logging
					// is on and leaves an empty identifier rather than a partial one.
					if (Logger.IsOn)
					{
						Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, "Invalid UID: " + value );
					}
					this._Uid = new Byte[ 0 ];
				}
			}

		}

		/// <summary>
		/// for softnode
		/// </summary>
		public uint PrimeValue
		{
			get
			{
				int ptrCalcUid = 0;
				uint calcPrimeValue = 0;

				// Sums at most the first four bytes, byte i times 256^i; shorter arrays give
				// smaller values and extra bytes are ignored. Example: {0x78, 0x56, 0x34, 0x12}
				// gives 0x12345678.
				for (int i = 0; ((i < this._Uid.Length) && (i < 4)); i++ )
				{
					uint factor = (uint)Math.Pow(256, i);
					uint myByte = SystemLib.ArrayToByte(this._Uid, ref ptrCalcUid);
					calcPrimeValue += factor * myByte;
				}
				return calcPrimeValue;
			}
			set
			{
				// Replaces the array with exactly four bytes, whatever its previous length.
				this._Uid = new byte[4];
				int ptrSetPrimeValue = 0;
				SystemLib.UIntToArray(this._Uid, ref ptrSetPrimeValue, value);

			}
		}

		/// <summary>
		/// for hardnode
		/// </summary>
		public uint ElostarValue
		{
			get
			{
				int ptrCalcUid = 0;
				uint calcElostarValue = 0;

				for (int i = 0; ((i < this._Uid.Length) && (i < 4)); i++ )
				{
					uint factor = (uint)Math.Pow(256, i);
					uint myByte = SystemLib.ArrayToByte(this._Uid, ref ptrCalcUid);
					calcElostarValue += factor * myByte;
				}
				// Same sum as PrimeValue, but only the low three bytes are kept: {0x78, 0x56,
				// 0x34, 0x12} gives 0x345678.
				return calcElostarValue & 0x00FFFFFF;
			}
			set
			{
				this._Uid = new byte[4];
				int ptrSetElostarValue = 0;
				// The top byte of value is cleared before it is written into a new four-byte
				// array.
				SystemLib.UIntToArray(this._Uid, ref ptrSetElostarValue, value & 0x00FFFFFF);
			}
		}

		public string ElostarString
		{
			get
			{
				// Six hex digits, matching the 24-bit range of ElostarValue.
				return ElostarValue.ToString("X6");
			}
		}

		public string PrimeString
		{
			get
			{
				return PrimeValue.ToString("X8");
			}
		}
        #endregion

        #region Constructors 
		public Uid()
		{
			this._Uid = new byte[4];
		}

		/// <summary>
		/// Set the softnode UID
		/// </summary>
		public Uid(uint uid)
		{
			this.PrimeValue = uid;
		}

		public Uid(byte[] uid)
		{
			// Keeps the caller's array itself, so later changes to that array show through this
			// Uid.
			this._Uid = uid;
        }

		/// <summary>
		/// Set the hardnode UID
		/// the uid is stored in *this.uid* in the correct order
		/// </summary>
		public Uid(string uid)
		{
			this.StringValue = uid;
        }
        #endregion

        #region Methods 
		public override string ToString()
		{
			return this.StringValue;
		}

		public static int CompareUID(object obj1, object obj2)
		{
			// A throwaway instance gives static callers access to the instance Compare.
			return new Uid().Compare(obj1, obj2);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public int Compare(object obj1, object obj2)
		{
			// Arguments that are null or not a Uid both count as null and sort first; two such
			// values compare equal.
			Uid uid2 = obj2 as Uid;
			Uid uid1 = obj1 as Uid;
			if (uid1 == null)
			{
				return (uid2 == null) ? 0 : -1;
			}
			if (uid2 == null)
			{
				return 1;
			}
			// Compares the hex text with string.CompareTo, so identifiers of different byte
			// lengths compare by text, not numeric size: "0100" sorts before "FF".
			return uid1.StringValue.CompareTo(uid2.StringValue);
		}

		public int CompareTo(object obj)
		{
			return this.Compare(this, obj);
		}
        #endregion

    }
}
