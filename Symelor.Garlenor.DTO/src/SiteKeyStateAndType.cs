/*
 * Two byte enums: SiteKeyState, whose values 0 to 2 come from declaration order, and SiteKeyType,
 * with explicit values 0 to 2.
 */
namespace Symelor.Garlenor.DTO
{
    public enum SiteKeyState : byte
    {
        None = 0,
        GeneratedOnSecurityCard,
        EnteredByHand
    }

    public enum SiteKeyType : byte
    {
        Standard = 0,
        SymelorCommonApplication = 1,
        ExternalApplication = 2
    }
}
