using System.Reflection;

using Symelor.Shared.Diagnostics;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// A base actuator command.
    /// </summary>
    internal abstract class BaseActuatorCommand : IActuatorCommand
    {
        /// <summary>
        /// Gets the time out in ms.
        /// </summary>
        /// <value>
        /// The time out.
        /// </value>
        public abstract int Timeout { get; }

        /// <summary>
        /// Gets the result of the command that has been executed.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public ActuatorAccessResult Result { get; private set; }

        public byte[] ReceivedCommandData { get; private set; }

        /// <summary>
        /// Leaves Payload null, so derived classes must set it.
        /// </summary>
        public BaseActuatorCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseActuatorCommand"/> class.
        /// </summary>
        /// <param name="commandId">The command identifier.</param>
        public BaseActuatorCommand(byte commandId)
        {
            Payload = new byte[] { commandId };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseActuatorCommand"/> class.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public BaseActuatorCommand(byte[] payload)
        {
            this.Payload = payload;
        }
        
        #region Properties

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <value>
        /// The payload.
        /// </value>
        public byte[] Payload { get; protected set; }

        #endregion // Properties

        #region Public methods

        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="receivedData">The received data.</param>
        public void SetReceivedData(byte[] receivedData)
        {
            // A response needs at least two bytes. Shorter or null data is reported as
            // InvalidValues, and ReceivedCommandData is left unchanged.
            if (receivedData == null || receivedData.Length < 2)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "The received byte array is less than specified!");
                }
                Result = ActuatorAccessResult.InvalidValues;
                return;
            }

            // Byte 1 is cast straight to the result code, and byte 0 is not read here.
            Result = (ActuatorAccessResult)receivedData[1];

            // Data follows from byte 2 on, e.g. a 5-byte response carries 3 data bytes. With
            // exactly 2 bytes ReceivedCommandData keeps its previous value.
            if (receivedData.Length > 2)
            {
                // The actual response bytes start with the 3rd byte.
                int counter = 2;
                // Rest is the response.
                this.ReceivedCommandData = receivedData.ToByteArray(ref counter, receivedData.Length - 2);
            }
        }
        #endregion // Public methods

    }
}
