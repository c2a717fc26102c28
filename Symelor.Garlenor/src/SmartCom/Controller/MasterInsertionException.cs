/*
 * Carries the media insertion details in an exception whose message lists the requested media and
 * the inserted media, if any.
 */
using System;
using System.Text;

using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Controller
{
	/// <summary>
	/// Summary description for MasterInsertionException.
	/// </summary>
	public class MasterInsertionException : ApplicationException
	{
    private MediaInsertEventArgs m_MediaInfo;

    public MediaInsertEventArgs MediaInfo
    {
      get { return m_MediaInfo; }
    }

    /// <summary>
    /// The message is built by a static method because it has to exist before the base constructor
    /// runs, ahead of any field assignment.
    /// </summary>
    public MasterInsertionException(MediaInsertEventArgs mediaInfo)
      : base( FormatMediaInfo(mediaInfo) )
    {
      m_MediaInfo = mediaInfo;
    }

    private static string FormatMediaInfo( MediaInsertEventArgs mediaInfo )
    {
      // A null argument is rejected here, before the base constructor runs.
      if ( mediaInfo == null )
      {
        throw new ArgumentNullException( "Must provide the mediaInfo parameter" );
      }
      StringBuilder sb = new StringBuilder();
      sb.Append( "Master insertion requested: " );
      AppendArray( sb, mediaInfo.RequestedMedia );
      if ( mediaInfo.InsertedMedia == null )
      {
        sb.Append(", no media inserted");
      }
      else
      {
        sb.Append(", inserted media: " + mediaInfo.InsertedMedia);
      }
      return sb.ToString();
    }

    private static void AppendArray( StringBuilder stringBuilder, Array array )
    {
      bool isFirst = true;
      // Entries are joined with ", ", so two entries x and y give "x, y", followed by ", no media
      // inserted" when nothing was inserted.
      foreach( object entry in array)
      {
        if ( !isFirst )
        {
          stringBuilder.Append(", ");
        }
        stringBuilder.Append( entry );
        isFirst = false;
      }
    }

  }
}
