/*
 * Byte-sized codes that identify device types. Many V3 and other names are aliases of an earlier
 * member, so several names share one code. Converting such a code back to text gives only one of
 * its names. In each family the TLine code is 20 above the NLine code, which is 20 above the ULine
 * code. For example, Cylinder Gege is 194, 214 and 234. Within one line the Gege, Symelor, CH and
 * Reserve variants take four consecutive codes.
 */
namespace Symelor.Garlenor.Kabafile.Domain
{
	[System.Reflection.Obfuscation( Exclude = true )]
	public enum DeviceId : byte
	{
		Undefined_Actuator = 0,

        // Elostar
        Cylinder_Elostar_NT             = 100,
        Cylinder_Elostar_NT_New	        = 101,
        CLever_Elostar_NLine            = 98,
        CLever_Elostar_TLine            = 99,
        Cylinder_Elostar_T              = 128,

        // Elolegic CuLine
        Cylinder_Elolegic_Gege_ULine    = 194,
        /// <summary>
        /// V3 names equal their base member, so a V3 cylinder cannot be told apart by this code
        /// alone.
        /// </summary>
        Cylinder_Elolegic_Gege_ULine_V3 =  Cylinder_Elolegic_Gege_ULine,
        Cylinder_Elolegic_Symelor_ULine    = 195,
        Cylinder_Elolegic_Symelor_ULine_V3 = Cylinder_Elolegic_Symelor_ULine,
        Cylinder_Elolegic_CH_ULine      = 196,
        Cylinder_Elolegic_CH_ULine_V3   = Cylinder_Elolegic_CH_ULine,
        Cylinder_Elolegic_Reserve_ULine = 197,
        Cylinder_Elolegic_Reserve_ULine_V3 = Cylinder_Elolegic_Reserve_ULine,

        Cylinder_Elolegic_NT            = 200,
        // Elolegic NLine
        Cylinder_Elolegic_Gege_NLine    = 214,
        Cylinder_Elolegic_Gege_NLine_V3 = Cylinder_Elolegic_Gege_NLine,
        Cylinder_Elolegic_Symelor_NLine    = 215,
        Cylinder_Elolegic_Symelor_NLine_V3 = Cylinder_Elolegic_Symelor_NLine,
        Cylinder_Elolegic_CH_NLine      = 216,
        Cylinder_Elolegic_CH_NLine_V3   = Cylinder_Elolegic_CH_NLine,
        Cylinder_Elolegic_Reserve_NLine = 217,
        Cylinder_Elolegic_Reserve_NLine_V3 = Cylinder_Elolegic_Reserve_NLine,

        Cylinder_Elolegic_T_pro         = 220,

        // Elolegic TLine
        Cylinder_Elolegic_Gege_TLine_Extended   = 226,
        Cylinder_Elolegic_Symelor_TLine_Extended   = 227,
        Cylinder_Elolegic_CH_TLine_Extended     = 228,
        Cylinder_Elolegic_Reserve_TLine_Extended= 229, 
        Cylinder_Elolegic_Gege_TLine            = 234,
        Cylinder_Elolegic_Gege_TLine_V3         = Cylinder_Elolegic_Gege_TLine,
        Cylinder_Elolegic_Symelor_TLine            = 235,
        Cylinder_Elolegic_Symelor_TLine_V3         = Cylinder_Elolegic_Symelor_TLine,
        Cylinder_Elolegic_CH_TLine              = 236,
        Cylinder_Elolegic_CH_TLine_V3           = Cylinder_Elolegic_CH_TLine,
        Cylinder_Elolegic_Reserve_TLine         = 237,
        Cylinder_Elolegic_Reserve_TLine_V3      = Cylinder_Elolegic_Reserve_TLine,

