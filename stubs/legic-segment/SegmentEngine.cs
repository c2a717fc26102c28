// Stand-in for the LEGIC prime offline-segment ("OKS") engine that SmartCom's JobOks and
// JobMediaWriteTime drive: the segment frames (SegmentBaseFrame, OksFctFrame, OksTrbFrame,
// ToggleFrame), LegicPrimeUid, OksFctJob, SegmentManager and MediumCommunicationFailure.
// The real engine turns the frames into LEGIC reader commands for the medium's segment layout,
// which is not known here. This one sends each frame's fields as one or more raw commands
// (frame kind, job, length, data, cut to MaxCommandLenght) and takes the first byte of the answer
// to a frame's last command as that frame's MediumCommunicationFailure value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Symelor.Garlenor.GarlenorSegment.SegmentData
{
    /// <summary>
    /// A LEGIC prime UID written as hex text.
    /// </summary>
    public class LegicPrimeUid
    {
        public LegicPrimeUid(string uid)
        {
            uid = uid ?? string.Empty;
            Bytes = new byte[uid.Length / 2];
            for (int i = 0; i < Bytes.Length; i++)
            {
                Bytes[i] = byte.Parse(uid.Substring(2 * i, 2), NumberStyles.HexNumber);
            }
        }

        public byte[] Bytes { get; private set; }
    }

    /// <summary>
    /// One job for the engine; the subclasses are the segment kinds.
    /// </summary>
    public abstract class SegmentBaseFrame
    {
        internal abstract byte Kind { get; }

        internal abstract byte[] GetData();
    }
}

namespace Symelor.Garlenor.GarlenorSegment.SegmentData.OksFctSegment
{
    public enum OksFctJob : byte
    {
        OksFctSeg_WriteSecSysProt = 1
    }

    public class OksFctFrame : SegmentBaseFrame
    {
        private LegicPrimeUid _Avc;
        private LegicPrimeUid _RequiredMediumUid;
        private byte[] _Spc = new byte[3];
        private OksFctJob _Job;

        public void SetAvc(LegicPrimeUid avc) { _Avc = avc; }

        public void SetSecSysProtSpc(byte[] spc) { _Spc = spc; }

        public void SetRequiredMediumUid(LegicPrimeUid uid) { _RequiredMediumUid = uid; }

        public void SetJob(OksFctJob job) { _Job = job; }

        internal override byte Kind { get { return 1; } }

        internal override byte[] GetData()
        {
            List<byte> data = new List<byte> { (byte)_Job };
            byte[] avc = _Avc == null ? new byte[0] : _Avc.Bytes;
            byte[] uid = _RequiredMediumUid == null ? new byte[0] : _RequiredMediumUid.Bytes;
            data.Add((byte)avc.Length);
            data.AddRange(avc);
            data.Add((byte)uid.Length);
            data.AddRange(uid);
            data.AddRange(_Spc);
            return data.ToArray();
        }
    }
}

namespace Symelor.Garlenor.GarlenorSegment.SegmentData.OksTrbSegment
{
    public class OksTrbFrame : SegmentBaseFrame
    {
        internal override byte Kind { get { return 2; } }

        internal override byte[] GetData() { return new byte[0]; }
    }
}

namespace Symelor.Garlenor.GarlenorSegment.SegmentData.ToggleSegment
{
    public class ToggleFrame : SegmentBaseFrame
    {
        internal override byte Kind { get { return 3; } }

        internal override byte[] GetData() { return new byte[0]; }
    }
}

namespace Symelor.Garlenor.GarlenorSegment.SegmentManager
{
    using Symelor.Garlenor.GarlenorSegment.SegmentData;

    public enum MediumCommunicationFailure
    {
        NoError,
        JobCancelTraceback,
        InvalidCardRemoved,
        TBResponseError,
        NoTraceback,
        DecreasedTbValue,
        CommunicationBreak,
        NotProcessed
    }

    public class SegmentManager
    {
        private readonly List<byte[]> _Commands = new List<byte[]>();
        private readonly List<int> _FrameOfCommand = new List<int>();
        private int _Next;

        public int MaxCommandLenght { get; set; }

        public uint CurrentProgressStep { get; private set; }

        public MediumCommunicationFailure[] FailureStatusAr { get; private set; }

        public void DoSegmentJob(SegmentBaseFrame[] frames)
        {
            if (frames == null || MaxCommandLenght < 4)
            {
                throw new ArgumentException("No frames or command length too small");
            }
            _Commands.Clear();
            _FrameOfCommand.Clear();
            _Next = 0;
            FailureStatusAr = new MediumCommunicationFailure[frames.Length];
            for (int i = 0; i < frames.Length; i++)
            {
                FailureStatusAr[i] = MediumCommunicationFailure.NotProcessed;
                byte[] data = frames[i].GetData();
                int chunk = MaxCommandLenght - 3;
                int offset = 0;
                do
                {
                    int length = Math.Min(chunk, data.Length - offset);
                    byte[] command = new byte[length + 3];
                    command[0] = frames[i].Kind;
                    command[1] = (byte)offset;
                    command[2] = (byte)length;
                    Array.Copy(data, offset, command, 3, length);
                    _Commands.Add(command);
                    _FrameOfCommand.Add(i);
                    offset += length;
                } while (offset < data.Length);
            }
            CurrentProgressStep = (uint)_Commands.Count;
        }

        /// <summary>
        /// The next command, or null when every command has been answered.
        /// </summary>
        public byte[] GetNextCommand()
        {
            return _Next < _Commands.Count ? _Commands[_Next] : null;
        }

        public void SetResponse(byte[] response)
        {
            if (_Next >= _Commands.Count || response == null || response.Length == 0)
            {
                throw new InvalidOperationException("Unexpected response");
            }
            int frame = _FrameOfCommand[_Next];
            _Next++;
            bool lastOfFrame = _Next == _Commands.Count || _FrameOfCommand[_Next] != frame;
            if (response[0] != 0 || lastOfFrame)
            {
                FailureStatusAr[frame] = Enum.IsDefined(typeof(MediumCommunicationFailure), (int)response[0])
                    ? (MediumCommunicationFailure)response[0] : MediumCommunicationFailure.TBResponseError;
            }
            CurrentProgressStep = (uint)(_Commands.Count - _Next);
        }

        public void CommunicationBreakBecauseOfTimeout()
        {
            for (int i = 0; FailureStatusAr != null && i < FailureStatusAr.Length; i++)
            {
                if (FailureStatusAr[i] == MediumCommunicationFailure.NotProcessed)
                {
                    FailureStatusAr[i] = MediumCommunicationFailure.CommunicationBreak;
                }
            }
        }
    }
}
