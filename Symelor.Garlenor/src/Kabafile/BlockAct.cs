/*
 * Four block classes convert between the tagged elements kept in BlockBase's _BlockElementList and
 * typed properties of an actuator file. Each constructor that takes bytes hands them to the base
 * and then calls StreamToProperties. Each override of that method calls the base version first and
 * then switches on every element's tag. Writing runs the other way: a BinaryData getter pushes
 * current property values into the element list with AddUnique, or drops them with Remove, and
 * returns base.BinaryData. BlockActStatus has no BinaryData override of its own and only decodes.
 */
using Symelor.Garlenor.Kabafile.Domain;
using System;
using System.Collections.Generic;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile
{
	using static FileActuatorConfig;

	/// <summary>
	/// Maps an ExternModule's mode, action and delay onto three element tags.
	/// </summary>
	internal class BlockActExternModule : BlockBase
	{
		/// <summary>
		/// Both constructors create this module, so it is non-null unless the ExternModule setter
		/// assigns null.
		/// </summary>
		private ExternModule _Module;

		internal ExternModule ExternModule
		{
			get => _Module; set => _Module = value;
		}
		public override byte[] BinaryData
		{
			get
			{
				// While the mode is Inactive nothing is written; mode, action and delay elements, for
				// example from parsed data, are removed.
				if (_Module.Mode != ExternModule.ExternModuleMode.Inactive)
				{
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_EXTERN_MODE, (ushort)_Module.Mode));
					// Within the outer branch this check always holds, so the action element is
					// written for every mode other than Inactive.
					if (_Module.Mode != ExternModule.ExternModuleMode.Inactive)
					{
						_BlockElementList.AddUnique(new BlockElement(Definitions.FT_EXTERN_ACTION, (ushort)_Module.Action));
					}
					// The delay is written only in AfterSwitchPressed mode. The cast drops
					// fractional seconds, for example 90.7 s becomes 90. In other active modes no
					// Remove runs, so a delay element already in the list stays.
					if (_Module.DelayTime != null && _Module.Mode == ExternModule.ExternModuleMode.AfterSwitchPressed)
					{
						_BlockElementList.AddUnique(new BlockElement(Definitions.FT_EXTERN_DELAY_TIME, (ushort)_Module.DelayTime.Value.TotalSeconds));
					}
				}
				else
				{
					_BlockElementList.Remove(Definitions.FT_EXTERN_MODE);
					_BlockElementList.Remove(Definitions.FT_EXTERN_ACTION);
					_BlockElementList.Remove(Definitions.FT_EXTERN_DELAY_TIME);
				}

				return base.BinaryData;
			}
		}
		/// <summary>
		/// Defaults come from new ExternModule(), and only tags present in the data overwrite them.
		/// </summary>
		internal BlockActExternModule(byte[] data) : base((ushort)BlockTag.ACTUATOR_EXTERN_MODULE, data)
		{
			this._Module = new ExternModule();
			this.StreamToProperties();			
		}
		internal BlockActExternModule() : base((ushort)BlockTag.ACTUATOR_EXTERN_MODULE)
		{
			this._Module = new ExternModule();
		}
		protected override void StreamToProperties()
		{
			base.StreamToProperties();
			// One variable serves all cases; GetVal overwrites it by ref before each use.
			ushort Value = 0;
			foreach (BlockElement SubBlock in _BlockElementList)
			{
				switch (SubBlock.Tag)
				{
					case Definitions.FT_EXTERN_MODE:
						SubBlock.GetVal(ref Value);
						_Module.Mode = (ExternModule.ExternModuleMode)Value;
						break;
					case Definitions.FT_EXTERN_DELAY_TIME:
						SubBlock.GetVal(ref Value);
						// The stored value is whole seconds, for example 120 becomes a TimeSpan of
						// 2 minutes.
						_Module.DelayTime = new TimeSpan(0, 0, Value);
						break;
					case Definitions.FT_EXTERN_ACTION:
						SubBlock.GetVal(ref Value);
						_Module.Action = (ExternModule.ExternModuleAction)Value;
						break;
				}
			}
		}
	}
	/// <summary>
	/// Holds the master key list and encodes it into one element whose tag is _MasterType: prime
	/// entries take 6 bytes each, star entries 5.
	/// </summary>
	internal class BlockActMaster : BlockBase
	{
		private PrimeKeyCollection _MasterList;
		private ushort _MasterType;
		private bool _MastersAllowed;

		public bool MastersAllowed
		{
			get => _MastersAllowed; set => _MastersAllowed = value;
		}
		public PrimeKeyCollection Masters
		{
			get
			{
				// Reading Masters while masters are not allowed clears the stored list itself, so
				// later BinaryData reads also encode an empty list.
				if (!_MastersAllowed) _MasterList.Clear();
				return _MasterList;
			}
			set
			{
				_MasterList = value;
			}
		}
		public override byte[] BinaryData
		{
			get
			{
				byte[] Values = null;
				int IdxData = 0;

				// Sorting in place makes the encoded bytes, and the hash built from them, follow
				// the collection's sort order rather than insertion order.
				_MasterList.Sort();

				if (_MasterType == Definitions.FT_PRIME_MASTER)
				{
					// Each prime entry is a 4-byte UID, the master index byte and the flags byte,
					// so 3 entries give 18 bytes.
					Values = new byte[_MasterList.Count * 6];
					foreach (KeyEntry Entry in _MasterList)
					{
						SystemLib.UIntToArray(Values, ref IdxData, Entry.UID.PrimeValue);
						SystemLib.ByteToArray(Values, ref IdxData, Entry.MasterIndex);
						SystemLib.ByteToArray(Values, ref IdxData, Entry.Flags);
					}
				}
				else if (_MasterType == Definitions.FT_STAR_MASTER)
				{
					// Each star entry is a three-byte UID, the index byte and the flags byte, so 3
					// entries give 15 bytes.
					Values = new byte[_MasterList.Count * 5];
					foreach (KeyEntry Entry in _MasterList)
					{
						SystemLib.ThreeBytesToArray(Values, ref IdxData, Entry.UID.ElostarValue);
						SystemLib.ByteToArray(Values, ref IdxData, Entry.MasterIndex);
						SystemLib.ByteToArray(Values, ref IdxData, Entry.Flags);
					}
				}
				// For any other type Values stays null, and that null is passed to the element.
				_BlockElementList.AddUnique(new BlockElement(_MasterType, Values));

				byte[] Data = base.BinaryData;

				// The hash is rebuilt on every read of BinaryData, so DataHash reflects the bytes
				// from the most recent read.
				_DataHash = CreateHash(Data);

				return Data;
			}
		}
		internal override string DataHash => _DataHash;
		/// <summary>
		/// The list is created inside StreamToProperties. _MasterType is taken from the master tag
		/// found in the data; if neither tag is present it keeps its default of 0.
		/// </summary>
		internal BlockActMaster(byte[] data) : base(Definitions.FT_ACT_MASTER, data)
		{
			this._MastersAllowed = true;
			this.StreamToProperties();			
		}
		internal BlockActMaster(ushort type) : base(Definitions.FT_ACT_MASTER)
		{
			this._MastersAllowed = true;
			this._MasterList = new PrimeKeyCollection();
			this._MasterType = type;
		}
		protected override void StreamToProperties()
		{
			base.StreamToProperties();
			this._MasterList = new PrimeKeyCollection();
			int IdxData = 0;
			KeyEntry Entry;
			byte[] Data = null;
			foreach (BlockElement SubBlock in _BlockElementList)
			{
				switch (SubBlock.Tag)
				{
					case Definitions.FT_PRIME_MASTER:
						_MasterType = Definitions.FT_PRIME_MASTER;
						SubBlock.GetVal(ref Data);
						// Each pass consumes 6 bytes: a uint UID, the index and the flags. Entries
						// whose UID is zero are not added.
						while (IdxData < Data.Length)
						{
							Entry = new KeyEntry();
							Entry.UID = new Uid(SystemLib.ArrayToUInt(Data, ref IdxData));
							Entry.MasterIndex = SystemLib.ArrayToByte(Data, ref IdxData);
							Entry.Flags = SystemLib.ArrayToByte(Data, ref IdxData);
							if (Entry.UID.PrimeValue > 0)
							{
								_MasterList.Add(Entry);
							}
						}
						break;
					case Definitions.FT_STAR_MASTER:
						_MasterType = Definitions.FT_STAR_MASTER;
						SubBlock.GetVal(ref Data);
						// A pass runs only while a full 5-byte entry remains, so trailing bytes
						// shorter than an entry are ignored.
						while (IdxData + 5 <= Data.Length)
						{
							Entry = new KeyEntry();
							Entry.UID = new Uid(SystemLib.ArrayToThreeBytes(Data, ref IdxData));
							Entry.MasterIndex = SystemLib.ArrayToByte(Data, ref IdxData);
							Entry.Flags = SystemLib.ArrayToByte(Data, ref IdxData);
							// As in the prime case, entries whose UID value is zero are dropped.
							if (Entry.UID.PrimeValue > 0)
							{
								_MasterList.Add(Entry);
							}
						}
						break;
				}
			}
		}
	}
	/// <summary>
	/// Holds optional settings. Each one has an unset form (NotSet, null, DoNotChange or a cleared
	/// flag), so only settings that were given are written.
	/// </summary>
	internal class BlockActMisc : BlockBase
	{
		private ushort? _BoltOpenTime;
		private State _AccessBuzzerState;
		private State _LightRingState;
		private State _HackmodeState;
		/// <summary>
		/// Stored as a State even though the property is bool. DoNotChange means nothing is
		/// written; once the property is assigned it can only be On or Off.
		/// </summary>
		private State _TwinTimeTerminalEnabled;
		private bool? _MutationSignalisation;
		private Uid _ModeModuleUid;
		/// <summary>
		/// Records whether ModeModuleUid was assigned, because the default Uid(0) alone cannot show
		/// that.
		/// </summary>
		private bool _ModeModuleSet;

		public bool? MutationSignalisation
		{
			get => _MutationSignalisation; set => _MutationSignalisation = value;
		}
		public Uid ModeModuleUid
		{
			get => _ModeModuleUid; 
			set
			{
				_ModeModuleUid = value;
				_ModeModuleSet = true;
			}
		}
		public ushort? BoltOpenTime
		{
			get => _BoltOpenTime; set => _BoltOpenTime = value;
		}
		public State HackmodeState
		{
			get => _HackmodeState; set => _HackmodeState = value;
		}
		public State LightRingState
		{
			get => _LightRingState; set => _LightRingState = value;
		}
		public State AccessBuzzerState
		{
			get => _AccessBuzzerState; set => _AccessBuzzerState = value;
		}
		public bool TwinTimeTerminalEnabled
		{
			get => _TwinTimeTerminalEnabled == State.On;

			set
			{
				if (value)
					_TwinTimeTerminalEnabled = State.On;
				else
					_TwinTimeTerminalEnabled = State.Off;
			}
		}
		public override byte[] BinaryData
		{
			get
			{
				// NotSet removes the element, so a value read from data is dropped if the state is
				// reset to NotSet. The next two settings and the bolt time follow the same
				// pattern.
				if (_AccessBuzzerState != State.NotSet)
				{
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_BUZZER_ENABLED, (ushort)_AccessBuzzerState));
				}
				else
				{
					_BlockElementList.Remove(Definitions.FT_MISC_BUZZER_ENABLED);
				}
				if (_HackmodeState != State.NotSet)
				{
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_HACK_MODE_ENABLED, (ushort)_HackmodeState));
				}
				else
				{
					_BlockElementList.Remove(Definitions.FT_MISC_HACK_MODE_ENABLED);
				}
				if (_LightRingState != State.NotSet)
				{
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_LED_ENABLED, (ushort)_LightRingState));
				}
				else
				{
					_BlockElementList.Remove(Definitions.FT_MISC_LED_ENABLED);
				}
				if (_BoltOpenTime != null)
				{
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_BOLT_OPEN_TIME, (ushort)_BoltOpenTime));
				}
				else
				{
					_BlockElementList.Remove(Definitions.FT_MISC_BOLT_OPEN_TIME);
				}
                // DoNotChange neither adds nor removes the element. Mutation signalling and the
                // mode module UID likewise are never removed once they are in the list.
                if (_TwinTimeTerminalEnabled != State.DoNotChange)
                {
                    if(_TwinTimeTerminalEnabled == State.On)
                    {
                        _BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_TWIN_TIME_TERMINAL_MODE, (ushort)1));
                    }
                    else
                    {
                        _BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_TWIN_TIME_TERMINAL_MODE, (ushort)0));
                    }                    
                }
				if(_MutationSignalisation != null)
				{
					// The bool is written as 1 for true and 0 for false.
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_MUATION_SIGNAL, (ushort)(_MutationSignalisation.Value ? 1 : 0)));
				}
				if (_ModeModuleSet)
				{
					// The UID is written as its PrimeValue.
					_BlockElementList.AddUnique(new BlockElement(Definitions.FT_MISC_MODE_MODULE_UID, _ModeModuleUid.PrimeValue));
				}
				return base.BinaryData;
			}
		}
		public BlockActMisc(byte[] data) : base((ushort)BlockTag.DATA_ACTUATOR_MISCELLANEOUS_1, data)
		{
			// The twin-time state starts as DoNotChange and changes only if the data holds
			// tag 3334.
			this._TwinTimeTerminalEnabled = State.DoNotChange;
			this._ModeModuleSet = false;
			this._ModeModuleUid = new Uid(0);
			this._AccessBuzzerState = State.NotSet;
			this._BoltOpenTime = null;
			this._HackmodeState = State.NotSet;
			this._LightRingState = State.NotSet;
			this._MutationSignalisation = null;
			this.StreamToProperties();
		}
		internal BlockActMisc() : base((ushort)BlockTag.DATA_ACTUATOR_MISCELLANEOUS_1)
		{
			this._ModeModuleSet = false;
			this._AccessBuzzerState = State.NotSet;
			this._BoltOpenTime = null;
			this._HackmodeState = State.NotSet;
			this._LightRingState = State.NotSet;
			this._ModeModuleUid = new Uid(0);
			this._TwinTimeTerminalEnabled = State.DoNotChange;
			this._MutationSignalisation = null;
		}
		public override string ToString()
		{
			return "BlockActMisc";
		}
		protected override void StreamToProperties()
		{
			base.StreamToProperties();
			uint Value = 0;
			ushort Time = 0;
			foreach (BlockElement Block in _BlockElementList)
			{
				switch (Block.Tag)
				{
					case Definitions.FT_MISC_BOLT_OPEN_TIME:
						Block.GetVal(ref Time);
						// A stored 65534 leaves BoltOpenTime null, so a later BinaryData read
						// removes this element.
						if (Time != 65534) this._BoltOpenTime = Time;
						break;
					case Definitions.FT_MISC_BUZZER_ENABLED:
						// GetVal writes the value straight into the State field by ref.
						Block.GetVal(ref _AccessBuzzerState);
						break;
					case Definitions.FT_MISC_HACK_MODE_ENABLED:
						Block.GetVal(ref _HackmodeState);
						break;
					case Definitions.FT_MISC_LED_ENABLED:
						Block.GetVal(ref _LightRingState);
						break;
					case Definitions.FT_MISC_MODE_MODULE_UID:
						Block.GetVal(ref Value);
						// This goes through the property setter, so _ModeModuleSet becomes true
						// and the UID is written back later.
						this.ModeModuleUid = new Uid(Value);
						break;
					case Definitions.FT_MISC_MUATION_SIGNAL:
						Block.GetVal(ref Time);
						// Any nonzero value reads as true, for example 2 becomes true and is
						// written back as 1.
						this.MutationSignalisation = (Time > 0);
						break;
					case Definitions.FT_MISC_TWIN_TIME_TERMINAL_MODE:
                        Block.GetVal(ref Time);
                        // As with mutation signalling, any nonzero value maps to On.
                        if (Time == 0)
                        {
                            _TwinTimeTerminalEnabled = State.Off;                            
                        }
                        else
                        {
                            _TwinTimeTerminalEnabled = State.On;
                        }
						break;
                }
			}
		}
	}
	/// <summary>
	/// Decodes a device status report into a FileStatus.
	/// </summary>
	internal class BlockActStatus : BlockBase
	{
		private FileStatus _FileStatus;

		public FileStatus Status => this._FileStatus;
		public BlockActStatus(byte[] data) : base(Definitions.FT_ACT_STATUS, data)
		{
			this.StreamToProperties();			
		}
		protected override void StreamToProperties()
		{
			base.StreamToProperties();
			// A fresh FileStatus is built on each parse, so fields whose tags are absent keep
			// FileStatus defaults.
			this._FileStatus = new FileStatus();
			byte[] Values = null;
			ushort Value16 = 0;
			uint Value32 = 0;
			int IdxData;
			foreach (BlockElement SubBlock in _BlockElementList)
			{
				switch (SubBlock.Tag)
				{
					case Definitions.FT_DNLD_STATUS:
						SubBlock.GetVal(ref Value16);
						_FileStatus.Status = (Definitions.enumDNLD_STATUS)Value16;
						break;
					case Definitions.FT_DNLD_MESSAGE:
						SubBlock.GetVal(ref Value16);
						_FileStatus.Message = (Definitions.enumDNLD_MESSAGE)Value16;
						break;
					case Definitions.FT_DNLD_MESSAGE_INFO:
						SubBlock.GetVal(ref Values);
						_FileStatus.ErrorInfo = Values;
						break;
					case Definitions.FT_DNLD_TIMESTAMP:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						// Layout is a 2-byte year, then one byte each for month, day, hour, minute
						// and second. An impossible date, such as month 13, makes the constructor
						// throw, and the catch stores DateTime.MinValue.
						int Year = SystemLib.ArrayToUShort(Values, ref IdxData);
						int Month = SystemLib.ArrayToByte(Values, ref IdxData);
						int Day = SystemLib.ArrayToByte(Values, ref IdxData);
						int Hour = SystemLib.ArrayToByte(Values, ref IdxData);
						int Minute = SystemLib.ArrayToByte(Values, ref IdxData);
						int Second = SystemLib.ArrayToByte(Values, ref IdxData);
						try
						{
							this._FileStatus.Timestamp = new DateTime(Year, Month, Day, Hour, Minute, Second);
						}
						catch
						{
							this._FileStatus.Timestamp = DateTime.MinValue;
						}

						break;
					case Definitions.FT_DNLD_BATTERY:
						SubBlock.GetVal(ref Value16);
						_FileStatus.Battery = Value16;
						break;
					case Definitions.FT_DNLD_DEVICE_ID:
						SubBlock.GetVal(ref Value16);
						// The low byte is the device id and the high byte the version, so 0x0312
						// gives device 0x12 and version 3.
						_FileStatus.DeviceId = (DeviceId)(Value16 & 0xFF);
						_FileStatus.Version = Value16 / 256;
						break;
					case Definitions.FT_DNLD_INFO_DATA:
						SubBlock.GetVal(ref Value16);
						_FileStatus.InfoField = (FileStatus.FirmwareFeatures)Value16;
						break;
					case Definitions.FT_DNLD_SERIAL:
						SubBlock.GetVal(ref Value32);
						_FileStatus.SerialNumber = Value32;
						break;
					case Definitions.FT_DNLD_LAST_CLOCK_SET:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						// Layout is a 2-byte year, then month and day bytes, with time set to
						// midnight. Here an invalid date yields null rather than MinValue.
						int LastClockSetYear = SystemLib.ArrayToUShort(Values, ref IdxData);
						int LastClockSetMonth = SystemLib.ArrayToByte(Values, ref IdxData);
						int LastClockSetDay = SystemLib.ArrayToByte(Values, ref IdxData);
						try
						{
							_FileStatus.LastClockSet = new DateTime(LastClockSetYear, LastClockSetMonth, LastClockSetDay, 0, 0, 0);
						}
						catch
						{
							_FileStatus.LastClockSet = null;
						}
						break;
					case Definitions.FT_DNLD_LAST_PROGRAMMER_LOGIN:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						int LastSetYear = SystemLib.ArrayToUShort(Values, ref IdxData);
						int LastSetMonth = SystemLib.ArrayToByte(Values, ref IdxData);
						int LastSetDay = SystemLib.ArrayToByte(Values, ref IdxData);
						try
						{
							_FileStatus.LastProgrammerLogin = new DateTime(LastSetYear, LastSetMonth, LastSetDay, 0, 0, 0);
						}
						catch
						{
							_FileStatus.LastProgrammerLogin = null;
						}
						break;
					case Definitions.FT_DNLD_VERSION:
						SubBlock.GetVal(ref Values);
						// Both bytes are BCD, with Values[1] the major part and Values[0] the
						// minor part. For example, Values[0] = 0x15 and Values[1] = 0x02 give
						// version 2.15.
						_FileStatus.FirmwareVersion = new Version(SystemLib.BCD2Dec(Values[1]), SystemLib.BCD2Dec(Values[0]));
						break;
					case Definitions.FT_DNLD_INFO_MASTER:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						// The count comes first, then the capacity, each as a ushort; the user
						// case below reads the same layout.
						ushort deviceCount = SystemLib.ArrayToUShort(Values, ref IdxData);
						ushort deviceCapacity = SystemLib.ArrayToUShort(Values, ref IdxData);
						_FileStatus.MasterCapacity = deviceCapacity;
						_FileStatus.MasterNb = deviceCount;
						break;
					case Definitions.FT_DNLD_INFO_USER:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						deviceCount = SystemLib.ArrayToUShort(Values, ref IdxData);
						deviceCapacity = SystemLib.ArrayToUShort(Values, ref IdxData);
						_FileStatus.UserCapacity = deviceCapacity;
						_FileStatus.UserNb = deviceCount;
						break;
					case Definitions.FT_DNLD_UID:
						SubBlock.GetVal(ref Values);
						IdxData = 0;
						// Only a 4-byte UID is decoded. Any other length is logged and ActuatorUID
						// keeps its previous value.
						if (Values.Length == 4) 
						{
							_FileStatus.ActuatorUID = new Uid(SystemLib.ArrayToUInt(Values, ref IdxData));
						}
						else
						{
							SystemDebugLog.WriteLine("Actuator UID length not supported: " + Values.Length);
						}

						break;

					default:
						// Unknown tags are read and then logged in hex, for example tag 26 appears
						// as "1A".
						SubBlock.GetVal(ref Values);
						SystemDebugLog.WriteLine("Not supported Field in BlockActStatus: " + SubBlock.Tag.ToString("X"));
						break;
				}
			}
		}
	}
}
