using System;
using System.Reflection;

namespace Symelor.Shared.Diagnostics
{
		/// <summary>
	/// 	Provides version and product information of the layer. The specified version of the assembly have been modified to adapt to other versions and formats. e.g. "(02.00.001.29 of 2011-09-09)".
	/// </summary>
	public static class ProductInformation
	{
		/// <summary>
		/// 	Defines the AssemblyCompany constant. The value is "Symelor AG".
		/// </summary>
		public const string AssemblyCompany = "Symelor AG";

		/// <summary>
		/// 	Defines the AssemblyProduct constant. The value is "Symelor shared libraries".
		/// </summary>
		public const string AssemblyProduct = "Symelor shared libraries";

		/// <summary>
		/// 	Defines the AssemblyCopyright constant. The value is "Copyright © Symelor AG 2015".
		/// </summary>
		public const string AssemblyCopyright = "Copyright © Symelor AG 2015";

		/// <summary>
		/// 	Defines the AssemblyVersion constant. The value is "1.9.*".
		/// </summary>
		public const string AssemblyVersion = "1.9.*";
		
        /// <summary>
		/// 	Defines the AssemblyTitle constant. The value is "Symelor.Shared".
		/// </summary>
		public const string AssemblyTitle = "Symelor.Shared";
		
        /// <summary>
		/// 	Defines the Version that represents the strongly typed version number of the Symelor.Shared.
		/// </summary>
		public static readonly Version SymelorSharedVersion = new Version(AssemblyVersion.Replace(".*", string.Empty));
 	}
}
