#region Using defines
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.DTO.Actuator;
using System.ComponentModel;
#endregion


namespace Symelor.Garlenor.SmartCom.Data
{
	/// <summary>
	/// This class represents file information
	/// </summary>
	public class PDFileInfo : IComparable
	{
		/// <summary>
		/// This selects the key CompareTo uses.
		/// </summary>
		public enum SortCriteria
		{
			Name		= 0,
			FileType	= 1,
			Keyplan		= 2,
		}

		#region "Member variables"
		/// <summary>
		/// The field is static, so one setting applies to every instance and every sort in the
		/// process.
		/// </summary>
		static private SortCriteria _SortingCriteria;
		// Implemented because binding in DataGridView does not support null types
		private bool _IsDirectory;
		private enumFILETYPE _Type;
		Nullable<UInt32> _Size;
		Nullable<UInt32> _ConfigurationHash;
		string _FatName;
		string _LogicalName;
		string _Keyplan;
		DeviceId _DeviceId;
		Media _LoginMaster;
		int _Version;
		DateTime _Changed;
		string _Operator;
		enumFILE_PROTECTION _Protection;
		enumVIRTUAL_MASTER _VirtualMaster;

		#endregion

		#region "Properties"

		public string Keyplan
		{
			set { _Keyplan = TrimString(value); }
			get { return _Keyplan; }
		}
		public int Version
		{
			set { _Version = value; }
			get { return _Version; }
		}

		static public SortCriteria SortingCriteria
		{
			set { _SortingCriteria = value; }
			get { return _SortingCriteria; }
		}

		/// <summary>
		/// Browsable(false) hides these members from bound grids and property browsers; the public
		/// read-only counterparts are the ones shown.
		/// </summary>
		[ Browsable(false)]
		public bool IsDirectory
		{
			get
			{
				return _IsDirectory;
			}
		}

		[ Browsable(false)]
		internal bool IsDirectoryInternal
		{
			set { _IsDirectory = value; }
		}

		public enumFILETYPE Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		public Nullable<UInt32> Size
		{
			get { return _Size; }
		}

		[ Browsable(false)]
		internal Nullable<UInt32> SizeInternal
		{
			set { _Size = value; }
		}
		
		public Nullable<UInt32> ConfigurationHash
		{
			get { return _ConfigurationHash; }
		}
		/// <summary>
		/// This throws InvalidOperationException when the hash is null. Values above int.MaxValue
		/// wrap to negative, so 0xFFFFFFFF gives -1.
		/// </summary>
		public int ConfigurationHashAsInt
		{
			get { return (int)_ConfigurationHash.Value; }
		}

		[ Browsable(false)]
		internal Nullable<UInt32> ConfigurationHashInternal
		{
			set { _ConfigurationHash = value; }
		}

		public DeviceId DeviceId
		{
			get { return _DeviceId; }
		}

		[ Browsable(false)]
		internal DeviceId DeviceIdInternal
		{
			get { return _DeviceId; }
			set { _DeviceId = value; }
		}

		public string FatName
		{
			get
			{
				return _FatName;
			}
		}

		[ Browsable(false)]
		internal string FatNameInternal
		{
			get { return _FatName; }
			set { _FatName = TrimString(value); }
		}

		/// <summary>
		/// Gets or sets the LogicalName property.
		/// WARNING: Using slashes is not recommended, because of problems with the path name
		/// </summary>
		public string LogicalName
		{
			get
			{
				return _LogicalName;
			}
			set
			{
				_LogicalName = TrimString(value);
			}
		}
		/// <summary>
		/// The logical name can contain the slash character (/) but FAT file-systems can not include it. So we need a
		/// name that is compatible
		/// </summary>
		public string FatCompatibleLogicalName
		{
			get
			{
				// Slashes become dashes and the extension of FatName is appended; "Door 1/2" with
				// FAT name "F001.DAT" gives "Door 1-2.DAT". A null logical name throws.
				return (_LogicalName.Replace('/', '-') + Path.GetExtension(FatName));
			}
		}

