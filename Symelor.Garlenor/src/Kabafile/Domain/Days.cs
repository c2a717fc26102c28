/*
 * Weekday bit flags from Sunday (1) to Saturday (64); Never sets none, Always (127) sets all
 * seven.
 */
using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
	[Flags]
	[System.Reflection.Obfuscation( Exclude = true )]
    public enum Days : int
	{
        Never = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
        Always = 127		
		
	}
}
