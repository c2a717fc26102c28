using System.Collections.Generic;
using System.Linq;

using Symelor.Shared.Communication.Connection;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;

using KeyPlanBase = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Singleton representation of a virtual programmer.
    /// </summary>
    sealed class VirtualProgrammer
    {
        #region Members

        private static VirtualProgrammer _Instance;
        private List<ProgrammerKeyPlanInternal> _KeyPlansInternal;

        #endregion // Members

        #region Properties

        /// <summary>
        /// Gets the instance.
        /// Singleton pattern!
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        internal static VirtualProgrammer Instance
        {
            get
            {
                // Created on first access; the constructor subscribes to connection changes at
                // that point.
                if (_Instance == null)
                {
                    _Instance = new VirtualProgrammer();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Gets or sets the key plans internal.
        /// </summary>
        /// <value>
        /// The key plans internal.
        /// </value>
        internal List<ProgrammerKeyPlanInternal> KeyPlansInternal
        {
            get { return _KeyPlansInternal; }
            set { _KeyPlansInternal = value; }
        }

        /// <summary>
        /// Gets the current key plan.
        /// </summary>
        /// <value>
        /// The current key plan.
        /// </value>
        public ProgrammerKeyPlanInternal CurrentKeyPlan { get; internal set; }

        #endregion // Properties

        /// <summary>
        /// Private constructor, as this is a singleton.
        /// </summary>
        private VirtualProgrammer()
        {
            // Never unsubscribed; the single instance stays attached to CommunicationManager for
            // as long as both exist.
            CommunicationManager.Instance.ConnectionStateChanged += OnConnectionStateChanged;
        }

        /// <summary>
        /// To manage the own communication.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnConnectionStateChanged(object sender, ConnectionStateEventArgs args)
        {
            switch (args.ConnectionState)
            {
                // Losing or re-establishing a connection drops the cached key plans and the
                // current plan, so nothing read from a previous device is reused. Other states
                // keep them.
                case ConnectionState.Disconnected:
                case ConnectionState.Connecting:
                case ConnectionState.DevicesLost:
                    KeyPlansInternal = null;
                    CurrentKeyPlan = null;
                    break;
            }
        }

        /// <summary>
        /// Gets the existing key plan.
        /// </summary>
        /// <param name="keyPlanName">Name of the key plan.</param>
        /// <returns></returns>
        internal ProgrammerKeyPlanInternal GetExistingKeyPlan(string keyPlanName)
        {
            // Null until key plans have been loaded, and again after a disconnect; callers get
            // null rather than an exception.
            if (KeyPlansInternal == null)
            {
                return null;
            }

            // Exact, case-sensitive name match where the first plan wins.
            return KeyPlansInternal.FirstOrDefault(keyPlan => keyPlanName == keyPlan.Name);
        }
    }
}
