namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Only None leaves a pending menu untouched; every other value but UseLastOrNewConnection
    /// resets the connection.
    /// </summary>
    public enum ConnectionInitialisation
    {
        None, // no connection reset, used for canceling a pending menu!
        UseLastConnection, // connection reset and last used or default 'new connection'
        UseNewConnection,  // connection reset directly to 'new connection'
        UseLastOrNewConnection // no connection reset if a valid connection already exists
    }
}
