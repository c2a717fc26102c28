using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TordeZa.My {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ApplicationBase {
	}
}
