/*
 * Base class for jobs that read and write a medium's linear data area. Requests are queued as
 * signal objects on _SignalListOut: open, read, write and close. Replies come back as raw frames
 * and are turned into matching signal objects on _SignalListIn. Reads and writes are split into as
 * many signals as the data link's maximum payload needs. The open reply is the only place where
 * the UID, write protection window and working segment fields are refreshed, so the read-only
 * properties show whatever the last open returned.
 */
namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.Kabafile.Domain;
    using Symelor.Garlenor.SmartCom.Communication;
    using System;
    using System.ComponentModel;

    [Serializable]
    public abstract class JobMedia : Job
    {
        /// <summary>
        /// Holds an empty Uid until ReceivedLinearOpen stores the UID from an open reply.
        /// </summary>
        protected global::Symelor.Garlenor.Kabafile.Domain.Uid _UID;
        protected ushort _WriteProtectionStart;
        protected byte _WriteProtectionLength;
        /// <summary>
        /// Starts at 1. The WorkingSegment setter never lets it become 0; only an open reply can
        /// store a different value, including 0.
        /// </summary>
        protected byte _WorkingSegment;
        /// <summary>
        /// Either null or an array of 1 to 7 bytes, as enforced by the SearchString setter.
        /// </summary>
        protected byte[] _Searchstring;

        public JobMedia()
        {
            this._UID = new global::Symelor.Garlenor.Kabafile.Domain.Uid();
            this._Searchstring = null;
            this._WorkingSegment = 1;
        }

        /// <summary>
        /// Queues one close request for the given channel; nothing is sent until the job's signal
        /// list is processed.
        /// </summary>
        internal void CloseMedia(ushort channel)
        {
            SignalLinearClose signal = new SignalLinearClose(channel);
            base._SignalListOut.Add(signal);
        }

        /// <summary>
        /// Uses only the segment and search bytes passed in; the WorkingSegment and SearchString
        /// properties are not read here.
        /// </summary>
        internal void OpenMedia(byte segment, byte[] searchString)
        {
            SignalLinearOpen signal = new SignalLinearOpen();
            signal.OpenMedia(segment, searchString);
            base._SignalListOut.Add(signal);
        }

        /// <summary>
        /// FragmentRequest splits the range using the link's MaxPayloadLength for this job's
        /// instance. Each fragment is queued in order, and the return value is how many read
        /// signals were added.
        /// </summary>
        internal int ReadMediaData(ushort channel, uint start, ushort length)
        {
            SignalLinearRead[] read = SignalLinearRead.FragmentRequest(channel, start, length, ComDataLink.GetInstance(base._ComControlInstance).MaxPayloadLength);
            base._Log.Write("Adding " + read.Length.ToString() + " SignalLinearReads");
            foreach (SignalLinearRead signal in read)
            {
                base._SignalListOut.Add(signal);
            }
            return read.Length;
        }

        /// <summary>
        /// Parses a close reply and records it as received; unlike the other handlers it writes
        /// nothing to the log.
        /// </summary>
        internal SignalLinearClose ReceivedLinearClose(byte[] frame)
        {
            SignalLinearClose close = new SignalLinearClose();
            close.HandleReturn(frame);
            base._SignalListIn.Add(close);
            return close;
        }

        /// <summary>
        /// Besides recording the reply, this copies the UID, write protection start and length and
        /// segment from the response into this job's fields.
        /// </summary>
        internal SignalLinearOpen ReceivedLinearOpen(byte[] frame)
        {
            SignalLinearOpen open = new SignalLinearOpen();
            SignalLinearOpen.MediaResponseData data = open.HandleMediaReturn(frame);
            base._Log.Write(open.ToString());
            this._UID = data.UID;
            this._WriteProtectionStart = data.WriteProtectionStart;
            this._WriteProtectionLength = data.WriteProtectionLength;
            this._WorkingSegment = data.Segment;
            base._SignalListIn.Add(open);
            return open;
        }

        internal SignalLinearRead ReceivedLinearRead(byte[] frame)
        {
            SignalLinearRead read = new SignalLinearRead();
            read.HandleReturn(frame);
            base._Log.Write(read.ToString());
            base._SignalListIn.Add(read);
            return read;
        }

        internal SignalLinearWrite ReceivedLinearWrite(byte[] frame)
        {
            SignalLinearWrite write = new SignalLinearWrite();
            write.HandleReturn(frame);
            base._Log.Write(write.ToString());
            base._SignalListIn.Add(write);
            return write;
        }

        /// <summary>
        /// Same fragmenting scheme as ReadMediaData; returns the number of write signals queued.
        /// </summary>
        internal int WriteMediaData(ushort channel, uint start, byte[] data)
        {
            SignalLinearWrite[] writeArray = SignalLinearWrite.FragmentRequest(channel, start, data, ComDataLink.GetInstance(base._ComControlInstance).MaxPayloadLength);
            base._Log.Write("Adding " + writeArray.Length.ToString() + " SignalLinearWrites");
            foreach (SignalLinearWrite signal in writeArray)
            {
                base._SignalListOut.Add(signal);
            }
            return writeArray.Length;
        }

        [Category("Media")]
        public global::Symelor.Garlenor.Kabafile.Domain.Uid MediaUID
        {
            get
            {
                return this._UID;
            }
        }

        [Category("Search Attributes")]
        public byte[] SearchString
        {
            get
            {
                return this._Searchstring;
            }
            // Inputs longer than 7 bytes are cut to their first 7 in a new array, so a 10-byte
            // value keeps bytes 0 to 6. Null or empty clears the value. Lengths 1 to 7 store the
            // caller's array itself, so later changes to that array show through.
            set
            {
                if (value != null)
                {
                    if (value.Length > 7)
                    {
                        this._Searchstring = new byte[7];
                        for (int i = 0; i < 7; i++)
                        {
                            this._Searchstring[i] = value[i];
                        }
                    }
                    else if (value.Length == 0)
                    {
                        this._Searchstring = null;
                    }
                    else
                    {
                        this._Searchstring = value;
                    }
                }
                else
                {
                    this._Searchstring = null;
                }
            }
        }

        [Category("Search Attributes")]
        public byte WorkingSegment
        {
            get
            {
                return this._WorkingSegment;
            }
            set
            {
                // An assignment of 0 is silently ignored and the previous segment stays.
                if (value > 0)
                {
                    this._WorkingSegment = value;
                }
            }
        }

        [Category("Media")]
        public byte WriteProtectionLength
        {
            get
            {
                return this._WriteProtectionLength;
            }
        }

        [Category("Media")]
        public ushort WriteProtectionStart
        {
            get
            {
                return this._WriteProtectionStart;
            }
        }
    }
}
