/*
 * Exposes the device carried by wizard data independently of the concrete data class.
 */
using Symelor.Shared.Drivers;

namespace Symelor.Est.Plugin.DumpProgrammer
{
	public interface IDeviceData
	{
		IDevice Device { get; set; }
	}
}
