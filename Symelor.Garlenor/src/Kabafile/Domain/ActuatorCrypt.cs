namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Decoding of prime key UIDs that were coded for one actuator (PrimeKeyCollection.ActuatorUid).
    /// No coding is known for the files handled here, so UIDs are stored plain and come back
    /// unchanged.
    /// </summary>
    internal static class ActuatorCrypt
    {
        internal static Uid DecodeUID(Uid uid, Uid actuatorUid)
        {
            return uid;
        }
    }
}
