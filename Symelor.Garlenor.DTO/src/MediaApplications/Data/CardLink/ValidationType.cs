/*
 * Byte validation kinds: 0 and 1 are system defined, 2 sets a valid-to, and 3 to 7 are five
 * user-defined valid-for variants.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    public enum ValidationType : byte
    {
        SystemDefinedAlways = 0,
        SystemDefined24Hours = 1,
        UserDefinedValidTo = 2,
        UserDefined1ValidFor = 3,
        UserDefined2ValidFor = 4,
        UserDefined3ValidFor = 5,
        UserDefined4ValidFor = 6,
        UserDefined5ValidFor = 7
    }
}
