namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Bits of the words exchanged in the SETUP frames.
	/// </summary>
	internal static class PdInfo
	{
		/// <summary>
		/// Supported protocol options. Bit 0x0004 marks an internal PD (ComDataLink.ConnectedPdIsInternal).
		/// </summary>
		internal enum Protocols : ushort
		{
			MultipleKeyplans	= 0x0001,
			EncryptionSupport	= 0x0002,
			ReducedExos			= 0x0008,
		}

		/// <summary>
		/// PD info word. Bits 1 to 4 hold the keep-alive multiplier, so these lie outside them.
		/// </summary>
		internal enum Infos : ushort
		{
			CSVmode				= 0x0001,
			multipleContacts	= 0x0020,
		}
	}
}
