/*
 * Reads the Legic OS version parameter with a single GetParameterCommand and turns four bytes of
 * its data into a BcdNumber. A reply in state Ok or ObjectReadonly counts as success. A status, a
 * null result or any other state ends the task without setting a value.
 */
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
	public class GetLegicOsVersionTask : Task<BcdNumber>
	{
		public GetLegicOsVersionTask() : base()
		{
			AddCommand(new GetParameterCommand(Oid.Legic_OS_Version, 1));
		}

		protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
		{
			if (executedCommand is GetParameterCommand)
			{
				if ((executedCommand as GetParameterCommand).Status != null)
				{
					return AnalyzeFeedback.TaskFinished;
				}

				Parameter getParameterResponse = (executedCommand as GetParameterCommand).Result;
				if (getParameterResponse is not null)
				{
					if (getParameterResponse.GetParameterState == GetParameterState.Ok || getParameterResponse.GetParameterState == GetParameterState.ObjectReadonly)
					{
						// The version sits in the four data bytes at offsets 8 to 11.
						TaskResultValue = new BcdNumber(getParameterResponse.Data.GetRange(8, 4));
						return AnalyzeFeedback.TaskSuccessful;
					}
				}
				return AnalyzeFeedback.TaskFinished;
			}
			return base.AnalyzeCommandData(executedCommand);
		}
	}
}
