namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum AddSegmentState : byte
    {
        /// <summary>
        /// Parameter errors are low codes; the serial-protocol and segment errors sit in the 0x40
        /// to 0x71 range.
        /// </summary>
        Ok = 0x00,
        TooBigOrUnknownEncryption = 0x01,
        InvalidParameter = 0x02,
        // Serial protocol errors since version > 36
        CommunicationLost = 0x40,
        CorruptMedia = 0x51, // Set, parity of actuator safetyAndSecurity-register changed, so the media may be trashed
        CorruptSegment = 0x52,
        /// <summary>
        /// Authorisation must be repeated on every call.
        /// </summary>
        AuthorisationMissing = 0x61, // Authorisation must be made (Prepare - process - AddSegment in one pass always)
        // additional segment errors since version > 36
        WrongSegmentType = 0x68,
        SegmentSpaceNotAvailable = 0x71,
        OK = Ok,
        Success = Ok,
        Successfully = Ok,
        NoError = Ok,
        Added = Ok,
        NewUserSegmentCreated = Ok,
        NotEnoughSpace = SegmentSpaceNotAvailable,
        NoIamPresent = 0x72,
        NoRoomForCids = 0x73,
        ErrorGeneral = 0xFF,
    }
}
