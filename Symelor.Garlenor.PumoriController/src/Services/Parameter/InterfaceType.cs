namespace Symelor.Garlenor.PumoriController.Services.Parameter
{
    /// <summary>
    /// The high nibble gives the kind: 0 unsigned, 1 signed, 2 string. The low nibble gives the
    /// width: 0 is 8 bit, 1 is 16, 2 is 32. So Int16 is 0x11.
    /// </summary>
    internal enum InterfaceType : byte
    {
        /// <summary>
        /// Unsigned 8 bit.
        /// </summary>
        UInt8 = 0x00,

        /// <summary>
        /// Unsigned 16 bit, MSB first.
        /// </summary>
        UInt16 = 0x01,

        /// <summary>
        /// Unsigned 32  bit, MSB first.
        /// </summary>
        UInt32 = 0x02,

        /// <summary>
        /// Signed 8 bit.
        /// </summary>
        Int8 = 0x10,

        /// <summary>
        /// Signed 16 bit, MSB first.
        /// </summary>
        Int16 = 0x11,

        /// <summary>
        /// Signed 32 bit, MSB first.
        /// </summary>
        Int32 = 0x12,

        /// <summary>
        /// ASCII zero terminated. Maximum length including the terminating 0: 256.
        /// </summary>
        String = 0x20,
    }
}
