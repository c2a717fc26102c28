using Symelor.Garlenor.SmartCom.Jobs;
using System;
using System.Text;

namespace Symelor.Garlenor.SmartCom.Controller
{
  /// <summary>
  /// An exception concerning a job
  /// </summary>
  public class JobException : ApplicationException
  {
    private Job m_Job;

    /// <summary>
    /// Get the job that has thrown the exception
    /// </summary>
    public Job Job
    {
      get
      {
        return m_Job;
      }
    }

    /// <summary>
    /// Constructor with exception and Job
    /// </summary>
    /// <param name="message">gives some information about why this exception happened</param>
    /// <param name="job">job can not be null</param>
    public JobException( string message, Job job )
      : base( message )
    {
      if ( job == null )
      {
        throw new ArgumentNullException( "The invalid job must be provided." );
      }
      m_Job = job;
    }

    /// <summary>
    /// Get all the information of this exception
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      // Includes the job type, abort reason and stack trace; m_Job is never null here.
      sb.Append( GetType() ).Append( ": " ).Append( Message );
      sb.Append( Environment.NewLine ).Append( "Job Type: " ).Append( m_Job.GetType() );
      sb.Append( ", Abort Reason: " ).Append( m_Job.AbortReason );
      sb.Append( Environment.NewLine ).Append( StackTrace );
      return sb.ToString();
    }

  }
}
