#region Using defines
using System;
using System.Collections;
using System.Collections.Generic;
#endregion

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// This class represents the keyplan information
    /// </summary>
    public class PDKeyplanInfo
    {
        #region "Member variables"
        
        string  _Keyplan;

        string _Designation;
       
        string _Directory;

        #endregion

		#region "Constants"
		public static readonly string DefaultKeyplanName = "DEFAULT";
		#endregion

		#region "Properties"
		/// <summary>
		/// Keyplan of this struct
		/// </summary>
		public string Keyplan
		{
			get { return _Keyplan; }
			set { _Keyplan = value; }
		}
		/// <summary>
		/// Designation of this struct
		/// </summary>
		public string Designation
		{
			set { _Designation = value; }
			get { return _Designation; }
		}

		public string Directory
		{
			set { _Directory = value; }
			get { return _Directory; }
		}
		#endregion
		#region "Construction"
		/// <summary>
		/// Default constructor
		/// </summary>
		public PDKeyplanInfo()
		{
			// Set to default
			_Keyplan = "";
			_Designation = "";
			_Directory = "";
		}
		/// <summary>
		/// Directory stays null with this constructor.
		/// </summary>
		public PDKeyplanInfo(string keyplan, string designation)
		{
			this._Keyplan = keyplan;
			this._Designation = designation;
		}
		public PDKeyplanInfo(string keyplan, string designation, string directory)
		{
			this._Keyplan = keyplan;
			this._Designation = designation;
			this._Directory = directory;
		}
		#endregion

		#region "Overridden methods"
		/// <summary>
		/// Used in the combo box to display the keyplans
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// A null designation throws inside the try and shows as "Keyplan". An empty
			// designation shows the keyplan name.
			try
			{
				if (_Designation.Length > 0)
				{
					return _Designation;
				}
				else
				{
					return _Keyplan;
				}
			}
			catch
			{
				return "Keyplan";
			}
		}
		#endregion
	}
	/// <summary>
	/// Represents a strongly typed collection of <see cref="PDKeyplanInfo"/> objects.
	/// </summary>
	public class PdKeyplanInfoCollection : System.Collections.CollectionBase
	{
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="PdKeyplanInfoCollection"/> class.
		/// </summary>
		public PdKeyplanInfoCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdKeyplanInfoCollection"/> class, 
		/// which has the specified initial capacity.
		/// </summary>
		/// <param name="capacity"> The number of elements that the new <see cref="PdKeyplanInfoCollection"/> 
		/// is initially capable of storing. </param>
		public PdKeyplanInfoCollection(int capacity)
		{
			// This only presizes the list; the collection starts empty.
			InnerList.Capacity = capacity;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Adds an PDKeyplanInfo to the end of the collection.
		/// </summary>
		public void Add(PDKeyplanInfo info)
		{
			InnerList.Add(info);
		}
		/// <summary>
		/// Removes the specified PDKeyplanInfo.
		/// </summary>
		public void Remove(PDKeyplanInfo info)
		{
			InnerList.Remove(info);
		}
		/// <summary>
		/// Gets or sets the PDKeyplanInfo at the given index in this collection.
		/// </summary>
		public PDKeyplanInfo this[int index]
		{
			get { return (PDKeyplanInfo)InnerList[index]; }
			set { InnerList[index] = value; }
		}
		/// <summary>
		/// Copies the entire <see cref="PdKeyplanInfoCollection"/> collection to a one-dimensional
		/// <see cref="Array"/> instance beginning at the specified index of the target array.
		/// </summary>
		public void CopyTo(PDKeyplanInfo[] infos, int startIndex)
		{
			InnerList.CopyTo(infos, startIndex);
		}
		/// <summary>
		/// Determines whether a given PDKeyplanInfo is in the collection.
		/// </summary>
		public bool Contains(PDKeyplanInfo info)
		{
			// PDKeyplanInfo does not override Equals, so Contains and Remove match by reference,
			// not by keyplan name.
			return InnerList.Contains(info);
		}
		/// <summary>
		/// Sorts the collection using the standard sort algorithm.
		/// </summary>
		public void Sort()
		{
			InnerList.Sort(new KeyplanComparer());
		}

		/// <summary>
		/// Orders PDKeyplanInfo objects by their keyplan name.
		/// </summary>
		private class KeyplanComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				PDKeyplanInfo a = x as PDKeyplanInfo;
				PDKeyplanInfo b = y as PDKeyplanInfo;
				return string.Compare(a == null ? null : a.Keyplan, b == null ? null : b.Keyplan, StringComparison.Ordinal);
			}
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
