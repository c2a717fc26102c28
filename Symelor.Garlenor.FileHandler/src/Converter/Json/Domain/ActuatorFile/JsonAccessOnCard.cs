/*
 * Carries an actuator file's access-on-card settings as four unsigned values keyed by their
 * property names.
 */
namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonAccessOnCard
    {
        public ushort accessOnCardSite { get; set; }
        public ushort accessOnCardNumber { get; set; }
        public uint dataOnCardNumber { get; set; }
        public byte numberOfCardsToWrite { get; set; }
    }
}
