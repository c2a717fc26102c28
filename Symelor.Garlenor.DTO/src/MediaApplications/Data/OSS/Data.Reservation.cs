/*
 * Holds weekly access schedules and converts them to and from a fixed-width byte layout. A
 * DTSchedule keeps four day entries, each a weekday bitmask with up to four from/to time slots.
 * Serialize(int,int) writes the first NrOfDays entries as one mask byte plus four BCD bytes per
 * slot, and TryDeserialize reads the same layout back. DTScheduleRightsCollection stores schedules
 * and concatenates their records using its own NrOfDays and NrOfTimePeriods, so the reader must
 * use the same values. The comparer orders entries only by nullness.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;

	using Symelor.Garlenor.DTO.Enumerations;
	using Symelor.Garlenor.DTO.Timing;


	/// <summary>
	/// A schedule of four day entries in DayIDss plus a schedule number. Every constructor except
	/// the obsolete one resets all time slots to midnight of 2000-01-01, so unset slots serialize
	/// as 00:00.
	/// </summary>
	[Serializable()]
	public class DTSchedule
	{
		#region Properties
	
		/// <summary>
		/// Returns the backing array itself. Indexing it yields a variable, so callers can assign
		/// fields of the struct elements in place through DayIDss[i].
		/// </summary>
		public DayIDs[] DayIDss
		{
			get
			{
				return this._DayIDs;
			}
			set
			{
				this._DayIDs = value;
			}
		}

		/// <summary>
		/// Set by the four-argument constructor. Serialize(int,int) does not write it, and
		/// TryDeserialize does not set it, so it stays 0 there.
		/// </summary>
		public int DTScheduleNumber = 0;
		#endregion


		#region Fields
		/// <summary>
		/// Four slots are allocated up front. Because DayIDs is a struct, every element already
		/// exists with DayID 0, which makes indexes 0 to 3 the limit for NrOfDays and dayIDs.
		/// </summary>
		private DayIDs[] _DayIDs = new DayIDs[4];

		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DTSchedule"/> class.
		/// </summary>
		/// <param name="groupOrDoorNumber">The group or door number.</param>
		/// <param name="timeProfileNumber">The time profile number.</param>
		/// <param name="fromDateTime">From date time.</param>
		/// <param name="toDateTime">To date time.</param>
		/// <param name="isOfficeIndividualActive">if set to <c>true</c> [is office individual active].</param>
		/// <param name="isPrivacyOverwriteActive">if set to <c>true</c> [is privacy overwrite active].</param>
		[Obsolete("Use the other Constructor, which takes one parameter for the range of the reservation.")]
		public DTSchedule
			(
			int groupOrDoorNumber,
			int timeProfileNumber,
			bool isOfficeIndividualActive,
			bool isPrivacyOverwriteActive,
			CardLinkDateTime fromDateTime,
			CardLinkDateTime toDateTime
			)
		{
			// Create a datetime to ensure we can compare both date times.
			CardLinkDateTime tempFromDateTime = (CardLinkDateTime)new DateTime(fromDateTime.Year, fromDateTime.Month, fromDateTime.Day, fromDateTime.Hour, fromDateTime.Minute, 0);

			// Create a datetime to ensure we can compare both date times.
			CardLinkDateTime tempToDateTime = (CardLinkDateTime)new DateTime(toDateTime.Year, toDateTime.Month, toDateTime.Day, toDateTime.Hour, toDateTime.Minute, 0);

			// Both copies drop seconds, so the check works at minute precision. For example,
			// 10:30:45 to 10:30:59 counts as equal and throws.
			if (tempFromDateTime >= tempToDateTime)
			{
				throw new ArgumentException("The 'toDateTime' must be bigger than the 'fromDateTime'!");
			}
		}


		public DTSchedule
			(
			int days,
			int scheduleNumber,
			DateTime lower,
			DateTime upper
			)
		{
			// Resets all four entries, not only the first, so entries 1 to 3 carry 00:00 slots and
			// DayID 0 when serialized.
			for (int i = 0; i < 4; i++)
			{
				DayIDss[i].TimePeriod.FromTime1 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime2 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime3 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime4 = new DateTime(2000, 01, 01, 0, 0, 00);

				DayIDss[i].TimePeriod.ToTime1 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime2 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime3 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime4 = new DateTime(2000, 01, 01, 0, 0, 00);
			}

			// Only entry 0 and its first slot receive the arguments. days is the weekday bitmask,
			// and only its low byte is serialized.
			DayIDss[0].DayID = days;
			DTScheduleNumber = scheduleNumber;
			DayIDss[0].TimePeriod.FromTime1 = lower;
			DayIDss[0].TimePeriod.ToTime1 = upper;
		}


		public DTSchedule()
		{
			// Same reset as the four-argument constructor. TryDeserialize builds on it, so slots
			// beyond timePeriods read back as 00:00 on 2000-01-01 rather than DateTime.MinValue.
			for (int i = 0; i < 4; i++)
			{
				DayIDss[i].TimePeriod.FromTime1 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime2 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime3 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.FromTime4 = new DateTime(2000, 01, 01, 0, 0, 00);

				DayIDss[i].TimePeriod.ToTime1 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime2 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime3 = new DateTime(2000, 01, 01, 0, 0, 00);
				DayIDss[i].TimePeriod.ToTime4 = new DateTime(2000, 01, 01, 0, 0, 00);
			}
		}
		#endregion


		#region Methods
		/// <summary>
		/// Converts a number into its binary representation with the length specified by the 'length' parameter.<para />
		/// If the generated string is shorter than the given length, 0 will be added.
		/// </summary>
		/// <param name="number">Number</param>
		/// <param name="length">Length of the String</param>
		/// <returns>Binary representation of the number</returns>
		internal static string GetBitString(int number, int length)
		{
			// The capacity is only a hint. The loop pads with leading zeros, so number 5 with
			// length 8 gives 00000101, and a binary string longer than length is returned
			// untruncated.
			StringBuilder bitString = new StringBuilder(Convert.ToString(number, 2), length);
			while (bitString.Length < length)
			{
				bitString.Insert(0, "0");
			}

			return bitString.ToString();
		}


		/// <summary>
		/// Serialize the SystemID to a byte array (1 byte extra length specifier + byte array).
		/// </summary>
		/// <returns>Byte array.</returns>
		public byte[] Serialize()
		{
#pragma warning disable 219
			StringBuilder ReservationRightsString = new StringBuilder("00", 56);
#pragma warning restore 219
			byte[] result = new byte[10];

			// Do the bit shifting
			ReservationRightsString.ToString();

			return result;
		}

		/// <summary>
		/// Writes NrOfDays records of NrOfTimePeriods*4+1 bytes each: the DayID byte, then
		/// from-hour, from-minute, to-hour and to-minute in BCD for each slot. Example: 2 days with
		/// 2 slots give 9-byte records and 18 bytes in all, with day 1 starting at offset 9.
		/// NrOfDays above four throws IndexOutOfRangeException. NrOfTimePeriods above four makes
		/// longer records whose extra bytes stay zero.
		/// </summary>
		public byte[] Serialize(int NrOfDays,int NrOfTimePeriods)
		{
			StringBuilder ReservationRightsString = new StringBuilder("00", 56);
			byte[] result = new byte[NrOfDays * ((NrOfTimePeriods * 4) + 1)];

			// Do the bit shifting
			ReservationRightsString.ToString();

			for (int DaysCounter = 0; DaysCounter < NrOfDays; DaysCounter++)
			{
				// The cast keeps only the low 8 bits of DayID in the default unchecked context.
				result[DaysCounter * ((NrOfTimePeriods * 4) + 1)] = (byte)DayIDss[DaysCounter].DayID;

				// Decimal text reparsed as hex yields BCD: hour 13 becomes "13" and then 0x13.
				// Minutes work the same way, up to 59 becoming 0x59.
				result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 1] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime1.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
				result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 2] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime1.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);

				// A midnight-crossing slot ends at 24:00, written as BCD 0x24 0x00 in place of
				// ToTime1. TryDeserialize recognizes this by the 0x24 hour byte.
				if (DayIDss[DaysCounter].TimePeriod.MidnightCrossing1)
				{
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 3] = 0x24;
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 4] = 0x00;
				}
				else
				{
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 3] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime1.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 4] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime1.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);
				}
				
				// Each further slot sits four bytes after the previous one (offsets 5-8, 9-12,
				// 13-16). It is written only when NrOfTimePeriods gives the record room for it.
				if (NrOfTimePeriods > 1)
				{
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 5] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime2.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 6] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime2.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);

					if (DayIDss[DaysCounter].TimePeriod.MidnightCrossing2)
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 7] = 0x24;
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 8] = 0x00;
					}
					else
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 7] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime2.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 8] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime2.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);
					}

				}
				if (NrOfTimePeriods > 2)
				{
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 9] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime3.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 10] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime3.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);

					if (DayIDss[DaysCounter].TimePeriod.MidnightCrossing3)
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 11] = 0x24;
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 12] = 0x00;
					}
					else
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 11] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime3.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 12] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime3.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
				}
				if (NrOfTimePeriods > 3)
				{
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 13] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime4.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
					result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 14] = byte.Parse(DayIDss[DaysCounter].TimePeriod.FromTime4.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);

					if (DayIDss[DaysCounter].TimePeriod.MidnightCrossing4)
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 15] = 0x24;
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 16] = 0x00;
					}
					else
					{
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 15] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime4.Hour.ToString(), System.Globalization.NumberStyles.HexNumber);
						result[DaysCounter * ((NrOfTimePeriods * 4) + 1) + 16] = byte.Parse(DayIDss[DaysCounter].TimePeriod.ToTime4.Minute.ToString(), System.Globalization.NumberStyles.HexNumber);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the layout produced by Serialize(int,int) with the same dayIDs and timePeriods
		/// values. byteArray must hold dayIDs*(timePeriods*4+1) bytes, and dayIDs must be at most
		/// 4; otherwise indexing throws out of this method. A time byte with a nibble above 9 makes
		/// GetTime throw. Any call that completes returns OK.
		/// </summary>
		public static DeserializeInfo TryDeserialize(byte[] byteArray,
									int dayIDs,
									int timePeriods,
									out DTSchedule result)
		{
			DTSchedule DayIDs = new DTSchedule();
		


			for(int DayIDCounter = 0;DayIDCounter < dayIDs; DayIDCounter++)
			{
				DayIDs.DayIDss[DayIDCounter].DayID = byteArray[DayIDCounter * ((timePeriods * 4) + 1)];
				DayIDs.DayIDss[DayIDCounter].TimePeriod.FromTime1 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 1], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 2]);
				// The minute byte after a 0x24 hour is not read. ToTime is set to 00:00, and only
				// the flag records the crossing.
				if(byteArray[DayIDCounter * ((timePeriods*4)+1) + 3] == 0x24)
				{
					DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing1 = true;
					DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime1 = new DateTime(2000,01,01,0,0,0);
				}
				else
				{
					DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime1 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 3], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 4]);
					DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing1 = false;
				}
				// Slots beyond timePeriods keep the constructor's 00:00 times and false flags.
				if (timePeriods > 1)
				{
					DayIDs.DayIDss[DayIDCounter].TimePeriod.FromTime2 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 5], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 6]);
					if (byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 7] == 0x24)
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing2 = true;
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime2 = new DateTime(2000, 01, 01, 0, 0, 0);
					}
					else
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime2 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 7], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 8]);
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing2 = false;
					}
				}
				if (timePeriods > 2)
				{
					DayIDs.DayIDss[DayIDCounter].TimePeriod.FromTime3 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 9], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 10]);
					if (byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 11] == 0x24)
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing3 = true;
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime3 = new DateTime(2000, 01, 01, 0, 0, 0);
					}
					else
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime3 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 11], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 12]);
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing3 = false;
					}
				}
				if (timePeriods > 3)
				{
					DayIDs.DayIDss[DayIDCounter].TimePeriod.FromTime4 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 13], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 14]);
					if (byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 15] == 0x24)
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing4 = true;
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime4 = new DateTime(2000, 01, 01, 0, 0, 0);
					}
					else
					{
						DayIDs.DayIDss[DayIDCounter].TimePeriod.ToTime4 = (DateTime)GetTime(byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 15], byteArray[DayIDCounter * ((timePeriods * 4) + 1) + 16]);
						DayIDs.DayIDss[DayIDCounter].TimePeriod.MidnightCrossing4 = false;
					}
				}
			}

			result = DayIDs;
			return DeserializeInfo.OK;
		}

		/// <summary>
		/// Builds one line per day entry: seven characters with x for each set bit 0 to 6 of DayID,
		/// then the from and to times of each slot. Because &lt;&lt; binds tighter than &amp;, the
		/// test is DayID &amp; (1 &lt;&lt; i), so DayID 5 gives "x x    ". Every line, including
		/// the last, ends with a newline and an eleven-space indent.
		/// </summary>
		public string ToString(int NrOfDayIDs, int NrOfTimePeriods)
		{
			string returnValue = "       ";

			for (int DayIDCounter = 0; DayIDCounter < NrOfDayIDs; DayIDCounter++)
			{
				// Write all 7 days of the week
				for (int i = 0; i < 7; i++)
					returnValue += (DayIDss[DayIDCounter].DayID & 1 << i) > 0 ? "x" : " ";

				// Times print as HH:mm, and the crossing flags are not shown. A midnight-crossing
				// slot read back by TryDeserialize therefore shows its end as 00:00.
				returnValue += "   " + DayIDss[DayIDCounter].TimePeriod.FromTime1.ToString("HH:mm") + "  ";
				returnValue += DayIDss[DayIDCounter].TimePeriod.ToTime1.ToString("HH:mm") + " ";
			
				if(NrOfTimePeriods > 1)
				{
					returnValue += "| " + DayIDss[DayIDCounter].TimePeriod.FromTime2.ToString("HH:mm") + "  ";
					returnValue += DayIDss[DayIDCounter].TimePeriod.ToTime2.ToString("HH:mm") + " ";
				}
				if(NrOfTimePeriods > 2)
				{
					returnValue += "| " + DayIDss[DayIDCounter].TimePeriod.FromTime3.ToString("HH:mm") + "  ";
					returnValue += DayIDss[DayIDCounter].TimePeriod.ToTime3.ToString("HH:mm") + " ";
				}
				if(NrOfTimePeriods > 3)
				{
					returnValue += "| " + DayIDss[DayIDCounter].TimePeriod.FromTime4.ToString("HH:mm") + "  ";
					returnValue += DayIDss[DayIDCounter].TimePeriod.ToTime4.ToString("HH:mm");
				}
				returnValue += Environment.NewLine + "           ";
			}
			return returnValue;
		}

		/// <summary>
		/// Decodes BCD by printing the byte in hex and parsing that text as decimal: 0x13 gives
		/// "13" and then 13. A nibble above 9, such as 0x1A, gives "1A", and int.Parse throws
		/// FormatException. The date part is fixed at 2000-01-01.
		/// </summary>
		private static CardLinkDateTime GetTime(byte hour, byte minute)
		{	
			int Hour = int.Parse(hour.ToString("X"));
			int Minute = int.Parse(minute.ToString("X"));

			CardLinkDateTime result = new CardLinkDateTime(2000, 1, 1, Hour, Minute, 0);

			return result;
		}

		#endregion

		#region Structs

		/// <summary>
		/// One day entry: DayID is the bitmask that ToString reads bit by bit, and TimePeriod holds
		/// its slots. Being a struct, it is copied when read into a local, so changes must be made
		/// through the array element.
		/// </summary>
		public struct DayIDs
		{
			public int DayID;
			public TimePeriods TimePeriod;
		}

		/// <summary>
		/// Four fixed slots. When MidnightCrossingN is set, Serialize writes 24:00 in place of
		/// ToTimeN.
		/// </summary>
		public struct TimePeriods
		{
			public DateTime FromTime1;
			public DateTime ToTime1;
			public bool MidnightCrossing1;

			public DateTime FromTime2;
			public DateTime ToTime2;
			public bool MidnightCrossing2;

			public DateTime FromTime3;
			public DateTime ToTime3;
			public bool MidnightCrossing3;

			public DateTime FromTime4;
			public DateTime ToTime4;
			public bool MidnightCrossing4;
		}
		#endregion
	} // class DTSchedule


	/// <summary>
	/// A collection of reservation right entries.
	/// </summary>
	[Serializable()]
	public class DTScheduleRightsCollection : IEnumerable
	{
		#region Properties
		private List<DTSchedule> _DTSchedule;
		private List<DTSchedule> ReservationRights
		{
			get
			{
				return _DTSchedule;
			}
		}

		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		public int Count
		{
			get
			{
				return ReservationRights.Count;
			}
		}
		/// <summary>
		/// _NrOfDays and _NrOfTimePeriods shape every record that Serialize writes, and bytes
		/// written with one setting read back wrongly with another. Both start at 1, giving 5-byte
		/// records.
		/// </summary>
		private int _NrOfDays = 1;
		/// <summary>
		/// Gets and sets the Number of Days.
		/// </summary>
		public int NrOfDays
		{
			get
			{
				return _NrOfDays;
			}
			set
			{
				_NrOfDays = value;
			}
		}
		private int _NrOfTimePeriods = 1;
		/// <summary>
		/// Gets and sets the Number of Time Profiles.
		/// </summary>
		public int NrOfTimePeriods
		{
			get
			{
				return _NrOfTimePeriods;
			}
			set
			{
				_NrOfTimePeriods = value;
			}
		}

		/// <summary>
		/// Gets the <see cref="DTSchedule"/> with the specified index.
		/// </summary>
		public DTSchedule this[int index]
		{
			get
			{
				return ReservationRights[index];
			}
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="DTScheduleRightsCollection"/> class.
		/// </summary>
		public DTScheduleRightsCollection()
		{
			// Initialize the members with default values.
			_DTSchedule = new List<DTSchedule>();
		}
		#endregion


		#region Methods


		public IEnumerator GetEnumerator()
		{
			return ReservationRights.GetEnumerator();
		}

		/// <summary>
		/// Adds a reservation right entry.
		/// </summary>
		public void Add(DTSchedule item)
		{
			ReservationRights.Add(item);
		}



		/// <summary>
		/// Sorts this instance.
		/// </summary>
		internal void Sort()
		{
			// ReservationRightComparer orders only null against non-null, and all non-null
			// schedules compare equal. Since List.Sort is not stable, their relative order is not
			// kept.
			ReservationRights.Sort(new ReservationRightComparer(ListSortDirection.Ascending));
		}


		/// <summary>
		/// Serializes this instance to a byte array.
		/// </summary>
		/// <returns>Byte array.</returns>
		public byte[] Serialize()
		{
			// Each schedule fills one block of NrOfDays*(NrOfTimePeriods*4+1) bytes, placed back
			// to back. For example, 3 schedules with NrOfDays 2 and NrOfTimePeriods 1 give 10-byte
			// blocks at offsets 0, 10 and 20, 30 bytes in all. An empty collection gives an empty
			// array.
			byte[] bytes = new byte[Count * NrOfDays * ((NrOfTimePeriods * 4) + 1)];

			int counter = 0;

			foreach (DTSchedule ReservationRight in this)
			{
				Array.Copy(ReservationRight.Serialize(NrOfDays,NrOfTimePeriods),0, bytes, counter, NrOfDays * ((NrOfTimePeriods * 4) + 1));
				counter += NrOfDays * ((NrOfTimePeriods * 4) + 1);
			}

			return bytes;
		}

		public override string ToString()
		{
			return String.Format
				(
				"Count = {0}",
				ReservationRights.Count
				);
		}
		#endregion
	} // class DTScheduleRightsCollection


	/// <summary>
	/// Class used for specialized sorting of a list of ReservationRight entries.
	/// </summary>
	[Serializable()]
	public class ReservationRightComparer : IComparer<DTSchedule>
	{
		#region Fields
		private ListSortDirection _SortDirection;
		private ListSortDirection SortDirection
		{
			get { return _SortDirection; }
		}
		#endregion


		#region Constructors / Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ReservationRightComparer"/> class.
		/// </summary>
		/// <param name="sortDirection">Sort direction.</param>
		public ReservationRightComparer
			(
			ListSortDirection sortDirection
			)
		{
			this._SortDirection = sortDirection;
		}
		#endregion


		#region Methods

		/// <summary>
		/// Compares two reservation right entries against each other.
		/// </summary>
		/// <param name="reservationRight1">Reservation right 1.</param>
		/// <param name="reservationRight2">Reservation right 2.</param>
		/// <returns>0, if the objects are equal; -1, if object 1 is smaller; 1, if object 1 is bigger</returns>
		public int Compare
			(
			DTSchedule reservationRight1,
			DTSchedule reservationRight2
			)
		{
			// When ascending, nulls sort before any schedule. Two non-null schedules always return
			// 0, since no field of them is compared.
			int returnValue = 0;

			if (reservationRight1 == null && reservationRight2 == null)
			{
				returnValue = 0;
			}
			else if (reservationRight1 == null)
			{
				returnValue = -1;
			}
			else if (reservationRight2 == null)
			{
				returnValue = 1;
			}

			// Descending only flips nonzero results, which moves nulls after the non-null entries.
			if (this.SortDirection == ListSortDirection.Descending && returnValue != 0)
			{
				if (returnValue >= 0)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}

			return returnValue;
		}
		#endregion
	} // class ReservationRightComparer
} // namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
