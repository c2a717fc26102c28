namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Values 0x00 to 0x0D are implicit and must keep their order.
    /// </summary>
    public enum MediaResult
    {
        Ok, // 0x00
        CommunicationLost, // 0x01
        NotAuthorised, // 0x02
        AccessDenied, // 0x03
        NotFound, // 0x04
        AccessError, // 0x05
        NotSupported, // 0x06
        InvalidLength, // 0x07
        MediaNotSelected, // 0x08
        FileExists, // 0x09
        MemError, // 0x0A
        InvalidParameter, // 0x0B		

        ApplicationDeleteFailed, // 0X0C		
        InvalidSettings, // 0X0D		

        /// <summary>
        /// Codes from 0xFDE8 up come from the adapter layer and are kept apart from the media
        /// codes.
        /// </summary>
        FirstBNetAdapterCode = 0xFDE8, // 0xFDE8 (-536) gekapselter Adapter-Code 
        DeviceDriverError = 0xFDE9,
        BNetAdapterError = 0xFDEA,
        NotImplemented = 0xFFF0,
    }
}
