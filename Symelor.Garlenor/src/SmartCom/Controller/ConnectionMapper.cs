using System;

using Symelor.Garlenor.SmartCom.Controller;

namespace Symelor.Garlenor.SmartCom.Controller
{
  /// <summary>
  /// A mapper that maps a connection to the specific task runner
  /// </summary>
  public class ConnectionMapper
  {
    /// <summary>
    /// Static and shared by every instance; Dictionary is not synchronised, so concurrent calls
    /// need outside locking.
    /// </summary>
    private static System.Collections.Generic.Dictionary<Guid, TaskRunner> _ConnectorMap = new System.Collections.Generic.Dictionary<Guid,TaskRunner>();

    public ConnectionMapper()
    {
    }

    /// <summary>
    /// Add a new Connector-TaskRunner pair
    /// </summary>
    /// <param name="connectionId"></param>
    /// <param name="taskRunner"></param>
    public static void Add(Guid connectionId, TaskRunner taskRunner)
    {
      // Adding an id already present throws ArgumentException.
      _ConnectorMap.Add( connectionId, taskRunner );
    }

    /// <summary>
    /// Remove a Connector-TaskRunner pair
    /// </summary>
    /// <param name="connectionId"></param>
    /// <returns></returns>
    public static bool Remove(Guid connectionId)
    {
      return _ConnectorMap.Remove( connectionId );
    }

    /// <summary>
    /// Get a task runner by passing the connection
    /// </summary>
    /// <param name="connectionId"></param>
    /// <returns></returns>
    public static TaskRunner GetTaskRunner(Guid connectionId)
    {
      TaskRunner taskRunner;
      _ConnectorMap.TryGetValue( connectionId, out taskRunner );
      return taskRunner;
    }

  }
}