		public Media LoginMaster
		{
			get
			{
				// This never returns null. The fallback is a new unknown media object on each
				// call, so changes made to it are not kept.
				if (_LoginMaster == null)
				{
					return new Media(Media.MediaTypes.Unkown, new Uid(), Media.MediaTechnology.Unknown);
				}
				return _LoginMaster;
			}
		}
		[ Browsable(false)]
		public Media LoginMasterInternal
		{
			get
			{
				if (_LoginMaster == null)
				{
					return new Media(Media.MediaTypes.Unkown, new Uid(), Media.MediaTechnology.Unknown);
				}
				return _LoginMaster;
			}
			set { _LoginMaster = value; }
		}

		/// <summary>
		/// Any media type other than MasterA or MasterB reads as None.
		/// </summary>
		public ProgrammingMasterType LoginMasterType
		{
			get
			{
				switch (_LoginMaster == null ? Media.MediaTypes.Unkown : _LoginMaster.MediaType)
				{
					case Media.MediaTypes.MasterA:
						return ProgrammingMasterType.MasterA;
					case Media.MediaTypes.MasterB:
						return ProgrammingMasterType.MasterB;
					default:
						return ProgrammingMasterType.None;
				}
			}
			set
			{
				// The setter changes the existing media object, so one must be present. The
				// parameterised constructors create one, but the default constructor does not.
				switch (value)
				{
					case ProgrammingMasterType.MasterA:
						_LoginMaster.MediaType = Media.MediaTypes.MasterA;
						break;
					case ProgrammingMasterType.MasterB:
						_LoginMaster.MediaType = Media.MediaTypes.MasterB;
						break;
					case ProgrammingMasterType.None:
						_LoginMaster.MediaType = Media.MediaTypes.Unkown;
						break;
					default:
						throw new ArgumentException("Invalid login master type: " + value.ToString());
				}
			}
		}

		public DateTime Changed
		{
			get { return _Changed; }
		}

		public string Operator
		{
			get { return _Operator; }
		}

		public enumFILE_PROTECTION Protection
		{
			get { return _Protection; }
		}

		public enumVIRTUAL_MASTER VirtualMaster
		{
			get { return _VirtualMaster; }
		}

		[ Browsable(false)]
		public DateTime ChangedInternal
		{
			get { return _Changed; }
			set { _Changed = value; }
		}

		[ Browsable(false)]
		public string OperatorInternal
		{
			get { return _Operator; }
			set { _Operator = value; }
		}

		[ Browsable(false)]
		public enumFILE_PROTECTION ProtectionInternal
		{
			get { return _Protection; }
			set { _Protection = value; }
		}

		[ Browsable(false)]
		public enumVIRTUAL_MASTER VirtualMasterInternal
		{
			get { return _VirtualMaster; }
			set { _VirtualMaster = value; }
		}
		#endregion

		#region "Construction"
		/// <summary>
		/// Default constructor
		/// </summary>
		public PDFileInfo()
		{
		}

		/// <summary>
		/// Version stays 0 with this overload, while the overload taking a device id sets it to 1.
		/// </summary>
		public PDFileInfo(string keyplan, enumFILETYPE type, string logicalName)
		{
			_Size = null;
			_FatName = null;
			_Keyplan = keyplan;
			_Type = type;
			_LogicalName = logicalName;
			_LoginMaster = new Media();
		}

		public PDFileInfo(string keyplan, enumFILETYPE type, string logicalName, DeviceId deviceId)
		{
			_Size = null;
			_FatName = null;
			_Keyplan = keyplan;
			_Type = type;
			_LogicalName = logicalName;
			_DeviceId = deviceId;
			_Version = 1;
			_LoginMaster = new Media();
		}

		public PDFileInfo(string keyplan, enumFILETYPE type, string logicalName, DeviceId deviceId, int version)
		{
			_Size = null;
			_FatName = null;
			_Keyplan = keyplan;
			_Type = type;
			_LogicalName = logicalName;
			_DeviceId = deviceId;
			_Version = version;
			_LoginMaster = new Media();
		}
		#endregion

