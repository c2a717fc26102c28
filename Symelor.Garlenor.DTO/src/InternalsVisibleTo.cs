using System.Runtime.CompilerServices;

// The file handler builds DTOs through their internal constructors (e.g. ActuatorBatteryConfiguration).
[assembly: InternalsVisibleTo("Symelor.Garlenor.FileHandler")]
