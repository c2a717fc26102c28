/*
 * A plain list of SpecialDay items; List supplies all of its behaviour.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.Kabafile.Domain
{
	public class SpecialDayCollection : List<SpecialDay>
	{
	}
}