		#region "Sort methods"
		/// <summary>
		/// Default compare method
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// Any other criterion falls back to the logical name. The argument is cast to
			// PDFileInfo, so any other type throws InvalidCastException.
			switch (_SortingCriteria)
			{
				case SortCriteria.FileType:
					return Type.CompareTo(((PDFileInfo)obj).Type);
				case SortCriteria.Keyplan:
					return Keyplan.CompareTo(((PDFileInfo)obj).Keyplan);
				default:
					return LogicalName.CompareTo(((PDFileInfo)obj).LogicalName);
			}
		}
		#endregion

		#region "Overridden methods"

		/// <summary>
		/// This returns the logical name, which can be null.
		/// </summary>
		public override string ToString()
		{
			return this.LogicalName;
		}
		#endregion

		#region "Static methods"
		/// <summary>
		/// Only trailing NUL and space characters are removed, which matches fixed-width padded
		/// fields. Null passes through unchanged.
		/// </summary>
		protected static string TrimString(string val)
		{
			if (val == null)
			{
				return val;
			}
			char[] trim = { '\0', ' ' };
			return val.TrimEnd(trim);
		}
		#endregion
	}

	/// <summary>
	/// Represents a strongly typed collection of <see cref="PDFileInfo"/> objects.
	/// </summary>
	public class PdFileInfoCollection : CollectionBase
	{
		#region Construction
		/// <summary>
		/// Initializes a new empty instance of the <see cref="PdFileInfoCollection"/> class.
		/// </summary>
		public PdFileInfoCollection()
		{
		}
		/// <summary>
		/// Initializes a new empty instance of the <see cref="PdFileInfoCollection"/> class, containing all elements of the given list
		/// </summary>
		public PdFileInfoCollection(List<PDFileInfo> infos)
		{
			foreach (PDFileInfo info in infos)
			{
				Add(info);
			}
		}

		/// <summary>
		/// Initializes a new empty instance of the <see cref="PdFileInfoCollection"/> class, which has the specified initial capacity.
		/// </summary>
		/// <param name="capacity"> The number of elements that the new <see cref="PdFileInfoCollection"/> is initially capable of storing. </param>
		public PdFileInfoCollection(int capacity)
		{
			// This only presizes the list; the collection starts empty.
			InnerList.Capacity = capacity;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Adds an PDFileInfo to the end of the collection.
		/// </summary>
		public void Add(PDFileInfo info)
		{
			InnerList.Add(info);
		}
		/// <summary>
		/// Removes the specified PDFileInfo.
		/// </summary>
		public void Remove(PDFileInfo info)
		{
			InnerList.Remove(info);
		}
		/// <summary>
		/// Gets or sets the PDFileInfo at the given index in this collection.
		/// </summary>
		public PDFileInfo this[int index]
		{
			get { return (PDFileInfo)InnerList[index]; }
			set { InnerList[index] = value; }
		}
		/// <summary>
		/// Copies the entire <see cref="PdFileInfoCollection"/> collection to a one-dimensional
		/// <see cref="Array"/> instance beginning at the specified index of the target array.
		/// </summary>
		public void CopyTo(PDFileInfo[] holidays, int startIndex)
		{
			InnerList.CopyTo(holidays, startIndex);
		}
		/// <summary>
		/// Determines whether a given PDFileInfo is in the collection.
		/// </summary>
		public bool Contains(PDFileInfo info)
		{
			// PDFileInfo does not override Equals, so Contains and Remove match by reference.
			return InnerList.Contains(info);
		}
		/// <summary>
		/// Sorts the collection using the standard sort algorithm.
		/// </summary>
		public void Sort()
		{
			// This uses PDFileInfo.CompareTo, so the order depends on the static SortingCriteria
			// at the time of the call.
			InnerList.Sort();
		}

		/// <summary>
		/// Sorts the collection using a given IComparer.
		/// </summary>
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
		/// <summary>
		/// Sorts the collection using a given IComparer and a given sort range.
		/// </summary>
		public void Sort(int index, int count, IComparer comparer)
		{
			InnerList.Sort(index, count, comparer);
		}
		#endregion
	}
}
