/*
 * Sends a firmware image to the reader as a chain of commands: superuser mode, start of software
 * download at the chosen baud rate, 128-byte data packages in order, then a reset. Each
 * constructor loads the image from memory, from a raw file or from the first-found-last-kept .bin
 * entry of a zip, and queues the first command. AnalyzeCommandData then adds each next command
 * only after the previous reply is checked, so replies drive the order. _FirmwareDataIndex is the
 * cursor GetNextPackage advances. The result is true only when the reset answers with
 * AnswerFromReset.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;
using System.Threading;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
	public class FirmwareDownloadTask : Task<bool>
	{
		private readonly int _PackageSize = 128;
		private Baudrate _Baudrate;
		private int _FirmwareDataIndex;
		private List<byte> _FirmwareData;

		public override int EffectiveSteps
		{
			get { return EstimatedSteps; }
		}
		/// <summary>
		/// Counts one step per package, with a partial last package rounded up, plus three for
		/// superuser mode, download start and reset; 300 bytes gives 2 full packages plus one of 44
		/// bytes, so 3 + 3 = 6 steps.
		/// </summary>
		public override int EstimatedSteps
		{
			get
			{
				if (_FirmwareData != null && _FirmwareData.Count > 0)
				{
					var result = _FirmwareData.Count / _PackageSize;
					if ((_FirmwareData.Count % _PackageSize) != 0)
					{
						result++;
					}
					result += 3;
					return result;
				}
				else
				{
					// With no firmware data loaded the base estimate is used.
					return base.EstimatedSteps;
				}
			}
		}


		/// <summary>
		/// If the file is missing or a zip holds no non-empty .bin entry, InitializeTask is not
		/// called, so this class adds no command and _FirmwareData stays null.
		/// </summary>
		public FirmwareDownloadTask(Baudrate baudrate, string fileName) : base()
		{
			if (System.IO.File.Exists(fileName))
			{
				byte[] data = null;

				if (fileName.EndsWith(".zip", System.StringComparison.InvariantCultureIgnoreCase))
				{
					using (var zipArchive = new System.IO.Compression.ZipArchive(System.IO.File.OpenRead(fileName)))
					{
						// Every non-empty .bin entry overwrites data, so with several entries the
						// last one in the archive is used.
						foreach (var entry in zipArchive.Entries)
						{
							if (entry.Name.EndsWith(".bin", System.StringComparison.InvariantCultureIgnoreCase) && entry.Length > 0)
							{
								data = new byte[entry.Length];
								using (var entryStream = entry.Open())
								{
									int offset = 0;
									int read;
									// Stream.Read may return fewer bytes than asked for, so
									// reading loops until the buffer is full or the entry stream
									// ends.
									while (offset < data.Length && (read = entryStream.Read(data, offset, data.Length - offset)) > 0)
									{
										offset += read;
									}
								}
							}
						}
					}
				}
				else
				{
					using (var reader = new System.IO.BinaryReader(System.IO.File.OpenRead(fileName)))
					{
						data = reader.ReadBytes((int)(new System.IO.FileInfo(fileName).Length));
					}
				}

				if (data != null)
				{
					InitializeTask(baudrate, new List<byte>(data));
				}
			}
		}
		public FirmwareDownloadTask(Baudrate baudrate, byte[] firmwareData) : this(baudrate, new List<byte>(firmwareData)) { }
		public FirmwareDownloadTask(Baudrate baudrate, List<byte> firmwareData) : base()
		{
			InitializeTask(baudrate, firmwareData);
		}

		protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
		{
            if (executedCommand is SuperuserModeCommand)
            {
                // A status on the superuser reply ends the task; without one the download start
                // follows.
                if ((executedCommand as SuperuserModeCommand).Status != null)
                {
                    return AnalyzeFeedback.TaskFinished;
                }
                else
                {
                    AddCommand(new StartSwdlCommand(_Baudrate));
                }
            }
            else if (executedCommand is StartSwdlCommand)
            {
                // A start reply other than Ok ends the task; on Ok the first package is sent after
                // a 500 ms pause that blocks the calling thread.
                if ((executedCommand as StartSwdlCommand).Status != null)
                {
                    return AnalyzeFeedback.TaskFinished;
                }
                else if ((executedCommand as StartSwdlCommand).Result.StartSwdlState == StartSwdlState.Ok)
                {
                    Thread.Sleep(500);
                    AddCommand(new DataSwdlCommand(GetNextPackage()));
                }
                else
                {
                    return AnalyzeFeedback.TaskFinished;
                }
            }
            else if (executedCommand is DataSwdlCommand)
            {
                if ((executedCommand as DataSwdlCommand).Status != null)
                {
                    return AnalyzeFeedback.TaskFinished;
                }

                DataSwdlState dataSwdlState = (executedCommand as DataSwdlCommand).Result;
                // The device reports DownloadFinished when it has all data, which triggers the
                // reset; Ok asks for the next package; any other state ends the task
                // unsuccessfully.
                if (dataSwdlState == DataSwdlState.DownloadFinished)
                {
                    AddCommand(new ResetCommand());
                }
                else if (dataSwdlState == DataSwdlState.Ok)
                {
                    AddCommand(new DataSwdlCommand(GetNextPackage()));
                }
                else
                {
                    return AnalyzeFeedback.TaskFinished;
                }
            }
			else if (executedCommand is ResetCommand)
			{
                Status status = (executedCommand as ResetCommand).Result;
				// Only a reset reply whose SmState is AnswerFromReset sets the result to true.
				if (status != null && status.SmState == SmState.AnswerFromReset)
				{
					TaskResultValue = true;
					return AnalyzeFeedback.TaskSuccessful;
				}
				return AnalyzeFeedback.TaskFinished;
			}

			return base.AnalyzeCommandData(executedCommand);
		}

		private void InitializeTask(Baudrate baudrate, List<byte> firmwareData)
		{
			_Baudrate = baudrate;
			_FirmwareData = firmwareData;
            AddCommand(new SuperuserModeCommand());
		}

		/// <summary>
		/// Returns a full 128-byte package while enough data remains, otherwise the remainder; 300
		/// bytes yields ranges 0–127, 128–255 and 256–299, and a further call returns an empty
		/// list.
		/// </summary>
		private List<byte> GetNextPackage()
		{
			List<byte> data = null;

			if (_FirmwareData.Count >= _FirmwareDataIndex + _PackageSize)
			{
				data = _FirmwareData.GetRange(_FirmwareDataIndex, _PackageSize);
				_FirmwareDataIndex += _PackageSize;
			}
			else
			{
				data = _FirmwareData.GetRange(_FirmwareDataIndex, _FirmwareData.Count - _FirmwareDataIndex);
				_FirmwareDataIndex += _FirmwareData.Count - _FirmwareDataIndex;
			}

			return data;
		}

	}
}
