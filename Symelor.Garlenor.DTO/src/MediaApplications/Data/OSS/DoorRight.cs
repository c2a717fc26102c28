namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Symelor.Garlenor.DTO.Enumerations;


	/// <summary>
	/// Represents an OSS IOOP door right.
	/// </summary>
	[Serializable()]
	public class DoorRight : BaseRight
	{
		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DoorRight"/> class.
		/// </summary>
		/// <param name="groupOrDoorNumber">The group or door number.</param>
		/// <param name="timeProfileNumber">The time profile number.</param>
		/// <param name="isDoorSelected">if set to <c>true</c> [is door selected].</param>
		/// <param name="isToggleFunctionActive">if set to <c>true</c> [is toggle function active].</param>
		/// <param name="isExtendedUnlockTime">if set to <c>true</c> [is extended unlock time].</param>
		public DoorRight
			(
			int groupOrDoorNumber,
			int timeProfileNumber,
			bool isDoorSelected,
			bool isToggleFunctionActive,
			bool isExtendedUnlockTime
			)
			:
			base
			(
			groupOrDoorNumber,
			timeProfileNumber,
			isDoorSelected,
			isToggleFunctionActive,
			isExtendedUnlockTime
			)
		{
		}
		#endregion


		#region Methods
		/// <summary>
		/// Serializes this instance into a byte array (BigEndian)
		/// </summary>
		/// <returns>Byte array.</returns>
		public byte[] Serialize()
		{
			// The byte layout comes from BaseRight; the collection code expects exactly three
			// bytes per right.
			return SerializeBase();
		}


		/// <summary>
		/// Try to deserialize the current byte array into a new IOOPDoorRight type.
		/// </summary>
		/// <param name="byteArray">Input (byte array)</param>
		/// <param name="result">Result (IOOPDoorRight)</param>
		public static DeserializeInfo TryDeserialize(byte[] byteArray, out DoorRight result)
		{
			// A single right is always exactly three bytes; any other length is rejected with a
			// null result.
			if (byteArray == null || byteArray.Length != 3)
			{
				result = null;
				return DeserializeInfo.InvalidDataStructure;
			}

			// The number is big-endian in bytes 0-1; byte 2 holds the time profile in its high nibble
			// and the flags in bits 3, 2 and 1.
			int tempGroupOrDoorNumber = byteArray[0] * 256 + byteArray[1];
			int tempTimeProfileNumber = (byteArray[2] & 0xF0) >> 4;
			bool tempIsDoorSelected = (byteArray[2] & 0x08) > 0;
			bool tempIsToggleFunctionActive = (byteArray[2] & 0x04) > 0;
			bool tempIsExtendedUnlockTime = (byteArray[2] & 0x02) > 0;

			result = new DoorRight(tempGroupOrDoorNumber, tempTimeProfileNumber, tempIsDoorSelected, tempIsToggleFunctionActive, tempIsExtendedUnlockTime);
			return DeserializeInfo.OK;
		}


		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Fixed-width columns: the label and number take 17 characters, then the time profile,
			// padded to two characters below 10.
			string returnValue = ((IsDoorSelected ? "Door    " : "Group   ") + GroupOrDoorNumber.ToString()).PadRight(17);
			returnValue += TimeProfileNumber.ToString();

			// if the Time Profile contains just one digit, we need to have one space sign extra
			if (TimeProfileNumber < 10)
			{
				returnValue += " ";
			}
			returnValue = returnValue + "           " + (IsToggleFunctionActive ? "true " : "false");
			returnValue = returnValue + "   " + (IsExtendedUnlockTime ? " extended" : " default");

			return returnValue;
		}
		#endregion
	} // class DoorRight




	/// <summary>
	/// A collection of OSS IOOP right entries.
	/// </summary>
	[Serializable()]
	public class DoorRightCollection : IEnumerable
	{
		#region Properties
		private List<DoorRight> _DoorRights;
		private List<DoorRight> DoorRights
		{
			get
			{
				return _DoorRights;
			}
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public int Count
		{
			get
			{
				return DoorRights.Count;
			}
		}

		/// <summary>
		/// Gets the <see cref="DoorRight"/> with the specified index.
		/// </summary>
		public DoorRight this[int index]
		{
			get
			{
				return DoorRights[index];
			}
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DoorRightCollection"/> class.
		/// </summary>
		public DoorRightCollection()
		{
			// Initialize the members with default values.
			_DoorRights = new List<DoorRight>();
		}
		#endregion


		#region Methods

		public IEnumerator GetEnumerator()
		{
			return _DoorRights.GetEnumerator();
		}

		/// <summary>
		/// Adds a OSS IOOP right entry.
		/// </summary>
		public void Add(DoorRight item)
		{
			_DoorRights.Add(item);
		}



		/// <summary>
		/// Sorts this instance.
		/// </summary>
		internal void Sort()
		{
			DoorRights.Sort(new SingleRightComparer(ListSortDirection.Ascending));
		}


		/// <summary>
		/// Serializes this instance to a byte array.
		/// </summary>
		/// <returns>Byte array.</returns>
		public byte[] Serialize()
		{
			// Each right takes exactly three bytes, so the result length is Count * 3; example 4
			// rights give 12 bytes.
			byte[] bytes = new byte[Count * 3];

			int counter = 0;

			foreach (DoorRight singleRight in this)
			{
				byte[] tempBytes = singleRight.Serialize();

				bytes[counter] = tempBytes[0];
				counter++;

				bytes[counter] = tempBytes[1];
				counter++;

				bytes[counter] = tempBytes[2];
				counter++;
			}

			return bytes;
		}

		/// <summary>
		/// Interpretes a given byte array as a serialized instance of DoorRightCollection.
		/// </summary>
		/// <param name="byteArray">Byte array, which contains a serialized instance of DoorRightCollection.</param>
		/// <returns>Instance of OSS IOOP Right Collection</returns>
		public static DeserializeInfo TryDeserialize(byte[] byteArray, out DoorRightCollection result)
		{
			if (byteArray == null || byteArray.Length == 0)
			{
				result = new DoorRightCollection();
				return DeserializeInfo.OK;
			}

			// Data must hold whole three-byte records; a remainder is rejected with a null result.
			if (byteArray.Length % 3 != 0)
			{
				result = null;
				return DeserializeInfo.InvalidDataStructure;
			}

			result = new DoorRightCollection();

			for (int i = 0; i < byteArray.Length / 3; i++)
			{
				result.Add(
					new DoorRight
					(
					byteArray[i * 3] * 256 + byteArray[1 + i * 3],
					((byteArray[2 + i * 3] & 0xF0) >> 4),
					((byteArray[2 + i * 3] & 0x08) > 0),
					((byteArray[2 + i * 3] & 0x04) > 0),
					((byteArray[2 + i * 3] & 0x02) > 0)
					));
			}

			return DeserializeInfo.OK;
		}

		public override string ToString()
		{
			return String.Format
				(
				"Count = {0}",
				DoorRights.Count
				);
		}
		#endregion
	} // class DoorRightCollection



	/// <summary>
	/// Class used for specialized sorting of a list of SingleRight entries.
	/// </summary>
	[Serializable()]
	public class SingleRightComparer : IComparer<DoorRight>
	{
		#region Properties
		private ListSortDirection _SortDirection;
		private ListSortDirection SortDirection
		{
			get
			{
				return _SortDirection;
			}
		}
		#endregion


		#region Constructors / Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SingleRightComparer"/> class.
		/// </summary>
		/// <param name="sortDirection">Sort direction.</param>
		public SingleRightComparer
			(
			ListSortDirection sortDirection
			)
		{
			_SortDirection = sortDirection;
		}
		#endregion


		#region Methods

		/// <summary>
		/// Compares two single right entries against each other.
		/// </summary>
		/// <param name="singleRight1">Single right 1.</param>
		/// <param name="singleRight2">Single right 2.</param>
		/// <returns>0, if the objects are equal; -1, if object 1 is smaller; 1, if object 1 is bigger</returns>
		public int Compare
			(
			DoorRight singleRight1,
			DoorRight singleRight2
			)
		{
			int result = 0;

			if (singleRight1 == null && singleRight2 == null)
			{
				result = 0;
			}
			else if (singleRight1 == null)
			{
				result = -1;
			}
			else if (singleRight2 == null)
			{
				result = 1;
			}
			else
			{
				// Ascending order by group or door number, then by time profile number; nulls sort
				// first.
				result = singleRight1.GroupOrDoorNumber.CompareTo(singleRight2.GroupOrDoorNumber);
				if (result == 0)
				{
					result = singleRight1.TimeProfileNumber.CompareTo(singleRight2.TimeProfileNumber);
				}
			}

			// Descending only flips a non-zero result; equal rights stay 0.
			if (SortDirection == ListSortDirection.Descending && result != 0)
			{
				if (result >= 0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			return result;
		}

		#endregion
	} // class SingleRightComparer
} // namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
