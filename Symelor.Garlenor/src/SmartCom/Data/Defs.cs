namespace Symelor.Garlenor.SmartCom.Data
{
	/// <summary>
	/// Media type codes that are no Media.MediaTypes member.
	/// </summary>
	internal static class Defs
	{
		/// <summary>
		/// Any media type: a request that any medium answers.
		/// </summary>
		internal const byte ST_ANY = 0x00;
	}
}
