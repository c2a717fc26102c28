/*
 * Turns signals arriving from a channel's data link into application events. One ComEventHandler
 * exists per channel. All of them are created on the first GetInstance call, and each subscribes
 * to the matching ComDataLink when it is constructed. A media-found frame becomes a
 * NewMediaInserted call, a card-change frame becomes a CfChanged call, and a firmware message only
 * goes to the log. Both events are static, so every subscriber hears every channel and can tell
 * channels apart only by the sender argument. ThrowNewMediaInsertedEvent lets other code raise
 * NewMediaInserted with a job attached, on a separate thread through EventThread.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Jobs.JobFileGetInfo;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom
{
	public class NewMediaInsertedEventArgs: EventArgs
	{
		private Kabafile.Domain.Media[] _Media;
		private Jobs.JobEnableMediaEvents _Job;

		public Symelor.Garlenor.Kabafile.Domain.Media[] Media { get { return _Media; } set { _Media = value; } }
		/// <summary>
		/// Only the two-argument constructor sets Job; the other constructors leave it null.
		/// </summary>
		public Jobs.JobEnableMediaEvents Job { get { return _Job; } }

		/// <summary>
		/// True only when the array is non-null and at least one entry has a MediaType other than
		/// None; an empty array or the parameterless constructor gives false.
		/// </summary>
		public bool MediaInserted
		{
			get {
			 if (_Media == null) return false;
			 foreach (Kabafile.Domain.Media medium in _Media)
				 if (medium.MediaType != Kabafile.Domain.Media.MediaTypes.None)
				   return true;
			 return false;
			}
		}

		internal NewMediaInsertedEventArgs():base() { }
		internal NewMediaInsertedEventArgs(Symelor.Garlenor.Kabafile.Domain.Media[] medias): this()
		{
			_Media = medias;
			_Job = null;
		}
		internal NewMediaInsertedEventArgs(Symelor.Garlenor.Kabafile.Domain.Media[] medias, Jobs.JobEnableMediaEvents job) : this()
		{
			_Media = medias;
			_Job = job;
		}
	}

	public class CfChangedEventArgs : EventArgs
	{
		private CardTypeInfo _CardInfo;
		public CardTypeInfo CardInfo { get { return _CardInfo; } }

		internal CfChangedEventArgs(CardTypeInfo cardInfo): base()
		{ _CardInfo = cardInfo; }
        /// <summary>
        /// Casts the raw byte straight to CardTypeInfo without a range check, so a value with no
        /// named member still produces args and is logged as its number.
        /// </summary>
        internal CfChangedEventArgs(byte cardInfo) : base()
        { _CardInfo = (CardTypeInfo) cardInfo; }
	}

	public class ComEventHandler
	{
		public delegate void NewMediaInsertedDelegate(NewMediaInsertedEventArgs eventArgs, object sender);
		public static event NewMediaInsertedDelegate NewMediaInserted;
		public delegate void CfChangedDelegate(CfChangedEventArgs eventArgs, object sender);
		public static event CfChangedDelegate CfChanged;

		private SystemLog _Log;
		/// <summary>
		/// One slot per channel, indexed by channel number; filling all slots at once wires every
		/// channel to its data link even if only one is asked for.
		/// </summary>
		private static ComEventHandler[] _This;
		private int _Instance;

		#region Constructor

		private ComEventHandler(int instance)
		{
			_Log = new SystemLog(instance, "ComEventHandler");
			_Instance = instance;
			ComDataLink.GetInstance(instance).DataLinkEventReceived += new DataLinkEventReceivedDelegate(ComEventHandler_DataLinkEventReceived);
		}
		internal static ComEventHandler GetInstance(int instance)
		{
			// Creates all MaxChannelNumber instances together on the first call; an instance
			// number outside 0 to MaxChannelNumber-1 makes the array index throw.
			if (_This == null)
				{ 
					_This = new ComEventHandler[SmartComConfiguration.MaxChannelNumber];
					for (int i = 0; i < SmartComConfiguration.MaxChannelNumber; i++)
					{
						_This[i] = new ComEventHandler(i);
					}
				}
			return _This[instance];
		}
		
		public static ComEventHandler GetInstance() => GetInstance(0);
		#endregion Constructor

		#region Newmediainserted

		internal void ThrowNewMediaInsertedEvent(Symelor.Garlenor.Kabafile.Domain.MediaCollection medias, Jobs.JobEnableMediaEvents job)
		{
			// Nothing is built when no one subscribes. The collection is copied into an array so
			// handlers get a snapshot; a null collection becomes one default-constructed Media.
			if (NewMediaInserted != null)
			{
				if (medias != null)
				{
					Garlenor.Kabafile.Domain.Media[] mediumArray = new Garlenor.Kabafile.Domain.Media[medias.Count];
					for (int i = 0; i < medias.Count; i++) mediumArray[i] = medias[i];
					// EventThread starts its own thread, so this method returns before any
					// subscriber runs.
					new EventThread(NewMediaInserted, new object[] { new NewMediaInsertedEventArgs(mediumArray, job), this });
					
				}
				else
				{
					Garlenor.Kabafile.Domain.Media[] mediumArray = new Garlenor.Kabafile.Domain.Media[1];
					mediumArray[0] = new Kabafile.Domain.Media();
					new EventThread(NewMediaInserted, new object[] { new NewMediaInsertedEventArgs(mediumArray, job), this });
				}
			}
		}
		private void ComEventHandler_DataLinkEventReceived(Signal.CommandCode command, byte[] frame)
		{
			switch (command)
			{
				case Signal.CommandCode.EventMediaFound:
					// The frame is parsed with the channel's crypto container before the
					// subscriber check, so parsing happens even with no listeners.
					SignalEventMediaFound eventMediaFound = new SignalEventMediaFound(ComDataLink.GetInstance(_Instance).CryptoContainer, frame);
					if (NewMediaInserted != null)
					{
						// Slot 0 always holds the Elostar medium and slot 1 the Elolegic one,
						// whether or not each was inserted.
						Kabafile.Domain.Media[] mediumArray = new Kabafile.Domain.Media[2];
						mediumArray[0] = eventMediaFound.ElostarMedia;
						mediumArray[1] = eventMediaFound.ElolegicMedia;
						if (eventMediaFound.ElostarMediaInserted || eventMediaFound.ElolegicMediaInserted)
						{
							// Raised synchronously on the thread that delivered the data-link
							// event, unlike ThrowNewMediaInsertedEvent.
							NewMediaInserted(new NewMediaInsertedEventArgs(mediumArray), this);
							_Log.Write("Media found: " + eventMediaFound.ElostarMedia.ToString() + ", " + eventMediaFound.ElolegicMedia.ToString());
						}
						else
                        {
							_Log.Write("No Medias found");
							// Empty args leave Media null, so subscribers read MediaInserted as
							// false.
							NewMediaInserted(new NewMediaInsertedEventArgs(), this);
						}
					}
					break;

				case Signal.CommandCode.EventCfCardChanged:
					SignalEventCfChanged eventCfChanged = new SignalEventCfChanged(frame);
					CfChangedEventArgs args = new CfChangedEventArgs(eventCfChanged.CardType);
					// The card change is logged whether or not anyone subscribes to CfChanged.
					_Log.Write("New CF Card: " + args.CardInfo.ToString());

					if (CfChanged != null)
						CfChanged(args, this);
					break;

				case Signal.CommandCode.EventFirmwareMessage:
					SignalEventFirmwareMessage msg = new SignalEventFirmwareMessage(frame);
					_Log.WriteFirmwareMessage(msg.ToString());
					break;
                default:
                        // Any other command code is only logged as an error; no event is raised.
                        _Log.WriteError("Unhandled signal: " + command.ToString());
                        break;
			}
		}

		#endregion Newmediainserted

	}
}
