using System;
using System.Text;

namespace Symelor.Garlenor.SmartCom.Controller
{
  /// <summary>
  /// Thrown when a connection cannot be set up; the message is just the reason name.
  /// </summary>
  public class ConnectException : ApplicationException
  {
    private ConnectionEventArgs.EventReason m_Reason; 

    /// <summary>
    /// Get the reason for the disconnect
    /// </summary>
    public ConnectionEventArgs.EventReason Reason
    {
      get
      {
        return m_Reason;
      }
    }

    /// <summary>
    /// Constructor with reason
    /// </summary>
    /// <param name="reason">the reason of the failure</param>
    public ConnectException( ConnectionEventArgs.EventReason reason )
      : base( reason.ToString() )
    {
      m_Reason = reason;
    }


    /// <summary>
    /// Get a string of information on all the properties of this exception
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append( "Could not establish a connection" );
      sb.Append( ", Reason: " ).Append( m_Reason );
      return sb.ToString();
    }



  }
}
