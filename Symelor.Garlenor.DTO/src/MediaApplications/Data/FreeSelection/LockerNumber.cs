/*
 * Pairs a locker number with a flag that tells whether its stored CRC matched when it was read.
 * The one-argument constructor marks the number valid, and ToString shows both values.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection
{
    public class LockerNumber
    {
        public uint Number { get; set; }
        public bool IsValid { get; set; }

        public LockerNumber(uint number, bool isValid)
        {
            Number = number;
            IsValid = isValid;
        }

        public LockerNumber(uint number)
        {
            Number = number;
            IsValid = true;
        }

        public override string ToString()
        {
            return string.Format("IsValid: {0}; Number: {1}", IsValid, Number);
        }
    }
}
