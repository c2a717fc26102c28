namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum ProgrammingMasterType : byte
    {
        /// <summary>
        /// Unknown has no newer-protocol marker and is 0xff.
        /// </summary>
        [PD1460Compatible] MasterA = 0,
        [PD1460Compatible] MasterB = 1,
        Unknown = 0xff
    }
}
