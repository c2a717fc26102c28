/*
 * Holds the settings of one numbered output for a user medium: whether it is active, its time
 * profile index and its individual office flag. ActuatorUserMediaMultiOutput looks these up by
 * OutputNumber to build its display columns.
 */
using System;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
	[Serializable]
	[PD1460Compatible]
	public class ActuatorUserMediaOutput
	{
		private int _OutputNumber;

		private bool _IsActive;

		private byte _TimeProfileIndex;

		private bool _IsOfficeIndividualActive;

		/// <summary>
		/// Matched against column numbers 0 to 48 when a multi-output row is printed.
		/// </summary>
		[PD1460Compatible]
		public int OutputNumber
		{
			get
			{
				return _OutputNumber;
			}
			set
			{
				_OutputNumber = value;
			}
		}

		[PD1460Compatible]
		public bool IsActive
		{
			get
			{
				return _IsActive;
			}
			set
			{
				_IsActive = value;
			}
		}

		[PD1460Compatible]
		public byte TimeProfileIndex
		{
			get
			{
				return _TimeProfileIndex;
			}
			set
			{
				_TimeProfileIndex = value;
			}
		}

		[PD1460Compatible]
		public bool IsOfficeIndividualActive
		{
			get
			{
				return _IsOfficeIndividualActive;
			}
			set
			{
				_IsOfficeIndividualActive = value;
			}
		}

		public override string ToString()
		{
			return string.Format("Output: {0}; IsActive: {1}; TimeProfileIndex: {2}; IsOfficeIndividual: {3}", OutputNumber, IsActive, TimeProfileIndex, IsOfficeIndividualActive);
		}
	}
}
