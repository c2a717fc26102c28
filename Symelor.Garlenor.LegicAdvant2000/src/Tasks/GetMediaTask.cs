/*
 * Finds the transponders in the field and scans each in turn, collecting the results in a Media.
 * Steps run serially: SearchTxpTask first, then for each transponder a ScanMediaTask followed by a
 * GetStatusTask, with the next pair added only after the previous scan has been analysed.
 * _TransponderIndex tracks the transponder being scanned. _CanFinish keeps the base class from
 * treating the process as finished before the last scan is handled. The Launching event reports
 * the start of launching, the kind of tag scanned while launching, and a full launch memory.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
	public class GetMediaTask : MultiTask<Media>
	{
		private bool _CanFinish = false;
		private bool _LaunchingStarted = false;
		private List<SearchedTransponder> _Transponders;
		private int _TransponderIndex;

		public event EventHandler<LaunchingEventArgs> Launching;

		/// <summary>
		/// Until _CanFinish is set the task claims more work and never reports itself finished,
		/// since the next scan is added only inside AnalyzeTaskData.
		/// </summary>
		protected override bool HasItemsToExecute() { return _CanFinish ? base.HasItemsToExecute() : true; }
		protected override bool IsProcessFinished() { return _CanFinish ? base.IsProcessFinished() : false; }

		public GetMediaTask() : base()
		{
			ProcessType = ProcessType.Serial;
			AddTask(new SearchTxpTask());
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			if (executedTask is SearchTxpTask)
			{
				_Transponders = (executedTask as SearchTxpTask).TaskResultValue;
				// With no transponders found the task succeeds at once and no Media is created.
				if (_Transponders != null && _Transponders.Count > 0)
				{
					base.TaskResultValue = new Media();
					_TransponderIndex = 0;
					// Each scan gets the total transponder count, which ScanMediaTask uses to
					// decide whether a lone ScC card stays undefined.
					AddTask(new ScanMediaTask(_Transponders[_TransponderIndex].TxpRfStandard, _Transponders[_TransponderIndex].UID, _Transponders.Count));
					AddTask(new GetStatusTask());
				}
				else
				{
					return AnalyzeFeedback.TaskSuccessful;
				}
			}
			else if (executedTask is GetStatusTask)
			{
                // A Launching or BusyLaunching status raises Start; _LaunchingStarted is set only
                // when a handler is attached, so without handlers no tag events follow.
                if ((executedTask as GetStatusTask).TaskResultValue != null && ((executedTask as GetStatusTask).TaskResultValue.StatusState == StatusState.Launching || (executedTask as GetStatusTask).TaskResultValue.StatusState == StatusState.BusyLaunching))
                {
                    if (Launching != null)
                    {
						_LaunchingStarted = true;
                        Launching(this, new LaunchingEventArgs(LaunchingState.Start));
                    }
                }
            }
			else if (executedTask is ScanMediaTask)
			{
				Transponder media = (executedTask as ScanMediaTask).TaskResultValue;
                // The scan result is added even when it is null.
                TaskResultValue.Add(media);

                // Once launching has started, every later scan reports MasterTag for a write-only
                // segment and StandardTag for anything else, including a null result.
                if (_LaunchingStarted)
                {
                    if (media is not null && media.SegmentType == Common.Enumerations.SegmentType.WriteOnlySegment)
                    {
                        if (Launching != null)
                        {
                            Launching(this, new LaunchingEventArgs(LaunchingState.MasterTag));
                        }
                    }
                    else
                    {
                        if (Launching != null)
                        {
                            Launching(this, new LaunchingEventArgs(LaunchingState.StandardTag));
                        }
                    }
                }

				// The launch-memory-full event is raised independently of _LaunchingStarted.
				if (media is not null && media.SegmentType == Common.Enumerations.SegmentType.WriteOnlySegment &&
					(executedTask as ScanMediaTask).SelectTxpCommandEventState == EventState.LaunchMemoryFull)
				{
					if (Launching != null)
					{
						Launching(this, new LaunchingEventArgs(LaunchingState.AdvantLaunchMemoryFull));
					}				
				}

				// With 3 transponders the task finishes after the scan at index 2; earlier indices
				// queue the next scan and status pair.
				if (_TransponderIndex == _Transponders.Count - 1)
				{
					_CanFinish = true;
                    return AnalyzeFeedback.TaskSuccessful;
                }
				else
				{
					++_TransponderIndex;
					AddTask(new ScanMediaTask(_Transponders[_TransponderIndex].TxpRfStandard, _Transponders[_TransponderIndex].UID, _Transponders.Count));
					AddTask(new GetStatusTask());
				}
			}
			return base.AnalyzeTaskData(executedTask);
		}
	}
}
