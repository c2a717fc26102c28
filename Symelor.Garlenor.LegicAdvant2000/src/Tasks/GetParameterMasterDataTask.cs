/*
 * Reads one master-data entry from the reader's parameter store by index and unpacks its bytes
 * into a MasterDataAnswer. A single GetParameterCommand for Oid.MasterData is queued. When its
 * reply state is Ok or ObjectReadonly, the data list is decoded at fixed offsets, a segment type
 * and an organisation type are derived from it, and the task succeeds. A non-null Status or any
 * other state ends the task without a result.
 */
using System.Linq;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Common.Extensions;
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class GetParameterMasterDataTask : Task<MasterDataAnswer>
    {
        public int Index { get; private set; }

        public GetParameterMasterDataTask(int index)
        {
            Index = index;

            // Index selects which master-data entry is read; HasMasterDataTask steps this value
            // from 1 upward.
            AddCommand(new GetParameterCommand(Oid.MasterData, index, 2));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is GetParameterCommand)
            {
                if ((executedCommand as GetParameterCommand).Status != null)
                {
                    return AnalyzeFeedback.TaskCompleted;
                }

                Parameter parameter = (executedCommand as GetParameterCommand).Result;

                if (parameter.GetParameterState is GetParameterState.Ok or GetParameterState.ObjectReadonly)
                {
                    TaskResultValue = new MasterDataAnswer();
                    TaskResultValue.Position = Index;
                    // Byte layout as decoded here: 0 valid flag, 1 transponder type, 2 segment
                    // type, 3 function level number, 4 organisation-level flag, 5 organisation
                    // level number, 6 onward master data, 18 and 19 zone.
                    TaskResultValue.IsMasterDataValid = parameter.Data[0].ToBoolean();
                    TaskResultValue.TxpType = (TxpType)parameter.Data[1];
                    TaskResultValue.SegmentType = (LegicSegmentType)parameter.Data[2];
                    TaskResultValue.FunctionLevel = new FunctionLevel();
                    TaskResultValue.FunctionLevel.Number = (int)parameter.Data[3];

                    // The check for 16 comes before the 1 to 64 range, so 16 maps to AppLock, the
                    // other values from 1 to 64 map to AppMaster and 0 maps to VasMac. Numbers
                    // above 64 get no segment type assigned here.
                    if (TaskResultValue.FunctionLevel.Number == 16)
                    {
                        TaskResultValue.FunctionLevel.SegmentType = LegicSegmentType.AppLock;
                    }
                    else if (TaskResultValue.FunctionLevel.Number >= 1 && TaskResultValue.FunctionLevel.Number <= 64)
                    {
                        TaskResultValue.FunctionLevel.SegmentType = LegicSegmentType.AppMaster;
                    }
                    else if (TaskResultValue.FunctionLevel.Number == 0)
                    {
                        TaskResultValue.FunctionLevel.SegmentType = LegicSegmentType.VasMac;
                    }

                    TaskResultValue.IsOrganisationLevelEnabled = parameter.Data[4].ToBoolean();
                    TaskResultValue.OrganisationLevel = new OrganisationLevel();
                    TaskResultValue.OrganisationLevel.Number = (int)parameter.Data[5];

                    // For organisation numbers 1 to 12 the type starts as AppMaster and is then
                    // refined by the function level's segment type, with IdMac plus 5 or 12
                    // choosing the member application types.
                    if (TaskResultValue.OrganisationLevel.Number >= 1 && TaskResultValue.OrganisationLevel.Number <= 12)
                    {
                        TaskResultValue.OrganisationLevel.OrganisationType = OrganisationType.AppMaster;

                        if (TaskResultValue.FunctionLevel.SegmentType == LegicSegmentType.ApplicationStorage)
                        {
                            TaskResultValue.OrganisationLevel.OrganisationType = OrganisationType.AppStorageMain;
                        }
                        else if (TaskResultValue.FunctionLevel.SegmentType == LegicSegmentType.IdMac && TaskResultValue.OrganisationLevel.Number == 5)
                        {
                            TaskResultValue.OrganisationLevel.OrganisationType = OrganisationType.MemberApplication;
                        }
                        else if (TaskResultValue.FunctionLevel.SegmentType == LegicSegmentType.IdMac && TaskResultValue.OrganisationLevel.Number == 12)
                        {
                            TaskResultValue.OrganisationLevel.OrganisationType = OrganisationType.MemberApplicationMaster;
                        }

                    }

                    // Data[5] serves as the byte count, so for example a value of 4 copies bytes 6
                    // to 9; List.GetRange throws if the reply is too short for that range.
                    TaskResultValue.MasterData = parameter.Data.GetRange(6, (int)parameter.Data[5]);
                    // Bytes 18 and 19 form the zone, with the most significant byte first; a reply
                    // shorter than 20 bytes makes GetRange throw.
                    TaskResultValue.Zone = (MasterTokenZone)parameter.Data.GetRange(18, 2).ToArray().ToUInt16BigEndian();

                    return AnalyzeFeedback.TaskCompletedSuccessfully;
                }

                return AnalyzeFeedback.TaskCompleted;
            }

            return base.AnalyzeCommandData(executedCommand);
        }
    }
}
