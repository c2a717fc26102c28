/*
 * Carries the chosen firmware package path, the target device and the update result between the
 * wizard steps.
 */
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Drivers;

namespace Symelor.Est.Plugin.ProgrammerUpdate1460
{
   public class FirmwareUpdateData
   {
      public string FullFileName { get; set; }
      public IDevice Device { get; set; }
      public CommandResult Result { get; set; }
   }
}
