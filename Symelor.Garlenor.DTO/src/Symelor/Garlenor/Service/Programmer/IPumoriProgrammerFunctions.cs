namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Marks the controller of the PD1460 programmer.
    /// </summary>
    public interface IPumoriProgrammerFunctions
    {
    }
}
