using System.Runtime.CompilerServices;

// Load, SaveAs and BinaryData are internal; the tests write and read files through them as SmartCom does.
[assembly: InternalsVisibleTo("Symelor.Garlenor.Tests")]
