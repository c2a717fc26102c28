/*
 * Event arguments that carry the one or two media a request asks for, and the media actually
 * inserted, which is filled in internally.
 */
namespace Symelor.Garlenor.SmartCom.Data
{
	using System;
	using Symelor.Garlenor.Kabafile.Domain;

	public class MediaInsertEventArgs : EventArgs 
	{
		private Media[]	_RequestedMedia;
		private Media	_InsertedMedia;

		public Media[] RequestedMedia
		{
			get { return _RequestedMedia; }
		}

		public Media InsertedMedia
		{
			get	{ return _InsertedMedia; }
		}

		/// <summary>
		/// Internal setter that lets the library record the inserted media after the event is
		/// created.
		/// </summary>
		internal Media InsertedMediaInternal
		{
			get { return _InsertedMedia; }
			set { _InsertedMedia = value; }
		}

		
		internal MediaInsertEventArgs(Media media)
		{
			_RequestedMedia = new Media[1];
			_RequestedMedia[0] = media;
			_InsertedMedia = null;
		}

		
		internal MediaInsertEventArgs(Media media1, Media media2)
		{
			_RequestedMedia = new Media[2];
			_RequestedMedia[0] = media1;
			_RequestedMedia[1] = media2;
			_InsertedMedia = null;
		}

		
		/// <summary>
		/// With no second media only one is listed. If the first is also null, a placeholder of any
		/// type with an empty Uid and unknown technology stands in for it.
		/// </summary>
		internal MediaInsertEventArgs(Media media1, Media media2, Media insertedMedia)
		{
			if (media2 != null)
			{
				_RequestedMedia = new Media[2];
				_RequestedMedia[0] = media1;
				_RequestedMedia[1] = media2;
			}
			else
			{
				_RequestedMedia = new Media[1];
				_RequestedMedia[0] = media1;

				// if requested media is null, create a dummy media for backwards compatibility sake
				if (media1 == null)
					_RequestedMedia[0] = new Media((Media.MediaTypes)Defs.ST_ANY, new Uid(), Media.MediaTechnology.Unknown);
			}

			
			_InsertedMedia = insertedMedia;
		}


		/// <summary>
		/// Describes only the first requested media. Any exception while building the text yields a
		/// fixed message instead.
		/// </summary>
		public override string ToString()
		{
			try
			{
				if (_InsertedMedia != null)
					return "Requested:" + _RequestedMedia[0].ToString() + " Inserted:" + _InsertedMedia.ToString();
				else
					return "Requested:" + _RequestedMedia[0].ToString();
			}
			catch
			{
				return "MediaEventArgs with at least one param set to null";
			}
		}
	}
}
