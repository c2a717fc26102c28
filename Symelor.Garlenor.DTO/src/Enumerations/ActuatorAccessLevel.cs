namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum ActuatorAccessLevel : byte
    {
        /// <summary>
        /// No access to the actuator at all (pressing closelockSwitch does not enable actuator functions)
        /// </summary>
        None = 0,

        /// <summary>
        /// Restricted access to some functions to the actuator
        /// </summary>
        Restricted = 1,

        /// <summary>
        /// Full access to the actuator
        /// </summary>
        Full = 2,
        Programmer = Full,
    };
}
