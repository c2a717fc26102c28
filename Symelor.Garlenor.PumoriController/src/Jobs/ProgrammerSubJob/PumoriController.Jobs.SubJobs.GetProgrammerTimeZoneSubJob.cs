/*
 * Declares an internal sub-job type with only an empty parameterless constructor.
 */
namespace Symelor.Garlenor.PumoriController.Jobs.ProgrammerSubJob
{
	internal class GetProgrammerTimeZoneSubJob
	{
        public GetProgrammerTimeZoneSubJob()
        {
        }
	}
}
