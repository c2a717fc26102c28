using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	/// <summary>
	/// Describes an administrator of an actuator. An Administrator can be entered into
	/// an actuator by an master card.
	/// </summary>
	public class AdministratorEntry
	{
		/// <summary>
		/// Describes the "type" of the administrator.
		/// </summary>
		public enum AdministratorType
		{
			MasterA = 0x7f, MasterB = 0xbf
		}

		// The serial number of the administrator
		public Uid UID;

		// The type of the administrator (master A / master B)
		public AdministratorType Type;

		public AdministratorEntry()
		{
			// Type is left at its default of 0, which is neither MasterA nor MasterB.
			UID = new Uid();
		}

		public AdministratorEntry(Uid uid, AdministratorType type)
		{
			UID = uid;
			Type = type;
		}

	} // End of class AdministratorEntry
} // End of namespace
