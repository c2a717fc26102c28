/*
 * A plain list of Holiday items; List supplies all of its behaviour.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.Kabafile.Domain
{
	public class HolidayCollection : List<Holiday>
	{
	}
}
