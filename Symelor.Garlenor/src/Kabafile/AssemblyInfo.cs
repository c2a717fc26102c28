using System.Runtime.CompilerServices;

// Load, SaveAs and BinaryData are internal; the tests write and read files through them as SmartCom does.
[assembly: InternalsVisibleTo("Symelor.Garlenor.Tests")]
// The PD1364 stand-in (stubs/pd1364) uses the internal ErZeQuattro.
[assembly: InternalsVisibleTo("Pd1364StandIn")]
