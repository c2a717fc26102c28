/*
 * Writes biometric data into a biometric segment on the selected transponder, then computes the
 * segment's CRCs one block at a time. The constructor picks the CRC positions for the media
 * technology and queues a HasSegmentTask for the first matching BiometricSegment. If the segment
 * exists, a WriteTask runs, followed by a chain of MakeCrcTask steps; each step is queued by the
 * previous one and counted in _CrcCounter. If the segment is missing, an AddSegmentTask creates it
 * filled with the data, unless only writing was requested. A failing step stores its state enum as
 * the result and stops.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using System.Linq;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.BelreTix.Tasks
{
	public class WriteBiometricCbmTask : MultiTask<Enum>
	{
		/// <summary>
		/// When this is true, a missing segment stops the task instead of creating it.
		/// </summary>
		private bool _DoOnlyWriteTask;
		private BaseSegmentType _FoundSegment;
		private Media _Media;
		private List<byte> _Biometric;
		private ushort? _UserKey;
		private uint? _Offset;
		private int _TemplateSize;
		private ushort _ThresholdOffset;
		private ushort _CrcLength;
		private List<ushort> _CrcAddressList;
		/// <summary>
		/// This is the index into _CrcAddressList of the next CRC to make. It starts at 0 and rises
		/// after each MakeCrcTask is queued, so it always equals the number queued so far.
		/// </summary>
		private int _CrcCounter;

		public WriteBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> biometric) : this(media, legicCardConfiguration, null, biometric)
		{
		}

		public WriteBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, List<byte> biometric) : this(media, legicCardConfiguration, stamp, biometric, false)
		{
		}

		public WriteBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, List<byte> biometric, bool doOnlyWriteTask) : this(media, legicCardConfiguration, stamp, null, biometric, doOnlyWriteTask, null)
		{
		}

		public WriteBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, List<byte> biometric, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
		{
			_DoOnlyWriteTask = doOnlyWriteTask;
			_Biometric = biometric;
			_Media = media;
			_Offset = offset;

			// MIM256 media use eleven CRC positions of one byte each. Other media use two
			// positions of two bytes each.
			if (media.Technology == MediaTechnology.MIM256)
			{
				_CrcAddressList = new List<ushort>() { 34, 67, 100, 133, 166, 199, 232, 265, 298, 331, 364 };
				_CrcLength = 1;
			}
			else
			{
				_CrcAddressList = new List<ushort>() { 175, 350 };
				_CrcLength = 2;
			}

			_FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<BiometricSegment>(legicCardConfiguration, stamp, offset);
			// Without a matching segment no sub-task is queued.
			if (_FoundSegment != null)
			{
				_UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);

				AddTask(new HasSegmentTask<BiometricSegment>(media, legicCardConfiguration, _FoundSegment));
			}
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			// These values are set on every call. Their sum of 175 bytes is the range of the first
			// non-MIM CRC.
			_TemplateSize = 173;
			_ThresholdOffset = 2;
			if (executedTask is HasSegmentTask<BiometricSegment>)
			{
				if ((executedTask as HasSegmentTask<BiometricSegment>).TaskResultValue)
				{
					// For an existing segment, the data is written at the offset (0 when null)
					// with the segment's CRC type and CRC address.
					AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData, _Biometric, (ushort)_Offset.GetValueOrDefault(), ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, _UserKey));
				}
				else
				{
					if (!_DoOnlyWriteTask)
					{
						// For a missing segment, it is created already holding the data. Success
						// then finishes the task directly, with no MakeCrcTask steps.
						AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, _Biometric, _UserKey));
					}
					else
					{
						return AnalyzeFeedback.TaskExecutionStop;
					}
				}
			}
			else if (executedTask is WriteTask)
			{
				WriteState result = (executedTask as WriteTask).TaskResultValue;
				// A failed batch or a non-Ok write state stops the task, with the write state as
				// the result.
				if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.OK || result != WriteState.Ok)
				{
					TaskResultValue = (Enum)result;
					return AnalyzeFeedback.TaskExecutionStop;
				}
				if (_Media.Technology == MediaTechnology.MIM256)
				{
					// The first MIM256 CRC goes to address 34 and covers 32 bytes starting at 2 +
					// 0 * 32 = 2.
					AddTask(new MakeCrcTask(CrcType.UIDbased, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList.ElementAt(_CrcCounter), (ushort)(2 + (_CrcCounter * 32)), 32));
				}
				else
				{
					// The first CCITT CRC goes to address 175 and covers 2 + 173 = 175 bytes
					// starting at 0.
					AddTask(new MakeCrcTask(CrcType.CCITT, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList.ElementAt(_CrcCounter), 0, (ushort)(_ThresholdOffset + _TemplateSize)));
				}

				_CrcCounter++;
			}
			else if (executedTask is AddSegmentTask)
			{
				AddSegmentState result = (executedTask as AddSegmentTask).TaskResultValue;
				if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.OK || result != AddSegmentState.Ok)
				{
					TaskResultValue = (Enum)result;
					return AnalyzeFeedback.TaskExecutionStop;
				}
				return AnalyzeFeedback.TaskFinish;
			}
			else if (executedTask is MakeCrcTask)
			{
				CrcState result = (executedTask as MakeCrcTask).TaskResultValue;
				// After the increment, _CrcCounter equals the number of CRCs queued. It reaches
				// the list count only once the last one has run: at 11 for MIM256, at 2 otherwise.
				if (_CrcCounter == _CrcAddressList.Count())
				{
					if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.OK || result != CrcState.Ok)
					{
						TaskResultValue = (Enum)result;
						return AnalyzeFeedback.TaskExecutionStop;
					}
					return AnalyzeFeedback.TaskFinish;
				}
				else if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.OK || result != CrcState.Ok)
				{
					TaskResultValue = (Enum)result;
					return AnalyzeFeedback.TaskExecutionStop;
				}
				else
				{
					if (_Media.Technology == MediaTechnology.MIM256)
					{
						// Each later MIM256 block ends at its CRC. For counter 1 that is address
						// 67, covering 32 bytes from 67 - 32 = 35.
						AddTask(new MakeCrcTask(CrcType.UIDbased, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList.ElementAt(_CrcCounter), (ushort)(_CrcAddressList.ElementAt(_CrcCounter) - 32), 32));
					}
					else
					{
						// The second CCITT CRC goes to address 350 and covers 173 bytes starting
						// at 2 + 173 + 2 = 177.
						AddTask(new MakeCrcTask(CrcType.CCITT, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList.ElementAt(_CrcCounter), (ushort)(_ThresholdOffset + _TemplateSize + _CrcLength), _TemplateSize));
					}

					_CrcCounter++;
				}
			}
			// Branches that have just queued a further sub-task fall through to the base handling.
			return base.AnalyzeTaskData(executedTask);
		}
	}
}
