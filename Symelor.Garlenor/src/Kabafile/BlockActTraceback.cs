/*
 * Reads and writes a traceback block made of a 16-bit configuration bitfield plus, when parsing, a
 * list of event entries. The data constructor lets the base class split the block into tagged
 * elements. StreamToProperties then turns full or compact event buffers into PdTracebackEntry
 * objects and reads the state flags and the configuration. BinaryData only emits the configuration
 * element. _DataSet records whether a configuration has been read or set; until then BinaryData
 * returns null and DataHash is empty.
 */
#region		Imports

using System;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Media;
using Symelor.Garlenor.SmartCom.Control;
#endregion

namespace Symelor.Garlenor.Kabafile
{
	internal class BlockActTraceback : BlockBase
	{
        /// <summary>
        /// Epoch that compact event timestamps count their seconds from.
        /// </summary>
        private DateTime _DateZero = new DateTime(2000, 1, 1, 0, 0, 0);
        /// <summary>
        /// Starts at the DEFAULT mask value but is written out only once _DataSet is true.
        /// </summary>
        private ushort _TracebackConfiguration = (ushort)ActTracebackControl.ActConfigurationBitfieldMask.DEFAULT;
        private bool _DataSet;
        private MediaTechnology _MediaTechnology;
        private PdTracebackCollection _Traceback;

        /// <summary>
        /// Hash of the configuration as hex text, or empty when nothing was set or read; event
        /// entries do not affect it.
        /// </summary>
        internal override string DataHash {
            get { return _DataSet ? CreateHash(_TracebackConfiguration.ToString("X2")): "";  }
        }
        # region public
        
