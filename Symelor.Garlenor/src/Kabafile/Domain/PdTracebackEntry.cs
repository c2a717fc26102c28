using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// PdTracebackEntry is holding the information of one entry in the actuator traceback array
    /// </summary>
    public sealed class PdTracebackEntry
    {
        /// <summary>
        /// The bolt states
        /// </summary>
        public enum BoltStateType
        {
            /// <summary>
            /// Defines if the bolt state is open.
            /// </summary>
            Open = 0,
            /// <summary>
            /// Defines if the bolt state is closed.
            /// </summary>
            Closed = 1,
            /// <summary>
            /// Defines if the bolt state is undefined.
            /// </summary>
            Undefined = 2,
        }

        internal Byte _EventType;
        internal Media _Media;
        internal DateTime _Date;
        internal BoltStateType _BoltState;

        /// <summary>
        /// number of the traceback event reason. may be music code or wheel code number.
        /// </summary>
        public byte EventType
        {
            get { return _EventType; }
            set { _EventType = value; }
        }

        /// <summary>
        /// Gets or sets the state of the bolt.
        /// </summary>
        /// <value>The state of the bolt.</value>
        public BoltStateType BoltState
        {
            get { return _BoltState; }
            set { _BoltState = value; }
        }

        /// <summary>
        /// Gets or sets the is Bolt Open attribute. (Null == Undefined State)
        /// </summary>
        /// <value>
        ///     <c>null</c> if the is Bolt state is undefined; otherwise, <c>true</c> if the Bolt state is open.
        /// </value>
        public bool? IsBoltOpen
        {
            get
            {
                switch (BoltState)
                {
                    case BoltStateType.Open:
                        return true;
                    case BoltStateType.Closed:
                        return false;
                    case BoltStateType.Undefined:
                        return null;
                    default:
                        // Only reachable when an integer outside the enum has been cast into
                        // BoltState.
                        throw new ArgumentException("Unknown BoltState " + BoltState);
                }
            }
            set
            {
                if (value != null)
                {
                    if (value == true)
                    {
                        BoltState = BoltStateType.Open;
                    }
                    else
                    {
                        BoltState = BoltStateType.Closed;
                    }
                }
                else
                {
                    BoltState = BoltStateType.Undefined;
                }
            }
        }

        /// <summary>
        /// gets the media which is responsible for this traceback entry. may be an processing error or
        /// and unknown media
        /// </summary>
        public Media CausingMedia
        {
            get { return _Media; }
        }


        /// <summary>
        /// Gets or sets the source. This is a convenient method to get the type of the media as <see cref="Garlenor.DTO.Actuator.ActuatorTracebackSource"/>
        /// </summary>
        /// <value>The source.</value>
        /// <exception cref="System.ArgumentException">Can not map MediaType " + CausingMedia.MediaType + " to  + typeof (Garlenor.DTO.Actuator.ActuatorTracebackSource)</exception>
        public Garlenor.DTO.Actuator.ActuatorTracebackSource Source
        {
            get
            {
                // CausingMedia must not be null; the parameterless constructor always provides a
                // Media instance.
                switch (CausingMedia.MediaType)
                {
                    case Media.MediaTypes.Unkown:
                        // Unkown and None both map to Unknown, so reading this value back after a
                        // set can lose the original type.
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.Unknown;
                    case Media.MediaTypes.MasterA:
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.MasterA;
                    case Media.MediaTypes.MasterB:
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.MasterB;
                    case Media.MediaTypes.Extern:
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.Extern;
                    case Media.MediaTypes.User:
                    // Both user types map to Transponder, and setting Transponder always produces
                    // User.
                    case Media.MediaTypes.UserWhithoutSymelorCode:
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.Transponder;
                    case Media.MediaTypes.None:
                        return Garlenor.DTO.Actuator.ActuatorTracebackSource.Unknown;
                    default:
                        throw new ArgumentException("Can not map MediaType " + CausingMedia.MediaType + " to " + typeof(Garlenor.DTO.Actuator.ActuatorTracebackSource));
                }
            }
            set
            {
                switch (value)
                {
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.Unknown:
                        CausingMedia.MediaType = Media.MediaTypes.Unkown;
                        break;
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.MasterA:
                        CausingMedia.MediaType = Media.MediaTypes.MasterA;
                        break;
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.MasterB:
                        CausingMedia.MediaType = Media.MediaTypes.MasterB;
                        break;
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.Transponder:
                        CausingMedia.MediaType = Media.MediaTypes.User;
                        break;
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.Extern:
                        CausingMedia.MediaType = Media.MediaTypes.Extern;
                        break;
                    // Timer and HardwareError have no MediaTypes counterpart, so they throw just
                    // like unknown values.
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.Timer:
                        throw new ArgumentException("Can not map Source " + value + " to " + typeof(Media.MediaTypes));
                    case Garlenor.DTO.Actuator.ActuatorTracebackSource.HardwareError:
                        throw new ArgumentException("Can not map Source " + value + " to " + typeof(Media.MediaTypes));
                    default:
                        throw new ArgumentException("Can not map Source " + value + " to " + typeof(Media.MediaTypes));
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the media (Byte). This is a convenient method to set and get
        /// the type of the media as byte.
        /// </summary>
        /// <value>The type of the media.</value>
        public byte MediaTechnology
        {
            // This exposes the causing media's technology, not its type, as a raw byte; any byte
            // can be written, even one outside the enum.
            get { return (byte)CausingMedia.Technology; }
            set { CausingMedia.Technology = (Media.MediaTechnology)value; }
        }

        /// <summary>
        /// un-packed UID from the TimePlusUID struct
        /// </summary>
        public Uid UID
        {
            get { return CausingMedia.UID; }
            set { CausingMedia.UID = value; }
        }

        /// <summary>
        /// date and time of the traceback event
        /// </summary>
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdTracebackEntry"/> class.
        /// </summary>
        public PdTracebackEntry()
        {
            _Media = new Media();
            // MinValue and Undefined mark an entry that has not been filled from a device.
            _Date = DateTime.MinValue;
            _BoltState = BoltStateType.Undefined;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdTracebackEntry" /> class.
        /// </summary>
        /// <param name="trbEvent">The TRB event.</param>
        /// <param name="media">The media.</param>
        /// <param name="date">The date.</param>        
        public PdTracebackEntry(Byte trbEvent, Media media, DateTime date)
        {
            _EventType = trbEvent;
            _Media = media;
            _Date = date;
            _BoltState = BoltStateType.Undefined;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdTracebackEntry" /> class.
        /// </summary>
        /// <param name="trbEvent">The TRB event.</param>
        /// <param name="media">The media.</param>
        /// <param name="date">The date.</param>
        /// <param name="state">The state.</param>
        public PdTracebackEntry(Byte trbEvent, Media media, DateTime date, BoltStateType state)
        {
            _EventType = trbEvent;
            _Media = media;
            _Date = date;
            _BoltState = state;
        }

        /// <summary>
        ///  Return the current instance as string.
        /// </summary>      
        /// <returns>
        ///  Current instance string representation.
        /// </returns>
        public override String ToString()
        {
            byte localEventType = _EventType;
            string s = localEventType.ToString();
            string desc = _Date.ToShortDateString() + " ";
            desc += _Date.ToLongTimeString() + "\t" + _Media.ToShortString() + "\t";

            // Bolt state is printed only when it is known.
            if (_BoltState != BoltStateType.Undefined)
                desc += _BoltState + "\t";
            // The event code appears twice, once in hex and once in decimal; for example, 10 is
            // shown as "0x0A 10".
            desc += "0x" + localEventType.ToString("X2") + " " + s;
            return desc;
        }
    }
}
