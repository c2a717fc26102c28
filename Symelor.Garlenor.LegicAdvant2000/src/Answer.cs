/*
 * Plain containers that pair a state reported by the device with the values parsed from its reply,
 * grouped by command area: authentication, adding segments, segment info, chip identifier reads,
 * software download start, parameters and status. They hold no logic. A parser sets the properties
 * and callers read them. Answer<T> adds a Status to any typed result.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using System;

namespace Symelor.Garlenor.LegicAdvant2000
{
    #region Authentication

    public class AuthAAnswer
    {
        public AuthState AuthState { get; set; }

        /// <summary>
        /// Held as an unsigned 64-bit number, so all 8 bytes of a random value fit without sign
        /// issues.
        /// </summary>
        public UInt64 RandomNumber { get; set; }
    }

    /// <summary>
    /// T has no constraint, so Result is default(T) until set: null for reference types, zero for
    /// value types.
    /// </summary>
    public class Answer<T>
    {
        public Status Status { get; set; }

        public T Result { get; set; }
    }

    public class AuthBAnswer
    {
        public AuthState AuthState { get; set; }

        /// <summary>
        /// Both random values are unsigned 64-bit, like the one in AuthAAnswer.
        /// </summary>
        public UInt64 RandomLegicNumber { get; set; }

        public UInt64 RandomHostNumber { get; set; }
    }

    #endregion

    #region Addsegment / Confirm

    public class AddSegmentAnswer
    {
        public DTO.Enumerations.AddSegmentState AddSegmentState { get; set; }

        public int SegmentNumber { get; set; }
    }

    #endregion

    #region GetSegmentInfoPlus

    /// <summary>
    /// Implementing ITxpInfo lets segment info be handled through the same interface as TxpInfo and
    /// FsInfo.
    /// </summary>
    public class SegmentInfo : ITxpInfo
    {
        public ushort SegmentLength { get; set; }

        public bool IsSegmentOccupied { get; set; }

        public bool IsLastSegment { get; set; }

        public DTO.Enumerations.LegicSegmentType SegmentType { get; set; }

        public DTO.MediaApplications.Configurations.LegicSegments.SegmentEncryption SegmentEncryption { get; set; }

        public bool IsOrganisationLevelEnabled { get; set; }

        public int FunctionLevel { get; set; }

        public ushort DataLength { get; set; }

        public ushort ReadOnlyDataLength { get; set; }

        public int ReadWriteProtectionKeyLength { get; set; }

        public bool IsSegmentProtected { get; set; }

        public int OrganisationLevel { get; set; }

        /// <summary>
        /// No initializer, so StampData is null until a parser assigns it.
        /// </summary>
        public System.Collections.Generic.List<byte> StampData { get; set; }
    }

    #endregion

    #region Legic

    public class ReadChuidAnswer
    {
        public ReadChuidState ReadChuidState { get; set; }

        /// <summary>
        /// Null until assigned; its length is not fixed by this class.
        /// </summary>
        public byte[] Data { get; set; }
    }

    #endregion

    #region SWDL

    public class StartSwdlAnswer
    {
        public StartSwdlState StartSwdlState { get; set; }

        public Baudrate Baudrate { get; set; }

        /// <summary>
        /// The BcdNumber versions render as dotted strings through BcdNumber.ToString.
        /// </summary>
        public BcdNumber BootloaderVersion { get; set; }

        public byte LicensePartnerCode { get; set; }

        /// <summary>
        /// Raw bytes, null until set.
        /// </summary>
        public byte[] SerialNumber { get; set; }

        public LegicAdvantSerie LegicAdvantSerie { get; set; }

        public LegicAdvantSmType LegicAdvantSmType { get; set; }

        public BcdNumber SoftwareVersion { get; set; }

        public BcdNumber HardwareVersion { get; set; }

        public Symelor.Garlenor.Common.Timing.WeekYear ProductionDate { get; set; }

        public bool IsLegicCashStandardActivated { get; set; }

        public RfStandard RfStandard { get; set; }
    }

    #endregion

    #region Parameter

    public class Parameter
    {
        public GetParameterState GetParameterState { get; set; }

        /// <summary>
        /// Null until set, like the other byte containers here.
        /// </summary>
        public System.Collections.Generic.List<byte> Data { get; set; }
    }

    #endregion

    #region Status

    public class Status
    {
        public StatusState StatusState { get; set; }

        public SmState SmState { get; set; }

        /// <summary>
        /// Kept as the raw byte received, with no scaling applied.
        /// </summary>
        public byte HfPower { get; set; }

        public StatusTxpState StatusTxpState { get; set; }
    }

    #endregion
}
