/*
 * Builds a two-byte info request, the Info command code followed by the requested
 * ActuatorInfoType, and decodes the reply through typed getters that read ReceivedCommandData. The
 * info type given to the constructor is kept, and each getter returns null unless it matches the
 * kind that getter serves. A caller must therefore read the getter that fits the type it asked
 * for. All three getters skip the first two reply bytes.
 */
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.ActuatorAccess.Commands
{
    /// <summary>
    /// Requests information about the actuator.
    /// </summary>
    internal class InfoCommand : BaseActuatorCommand
    {
        private ActuatorInfoType InfoType { get; set; }

        internal SecurityLevel? SecurityLevel
        {
            get
            {
                // The level sits at index 2, so at least three bytes are needed; a missing or
                // shorter reply gives null.
                if( InfoType == ActuatorInfoType.SecurityLevel && ReceivedCommandData != null && ReceivedCommandData.Length >= 3 )
                {
                    return (SecurityLevel) ReceivedCommandData[2];
                }

                return null;
            }
        }

        internal string FirmwareVersion
        {
            get
            {
                if( InfoType == ActuatorInfoType.FirmwareVersion && ReceivedCommandData != null )
                {
                    string firmwareVersion = ReceivedCommandData.ToAsciiString( (StringEncoding) 13 );

                    // Two characters or fewer give null; longer strings lose their first two
                    // characters, so a decoded "AB1.0" returns "1.0".
                    if( string.IsNullOrEmpty( firmwareVersion ) == false && firmwareVersion.Length > 2 )
                    {
                        return firmwareVersion.Substring( 2 );
                    }
                }

                return null;
            }
        }

        internal uint? MemorySize
        {
            get
            {
                if( InfoType == ActuatorInfoType.InternalMemorySize ||
                    InfoType == ActuatorInfoType.ExternalMemorySize ||
                    InfoType == ActuatorInfoType.FabricationMemorySize )
                {
                    // The size is the big-endian uint in bytes 2 to 5, so six bytes are needed; a
                    // reply of x, y, 00, 01, 00, 00 gives 65536.
                    if( ReceivedCommandData != null && ReceivedCommandData.Length >= 2 + sizeof( uint ) )
                    {
                        int index = 2;
                        return ReceivedCommandData.ToUInt32BigEndian(ref index);
                    }
                }

                return null;
            }
        }

        public override int Timeout => 1000;

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="infoType">Selects the kind of information.</param>
        internal InfoCommand(ActuatorInfoType infoType)
            : base(new[] { (byte)ActuatorCommandCode.Info, (byte)infoType })
        {
            InfoType = infoType;
        }
    }
}
