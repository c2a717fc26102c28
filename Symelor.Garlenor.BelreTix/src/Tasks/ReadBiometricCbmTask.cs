/*
 * Reads a biometric segment from the selected transponder in two steps: a CRC check over the
 * segment's CRC blocks, then a full read of the segment. The constructor looks up the first
 * matching BiometricSegment in the card configuration and queues the check. AnalyzeTaskData queues
 * the read only after a non-null check result, and ends with the raw bytes as the result. When no
 * segment matches, no sub-task is queued.
 */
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
	public class ReadBiometricCbmTask : MultiTask<List<byte>>
	{
		/// <summary>
		/// Later code casts this to DataAndLegicAccessBaseSegmentType to get its CRC type, CRC
		/// flags and CRC address.
		/// </summary>
		private BaseSegmentType _FoundSegment;
		private List<ushort> _CrcAddressList;
		private Media _Media;
		private uint? _Offset;
		private ushort? _UserKey;

		public ReadBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration) : this(media, legicCardConfiguration, null)
		{
		}

		public ReadBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp) : this(media, legicCardConfiguration, stamp, null, null)
		{
		}

		public ReadBiometricCbmTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
		{
			_FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<BiometricSegment>(legicCardConfiguration, stamp, offset);
			_Media = media;
			_Offset = offset;
			if (_FoundSegment != null)
			{
				_UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
				// MIM256 media get eleven CRC positions and UID-based CRCs over 32-byte blocks.
				// Other media get two positions and use the segment's own CRC type over 173-byte
				// blocks.
				if (media.Technology == MediaTechnology.MIM256)
				{
					_CrcAddressList = new List<ushort>() { 34, 67, 100, 133, 166, 199, 232, 265, 298, 331, 364 };
					// The first checked block starts at offset + first CRC address - 32. With no
					// offset that is 0 + 34 - 32 = 2, so 32 bytes are checked from address 2.
					AddTask(new ReadAndCheckCrcTask(_Media.SelectedTransponder, _FoundSegment.StampData, CrcType.UIDbased, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList, (ushort)(_Offset.GetValueOrDefault() + _CrcAddressList.ElementAt(0) - 32), 32, _UserKey));
				}
				else
				{
					_CrcAddressList = new List<ushort>() { 175, 350 };
					// This is the same rule with a 173-byte block: 0 + 175 - 173 = 2 when no
					// offset is given.
					AddTask(new ReadAndCheckCrcTask(_Media.SelectedTransponder, _FoundSegment.StampData, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, _CrcAddressList, (ushort)(_Offset.GetValueOrDefault() + _CrcAddressList.ElementAt(0) - 173), 173, _UserKey));
				}
			}
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			if (executedTask is ReadAndCheckCrcTask)
			{
				if ((executedTask as ReadAndCheckCrcTask).TaskResultValue != null)
				{
					// The full read starts at the segment offset, or at 0 when none was given, and
					// uses the segment's CRC type, flags and CRC address.
					AddTask(new ReadTask(_Media.SelectedTransponder, _FoundSegment.StampData, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, (ushort)_Offset.GetValueOrDefault(), null, _UserKey));
				}
				else
				{
					return AnalyzeFeedback.TaskExecutionStop;
				}
			}
			else if (executedTask is ReadTask)
			{
				List<byte> data = (executedTask as ReadTask).TaskResultValue;
				if (data != null)
				{
					BiometricCbm cbmData;
					// The bytes are parsed as a BiometricCbm for the transponder technology. The
					// raw list becomes the result whether or not parsing succeeds.
					if (BiometricCbm.TryDeserialize(data.ToArray(), _Media.SelectedTransponder.Technology, out cbmData) != DeserializeInfo.Ok)
					{
						cbmData = null;
					}

					this.TaskResultValue = data;
					return AnalyzeFeedback.TaskFinish;
				}
				// A null read result stops execution without setting a result.
				return AnalyzeFeedback.TaskExecutionStop;
			}

			return base.AnalyzeTaskData(executedTask);
		}
	}
}
