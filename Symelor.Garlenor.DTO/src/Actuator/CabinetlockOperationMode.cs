/*
 * Byte modes 1 to 3 with no zero member. Of the three underscore aliases, Open_Mode maps to
 * CloseEveryone and Closed_Mode maps to CloseWithAccess.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum CabinetlockOperationMode : byte
    {
        [PD1460Compatible] CloseWithAccess =   1,
        [PD1460Compatible] CloseEveryone   =   2,
        [PD1460Compatible] FreeSelection   =   3,
        [PD1460Compatible] Open_Mode = CloseEveryone,
        [PD1460Compatible] Closed_Mode = CloseWithAccess,
        [PD1460Compatible] Smart_Mode = FreeSelection,
    }
}
