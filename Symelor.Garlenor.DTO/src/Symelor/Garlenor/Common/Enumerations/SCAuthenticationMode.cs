namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// How a security card is authenticated.
    /// </summary>
    public enum SCAuthenticationMode
    {
        NoAuthentication
    }
}
