/*
 * Identifies one transponder by selecting it and then walking its segments, filling a Transponder
 * with UID, technology, segment type and media type. SelectTxpCommand runs first; a Legic answer
 * adds a SearchSegmentCommand. Each segment found either asks for the next segment or adds a
 * GetTxpInfoCommand whose stamp data builds a search for a matching card master segment. The media
 * type set on one segment steers how later segments are read, and AmountOfTransponder decides
 * whether a lone ScC card ends as undefined. The select EventState is kept for callers.
 */
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
	public class ScanMediaTask : Task<Transponder>
	{
		/// <summary>
		/// Number of transponders in the field as passed by the caller, 1 by default; only compared
		/// against 1 when a ScC card meets a non-master segment.
		/// </summary>
		public int AmountOfTransponder { get; private set; }
		public EventState SelectTxpCommandEventState { get; private set; }

		public ScanMediaTask(TxpRfStandard txpRfStandard, DTO.UID uid) : this(txpRfStandard, uid, 1) { }
		public ScanMediaTask(TxpRfStandard txpRfStandard, DTO.UID uid, int amountOfTransponder) : base()
		{
			AmountOfTransponder = amountOfTransponder;
			SelectTxpCommandEventState = EventState.Ok;
			AddCommand(new SelectTxpCommand(txpRfStandard, uid));
		}


		protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
		{
			if (executedCommand is SelectTxpCommand)
			{
				SelectTxpCommand cmd = executedCommand as SelectTxpCommand;

				// A status ends the task only when SmState is not Ok and StatusState is neither
				// Ok, Launching nor BusyLaunching, so launching status still lets the answer be
				// read.
				if (cmd.Status != null &&
					(executedCommand as SelectTxpCommand).Status.SmState != SmState.Ok &&
					(executedCommand as SelectTxpCommand).Status.StatusState != StatusState.Ok &&
					(executedCommand as SelectTxpCommand).Status.StatusState != StatusState.Launching &&
					(executedCommand as SelectTxpCommand).Status.StatusState != StatusState.BusyLaunching)
				{
					return AnalyzeFeedback.TaskFinished;
				}

				TxpSelectionAnswer selectCommandResponse = cmd.Result;
				if (selectCommandResponse == null)
				{
					return AnalyzeFeedback.TaskFinished;
				}
				SelectTxpCommandEventState = selectCommandResponse.EventState;
				TaskResultValue = new Transponder();
				TaskResultValue.Type = MediaType.UndefinedTransponder;

				// ISO 14443A UIDs are stored byte-reversed, so 01 02 03 04 becomes 04 03 02 01.
				if(cmd.TxpRfStandard == TxpRfStandard.Iso14443A)
                {
					TaskResultValue.Uid = new DTO.UID(cmd.UID.Value.Reverse().ToArray());
					
                }
				else
                {
					TaskResultValue.Uid = cmd.UID;
				}

				switch (selectCommandResponse.TxpState)
				{
					case TxpState.Ok:
						// For MIM/IMS or undefined file systems the UID is rebuilt from the
						// command's original UID with bytes 1 and 3 swapped, so 01 02 03 04
						// becomes 01 04 03 02; this needs at least four UID bytes.
						if (selectCommandResponse.FileSystemVersion == FileSystemVersion.MIM_IMS || selectCommandResponse.FileSystemVersion == FileSystemVersion.Undefined)
						{
							byte uidByte1 = cmd.UID.Value[1];
							byte uidByte3 = cmd.UID.Value[3];
							byte[] sortedUid = new byte[4]
							{
								cmd.UID.Value[0],
								uidByte3,
								cmd.UID.Value[2],
								uidByte1
							};
							TaskResultValue.Uid = new DTO.UID(sortedUid);
							TaskResultValue.Technology = MediaTechnology.Legic;
                        }
						else if (selectCommandResponse.FileSystemVersion == FileSystemVersion.ATC_AFS || selectCommandResponse.FileSystemVersion == FileSystemVersion.ATC)
                        {
							// Both RF standards yield Legic4k; any other standard leaves the
							// technology unset.
							if (cmd.TxpRfStandard == TxpRfStandard.Iso14443A)
                            {
								TaskResultValue.Technology = MediaTechnology.Legic4k;
							}
                            else if (cmd.TxpRfStandard == TxpRfStandard.Iso15693)
                            {
								TaskResultValue.Technology = MediaTechnology.Legic4k;
							}
                        }
						// The segment walk starts with segment 1 of any type, addressed by the UID
						// just stored.
						AddCommand(new SearchSegmentCommand((byte)1, LegicSegmentType.UndefinedSegment, new StandardSegmentData(), TaskResultValue.Uid));
						break;
					// Without a usable Legic answer, technology is taken from the RF standard and
					// no further command is added, so the scan ends with only UID and technology.
					case TxpState.TxpInconsistent:
					case TxpState.TxpNotFound:
					case TxpState.Error:
						if (cmd.TxpRfStandard == TxpRfStandard.Iso14443A)
                        {
							TaskResultValue.Technology = MediaTechnology.Iso14443A;
						}
                        else if (cmd.TxpRfStandard == TxpRfStandard.Iso15693)
						{
							TaskResultValue.Technology = MediaTechnology.Iso15693;
						}
                        else
                        {
							TaskResultValue.Technology = MediaTechnology.Undefined;
						}
						break;
					// Any other transponder state ends the task.
					default:
						return AnalyzeFeedback.TaskFinished;
				}

			}
			else if (executedCommand is SearchSegmentCommand)
			{
				// Same status rule as for the select reply.
				if (
					(executedCommand as SearchSegmentCommand).Status != null
					&& (executedCommand as SearchSegmentCommand).Status.SmState != SmState.Ok
					&& (executedCommand as SearchSegmentCommand).Status.StatusState != StatusState.Ok
					&& (executedCommand as SearchSegmentCommand).Status.StatusState != StatusState.Launching
					&& (executedCommand as SearchSegmentCommand).Status.StatusState != StatusState.BusyLaunching
				)
				{
					return AnalyzeFeedback.TaskFinished;
				}

				Segment segment = (executedCommand as SearchSegmentCommand).Result;
				if (segment == null)
				{
					return AnalyzeFeedback.TaskFinished;
				}
				// Once classified ScC1 or ScC2, a card master segment keeps the walk going; any
				// other segment with a single transponder in the field resets the type to
				// undefined and ends, while with several transponders the walk continues.
				if (TaskResultValue.Type == MediaType.ScC1 || TaskResultValue.Type == MediaType.ScC2)
				{
					if (segment.SegmentType == LegicSegmentType.CardMasterSegment)
					{
						return AnalyzeFeedback.SearchNextSegment;
					}

					if (AmountOfTransponder <= 1)
					{
						TaskResultValue.Type = MediaType.UndefinedTransponder;
						return AnalyzeFeedback.TaskFinished;
					}
					return AnalyzeFeedback.SearchNextSegment;
				}

				// For a MasterCard a card master segment only marks the card as having user keys.
				if (TaskResultValue.Type == MediaType.MasterCard)
				{
					if (segment.SegmentType == LegicSegmentType.CardMasterSegment)
					{
						TaskResultValue.HasUserKeys = true;
					}
					return AnalyzeFeedback.SearchNextSegment;
				}

				// Maps the Legic segment type onto the shared SegmentType; unknown values become
				// UndefinedSegment.
				switch (segment.SegmentType)
				{
					case LegicSegmentType.UidSegment:
						TaskResultValue.SegmentType = SegmentType.UidSegment;
						break;
					case LegicSegmentType.ReadOnlySegment:
						TaskResultValue.SegmentType = SegmentType.ReadOnlySegment;
						break;
					case LegicSegmentType.WriteOnlySegment:
						TaskResultValue.SegmentType = SegmentType.WriteOnlySegment;
						break;
					case LegicSegmentType.PrivateReadOrWriteSegment:
						TaskResultValue.SegmentType = SegmentType.PrivateReadOrWriteSegment;
						break;
					case LegicSegmentType.CardMasterSegment:
						TaskResultValue.SegmentType = SegmentType.CardMasterSegment;
						break;
					case LegicSegmentType.BlankTagSegment:
						TaskResultValue.SegmentType = SegmentType.BlankTagSegment;
						break;
					default:
						TaskResultValue.SegmentType = SegmentType.UndefinedSegment;
						break;
				}

                // Not-found, card master, blank and undefined segments make a standard
                // transponder, which the function level checks below may still override.
                if (segment.SegmentState == SegmentState.SegmentNotFound || segment.SegmentType == LegicSegmentType.CardMasterSegment || segment.SegmentType == LegicSegmentType.BlankTagSegment || segment.SegmentType == LegicSegmentType.UndefinedSegment)
                {
                    TaskResultValue.Type = MediaType.StandardTransponder;
                }

                // Without a function level the segment cannot refine the media type.
                if (segment.FunctionLevel is null)
				{
					return AnalyzeFeedback.SearchNextSegment;
				}

				// Private read/write with level 1 gives ScC1, write-only with 63 gives ScC2 and
				// write-only with 1 gives MasterCard, each asking for basic segment info;
				// write-only with 2 or 3 gives MobileKey or ChallengeCard and continues the walk.
				if (segment.SegmentType == LegicSegmentType.PrivateReadOrWriteSegment && segment.FunctionLevel.Number == 1)
				{
					TaskResultValue.Type = MediaType.ScC1;
					AddCommand(new GetTxpInfoCommand(InfoType.Basic_FD));
				}
				else if (segment.SegmentType == LegicSegmentType.WriteOnlySegment && segment.FunctionLevel.Number == 63)
				{
					TaskResultValue.Type = MediaType.ScC2;
					AddCommand(new GetTxpInfoCommand(InfoType.Basic_FD));
				}
				else if (segment.SegmentType == LegicSegmentType.WriteOnlySegment && segment.FunctionLevel.Number == 1)
				{
					TaskResultValue.Type = MediaType.MasterCard;
					AddCommand(new GetTxpInfoCommand(InfoType.Basic_FD));
				}
				else if (segment.SegmentType == LegicSegmentType.WriteOnlySegment && segment.FunctionLevel.Number == 2)
				{
					TaskResultValue.Type = MediaType.MobileKey;
					return AnalyzeFeedback.SearchNextSegment;
				}
				else if (segment.SegmentType == LegicSegmentType.WriteOnlySegment && segment.FunctionLevel.Number == 3)
				{
					TaskResultValue.Type = MediaType.ChallengeCard;
					return AnalyzeFeedback.SearchNextSegment;
				}
				else
				{
					return AnalyzeFeedback.SearchNextSegment;
				}
			}
			else if (executedCommand is GetTxpInfoCommand)
			{
				if ((executedCommand as GetTxpInfoCommand).Status != null)
				{
					return AnalyzeFeedback.TaskFinished;
				}

				TxpInfoAnswer<ITxpInfo> getTxpInfoResponse = (executedCommand as GetTxpInfoCommand).Result;
				// A null info reply or a state other than Ok falls through to the base handling.
				if (getTxpInfoResponse != null && getTxpInfoResponse.GetTxpInfoState == GetTxpInfoState.Ok)
				{
					if (getTxpInfoResponse.TxpInfo is SegmentInfo segmentInfo)
					{
						if (TaskResultValue.Type == MediaType.MasterCard)
						{
							// A MasterCard whose stamp is exactly two bytes reading 1776
							// big-endian skips the card master search and continues the walk.
							if (segmentInfo.StampData.Count == 2 && segmentInfo.StampData.ToArray().ToUInt16BigEndian() == 1776)
							{
								return AnalyzeFeedback.SearchNextSegment;
							}
							// The search string is the segment's stamp followed by 241, used both
							// as search string and prime stamp length.
							List<byte> searchString = new List<byte>(segmentInfo.StampData);
							searchString.Add(241);
							AddCommand(new SearchSegmentCommand((byte)1, LegicSegmentType.CardMasterSegment, new StandardSegmentData
							{
								SearchStringLength = searchString.Count,
								StampLengthPrime = searchString.Count,
								SearchStringList = searchString
							}));
						}
						else if (TaskResultValue.Type == MediaType.ScC1 || TaskResultValue.Type == MediaType.ScC2)
						{
							// ScC cards search with the stamp followed by 240 instead.
							List<byte> searchString = new List<byte>(segmentInfo.StampData);
							searchString.Add(240);
							AddCommand(new SearchSegmentCommand((byte)1, LegicSegmentType.CardMasterSegment, new StandardSegmentData
							{
								SearchStringLength = searchString.Count,
								StampLengthPrime = searchString.Count,
								SearchStringList = searchString
							}));
						}
					}
					else
					{
						// Info of any other type ends the task.
						return AnalyzeFeedback.TaskFinished;
					}
				}
			}
			// Commands not handled here, and fall-throughs above, go to the base analysis.
			return base.AnalyzeCommandData(executedCommand);
		}
	}
}
