namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Marks a programmer controller.
    /// </summary>
    public interface ICommonProgrammerFunctions
    {
    }
}
