namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// Marks the objects that are stored as a file of their own (actuator files, key plans, card
    /// configurations); the file handler picks the converter by the object's type.
    /// </summary>
    public interface ISymelorFileSerializable
    {
    }
}