        /// <summary>
        /// Compact codes sit four below the matching cylinder code in each line, for example 190
        /// against 194 for Gege ULine.
        /// </summary>
        Compact_Elolegic_Gege_ULine     = 190,
        Compact_Elolegic_Gege_ULine_V3  = Compact_Elolegic_Gege_ULine,
        Compact_Elolegic_Symelor_ULine     = 191,
        Compact_Elolegic_Symelor_ULine_V3  = Compact_Elolegic_Symelor_ULine,
        Compact_Elolegic_CH_ULine       = 192,
        Compact_Elolegic_CH_ULine_V3    = Compact_Elolegic_CH_ULine,    // New CH UNLINE Device
        Compact_Elolegic_Reserve_ULine  = 193,
        Compact_Elolegic_Reserve_ULine_V3 = Compact_Elolegic_Reserve_ULine,

        Compact_Elolegic_Gege_NLine     = 210,
        Compact_Elolegic_Gege_NLine_V3  = Compact_Elolegic_Gege_NLine,
        Compact_Elolegic_Symelor_NLine     = 211,
        Compact_Elolegic_Symelor_NLine_V3  = Compact_Elolegic_Symelor_NLine,
        Compact_Elolegic_CH_NLine       = 212,
        Compact_Elolegic_CH_NLine_V3    = Compact_Elolegic_CH_NLine,
        Compact_Elolegic_Reserve_NLine  = 213,
        Compact_Elolegic_Reserve_NLine_V3 = Compact_Elolegic_Reserve_NLine,

        Compact_Elolegic_Gege_TLine     = 230,
        Compact_Elolegic_Gege_TLine_V3  = Compact_Elolegic_Gege_TLine,
        Compact_Elolegic_Symelor_TLine     = 231,
        Compact_Elolegic_Symelor_TLine_V3  = Compact_Elolegic_Symelor_TLine,
        Compact_Elolegic_CH_TLine       = 232,
        Compact_Elolegic_CH_TLine_V3    = Compact_Elolegic_CH_TLine,
        Compact_Elolegic_Reserve_TLine  = 233,
        Compact_Elolegic_Reserve_TLine_V3 = Compact_Elolegic_Reserve_TLine,

        /// <summary>
        /// Unpowered ULine V3 devices take codes outside the four-variant blocks above.
        /// </summary>
        Compact_Elolegic_Symelor_unpowered_ULine_V3 = 187,
        Compact_Elolegic_CH_unpowered_ULine_V3 = 188,
        Cylinder_Elolegic_Symelor_unpowered_ULine_V3 = 207,
        /// <summary>
        /// The key tube shares 207 with the unpowered cylinder, so both report the same device
        /// code.
        /// </summary>
        Key_Tube_Elolegic_Symelor_unpowered_ULine_V3 = Cylinder_Elolegic_Symelor_unpowered_ULine_V3,
        /// <summary>
        /// Double-knob codes follow the 198, 218, 238 step of 20 per line.
        /// </summary>
        Doppelknauf_ULine_V3 = 198,
        Doppelknauf_NLine = 218,
        Doppelknauf_NLine_V3 = Doppelknauf_NLine,
        Doppelknauf_TLine = 238,
        Doppelknauf_TLine_V3 = Doppelknauf_TLine,
        CLever_ULine_V3 = 199,
        CLever_TLine_V3 = 239,

        /// <summary>
        /// NT and NLine readers share 201, and TLine, T_pro and TLine V3 readers all share 221.
        /// </summary>
        Reader_Elolegic_NT          = 201,
        Reader_Elolegic_NLine       = 201,
        Reader_Elolegic_ULine_V3    = 181,
        Reader_Elolegic_NLine_Extended = 205,
        Reader_Elolegic_TLine       = 221,
        Reader_Elolegic_T_pro       = 221,
        Reader_Elolegic_TLine_V3    = 221,
        Reader_Elolegic_TLine_Extended = 225,

        /// <summary>
        /// Locks pair the same way: NT and NLine share 202, and TLine and T_pro share 222.
        /// </summary>
        Lock_Elolegic_NT = 202,
        Lock_Elolegic_NLine = 202,
        Lock_Elolegic_TLine = 222,
        Lock_Elolegic_T_pro = 222,

        /// <summary>
        /// Box lock TLine V3 is 40 above its ULine V3 code, 183 against 223.
        /// </summary>
        BoxLock_ULine_V3 = 183,
        BoxLock_TLine_V3 = 223
	}
}
