using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.UserInterface
{
	/// <summary>
	/// Userinterface service
	/// </summary>
	internal class UserInterfaceService : Service
	{
		#region Definitions

		/// <summary>
		/// SAPI associated with this service
		/// </summary>
		internal const byte SAPI = 0x10;

		#endregion

		#region Singleton

		/// <summary>
		/// Instance
		/// </summary>
		private static UserInterfaceService _Instance;

		/// <summary>
		/// Singleton access
		/// </summary>
		internal static UserInterfaceService Instance
		{
			// Lazily created on first access and registered once with the service manager under
			// its SAPI.
			get
			{
				if (_Instance == null)
				{
					_Instance = new UserInterfaceService();
					ServiceManager.Instance.AddService (_Instance, SAPI);
				}
				return _Instance;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// SAPI
		/// </summary>
		internal override byte Sapi
		{
			get { return SAPI; }
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		private UserInterfaceService()
		{
		}

		#endregion
	}
}
