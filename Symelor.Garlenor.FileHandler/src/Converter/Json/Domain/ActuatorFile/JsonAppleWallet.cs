/*
 * Holds an actuator file's Apple Wallet reader settings as public fields, which Json.NET
 * serializes like properties, under keys equal to the field names.
 */
namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonAppleWallet
    {
        public byte appleWalletActivated;
        public byte userInteraction;
        public byte terminalType;
        public byte terminalSubType;
        public string terminalCapabilitiesIdentifier;
        public byte privacyKeyNumber;
        public byte authenticationKeyNumber;
        public uint applicationId;
        public byte fileId;
        public byte cidTypeIndex;
        public ushort cidOffset;
        public byte cidLength;
    }
}