        public PdTracebackCollection Traceback {
            get { return _Traceback; }
        }
        public bool TracebackSettingsAvailable {
            get { return _DataSet;  }
        }
        /// <summary>
        /// Setting the whole bitfield, or any flag property below, marks the configuration as set.
        /// </summary>
        public ushort TracebackSettings {
            get { return _TracebackConfiguration; }
            set { 
                _DataSet = true; 
                _TracebackConfiguration = value; 
            }
        }
        // master media online check
        public bool TracebackMediaElolegicEnabled {
            // This bit has inverted sense: set means the check is disabled, so enabling clears it
            // and disabling sets it.
            get { return (_TracebackConfiguration & (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_ELOLEGIC_ONLINE_CHECK_DISABLED) == 0; }
            set { 
                _DataSet = true;
                if (!value) {
                    _TracebackConfiguration |= (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_ELOLEGIC_ONLINE_CHECK_DISABLED;
                } else {
                    _TracebackConfiguration = (ushort)(_TracebackConfiguration & ~(ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_ELOLEGIC_ONLINE_CHECK_DISABLED);
                }
            }
        }
        /// <summary>
        /// Same inverted sense: a set MEDIA_VISITOR bit reads as disabled. MEDIA_VIRTUAL below
        /// works the same way.
        /// </summary>
        public bool TracebackMediaVisitorEnabled {
            get { return (_TracebackConfiguration & (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VISITOR) == 0; }
            set {
                _DataSet = true;
                if (!value) {
                    _TracebackConfiguration |= (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VISITOR;
                }
                else {
                    _TracebackConfiguration = (ushort)(_TracebackConfiguration & ~(ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VISITOR);
                }
            }
        }
        public bool TracebackMediaVirtualEnabled {
            get { return (_TracebackConfiguration & (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VIRTUAL) == 0; }
            set {
                _DataSet = true;
                if (!value) {
                    _TracebackConfiguration |= (ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VIRTUAL;
                }
                else {
                    _TracebackConfiguration = (ushort)(_TracebackConfiguration & ~(ushort)ActTracebackControl.ActConfigurationBitfieldMask.MEDIA_VIRTUAL);
                }
            }
        }
        // actuator on/off event enable/disable
        public bool TracebackActuatorEnabled {
            // Unlike the media flags, this bit has direct sense: set means enabled.
            get { return (_TracebackConfiguration & (ushort)ActTracebackControl.ActConfigurationBitfieldMask.ACTUATOR_ON_OFF) > 0; }
            set { 
                _DataSet = true;
                if (value) {
                    _TracebackConfiguration |= (ushort)ActTracebackControl.ActConfigurationBitfieldMask.ACTUATOR_ON_OFF;
                } else {
                    _TracebackConfiguration = (ushort)(_TracebackConfiguration & ~(ushort)ActTracebackControl.ActConfigurationBitfieldMask.ACTUATOR_ON_OFF);
                }
            }
        }

        #endregion


        public override byte[] BinaryData
        {
            get
            {
                // Returns null until a configuration exists. Otherwise the configuration element
                // is refreshed from the current value before the base class serializes.
                if (!_DataSet) return null;
                _BlockElementList.AddUnique(new BlockElement((ushort)ActTracebackControl.Tags.ActConfiguration, _TracebackConfiguration));
                return base.BinaryData;
            }
        }



        /// <summary>
        /// tech is stored before parsing because every parsed entry is stamped with it.
        /// </summary>
        public BlockActTraceback(byte[] data, MediaTechnology tech)
            : base((ushort)ActTracebackControl.Tags.ActTracebackConfigurationBlock, data)
        {
            _MediaTechnology = tech;
            StreamToProperties();
		}

        public BlockActTraceback()
            : base((ushort)ActTracebackControl.Tags.ActTracebackConfigurationBlock) 
        {
        }

		/// <summary>
		/// Starts a new entry collection on each call, then handles each element by tag; tags not
		/// listed are ignored.
		/// </summary>
		protected override void StreamToProperties()
		{
			base.StreamToProperties();
            _Traceback = new PdTracebackCollection();

			int Index;

			byte[] TempData = null;
			foreach( BlockElement BE in _BlockElementList )
			{
				switch( BE.Tag )
				{
                    case (ushort)ActTracebackControl.Tags.ActEventBuffer:
                        BE.GetVal(ref TempData);
                        Index = 0;
                        // Full records are read only while the collection is still empty, and the
                        // compact buffer clears it before filling. So compact entries win
                        // whichever order the two buffers appear in.
                        if (_Traceback.Count == 0)
                        {
                            // Each record is 12 bytes: event type, media type, 4-byte UID, day,
                            // month, 16-bit year, hour, minute. Index advances by those 12 bytes
                            // per record, and a trailing part shorter than 12 bytes is skipped.
                            for( int i = 0; i < TempData.Length; i += 12 )
                            {

                                try
                                {
                                    if (TempData.Length - i >= 12)
                                    {
                                        PdTracebackEntry oTBEntry = new PdTracebackEntry();

                                        oTBEntry._EventType = SystemLib.ArrayToByte(TempData, ref Index);

                                        oTBEntry._Media.MediaType = (MediaTypes)SystemLib.ArrayToByte(TempData, ref Index);

                                        oTBEntry._Media.UID = new Uid(SystemLib.ArrayToUInt(TempData, ref Index));
                                        oTBEntry._Media.Technology = _MediaTechnology;

                                        int Day = SystemLib.ArrayToByte(TempData, ref Index);
                                        int Month = SystemLib.ArrayToByte(TempData, ref Index);
                                        int Year = SystemLib.ArrayToUShort(TempData, ref Index);
                                        int Hour = SystemLib.ArrayToByte(TempData, ref Index);
                                        int Minute = SystemLib.ArrayToByte(TempData, ref Index);

                                        try
                                        {
                                            // An impossible date, or one earlier than year 2000,
                                            // is replaced by a fixed fallback time at noon.
                                            oTBEntry._Date = new DateTime(Year, Month, Day, Hour, Minute, 0);
                                            if (oTBEntry._Date < new DateTime(2000, 1, 1))
                                                oTBEntry._Date = new DateTime(2000, 1, 1, 12, 0, 0);
                                        }
                                        catch
                                        {
                                            oTBEntry._Date = new DateTime(2000, 1, 1, 12, 0, 0);
                                        }

                                        _Traceback.Add(oTBEntry);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failing record is logged and the loop goes on with the
                                    // next one.
                                    SystemDebugLog.WriteLine("Invalid data in " + this.ToString() + " :" + ex.Message);
                                }
                            }
                        }
                        break;
                    case (ushort)ActTracebackControl.Tags.ActCompactEventBufferIntern:
                        _Traceback.Clear();
                        BE.GetVal(ref TempData);
                        Index = 0;
                        // Compact records are 10 bytes: event type, a media byte, 4-byte UID and a
                        // 4-byte seconds count; a shorter trailing part is skipped.
                        for (int i = 0; i < TempData.Length; i += 10)
                        {


                            try
                            {
                                if (TempData.Length - i >= 10)
                                {
                                    PdTracebackEntry oTBEntry = new PdTracebackEntry();

                                    oTBEntry._EventType = SystemLib.ArrayToByte(TempData, ref Index);

                                    byte bMediaType = SystemLib.ArrayToByte(TempData, ref Index);
                                    // The MEDIA_TYPE bits select the type: 1 MasterA, 2 MasterB, 3
                                    // User, 4 Extern, anything else Unkown. The MEDIA_EVENT_TYPE
                                    // bit of the same byte gives Closed when set and Open when
                                    // clear.
                                    switch (bMediaType & (byte)ActTracebackControl.ActTBMediaTypeBitfieldMask.MEDIA_TYPE)
                                    {
                                        case 1:
                                            oTBEntry._Media.MediaType = MediaTypes.MasterA;
                                            break;
                                        case 2:
                                            oTBEntry._Media.MediaType = MediaTypes.MasterB;
                                            break;
                                        case 3:
                                            oTBEntry._Media.MediaType = MediaTypes.User;
                                            break;
                                        case 4:
                                            oTBEntry._Media.MediaType = MediaTypes.Extern;
                                            break;
                                        default:
                                            oTBEntry._Media.MediaType = MediaTypes.Unkown;
                                            break;
                                    }

                                    if ((bMediaType & (byte)ActTracebackControl.ActTBMediaTypeBitfieldMask.MEDIA_EVENT_TYPE) > 0)
                                    {
                                        oTBEntry._BoltState = PdTracebackEntry.BoltStateType.Closed;
                                    }
                                    else
                                    {
                                        oTBEntry._BoltState = PdTracebackEntry.BoltStateType.Open;
                                    }

                                    oTBEntry._Media.UID = new Uid( SystemLib.ArrayToUInt( TempData, ref Index ) );
                                    oTBEntry._Media.Technology = _MediaTechnology;

                                    uint dtSeconds = SystemLib.ArrayToUInt(TempData, ref Index);
                                    // For example, 90061 seconds is one day, one hour, one minute
                                    // and one second after _DateZero.
                                    DateTime date = _DateZero.AddSeconds(dtSeconds);

                                    try
                                    {
                                        oTBEntry._Date = date;
                                    }
                                    catch
                                    {
                                        oTBEntry._Date = new DateTime(2000, 1, 1);
                                    }

                                    _Traceback.Add(oTBEntry);
                                }
                            }
                            catch (Exception ex)
                            {
                                SystemDebugLog.WriteLine("Invalid data in " + this.ToString() + " :" + ex.Message);
                            }
                        }
                        break;
                    case (ushort)ActTracebackControl.Tags.ActState:
                        BE.GetVal(ref TempData);
                        // The state element needs at least two bytes: a non-zero first byte means
                        // enabled, a non-zero second byte means wrap-around.
                        _Traceback._Enabled = TempData[0] > 0;
                        _Traceback._WrapAround = TempData[1] > 0;
                        break;
                    case (ushort)ActTracebackControl.Tags.ActConfiguration:
                        // A configuration read from data counts as set, so BinaryData writes it
                        // back.
                        BE.GetVal(ref _TracebackConfiguration);
                        _DataSet = true;
                        break;
				}
			}
		}
	}
}
