namespace Symelor.Garlenor.SmartCom.NamespaceExtension
{
using System;
using System.Collections.Generic;
using Symelor.Garlenor.SmartCom.Data;

/// <summary>
/// One entry of the shell tree: a key plan folder (with the Guids of its files in SubList) or
/// one file of a key plan. Timestamp is the CF timestamp the file list was read at.
/// </summary>
public class EntryData
{
	/// <summary>
	/// The value is also the icon index of the entry.
	/// </summary>
	public enum DataType
	{
		Unknown,
		FirstType,
		ConfigurationElolegic,
		ConfigurationElostar,
		TracebackElolegic,
		TracebackElostar,
		ConfigurationCardLink
	}

	private string _Name;
	private FolderAttributes _Attributes;
	private List<Guid> _SubList;
	private uint _Timestamp;
	private DataType _Type;
	private PDFileInfo _FileInfo;

	/// <summary>
	/// A key plan folder.
	/// </summary>
	public EntryData(string name, FolderAttributes attributes, List<Guid> subList)
		: this(name, attributes, subList, DataType.FirstType, null)
	{
	}

	public EntryData(string name, FolderAttributes attributes, List<Guid> subList, DataType type, PDFileInfo fileInfo)
	{
		_Name = name;
		_Attributes = attributes;
		_SubList = subList;
		_Type = type;
		_FileInfo = fileInfo;
	}

	public string Name { get { return _Name; } }

	public FolderAttributes Attributes { get { return _Attributes; } }

	public List<Guid> SubList
	{
		get { return _SubList; }
		set { _SubList = value; }
	}

	public uint Timestamp
	{
		get { return _Timestamp; }
		set { _Timestamp = value; }
	}

	public DataType Type { get { return _Type; } }

	/// <summary>
	/// The file behind a file entry, for UploadFile; null for a key plan.
	/// </summary>
	public PDFileInfo FileInfo { get { return _FileInfo; } }
}
}
