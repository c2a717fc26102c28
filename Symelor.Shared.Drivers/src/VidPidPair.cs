/*
 * Holds a vendor and product identifier pair, both 16-bit. VendorId and ProductId are aliases that
 * read and write First and Second. The parameterless constructor sets both to zero.
 */
namespace Symelor.Shared.Drivers
{
    public class VidPidPair
    {
        public ushort First { get; set; }
        public ushort Second { get; set; }

        public VidPidPair() : this(0, 0)
        {
        }
        public VidPidPair(ushort vendorId, ushort productId)
        {
            First = vendorId;
            Second = productId;
        }

        #region Properties

        public ushort VendorId
        {
            get
            {
                return First;
            }
            set
            {
                First = value;
            }
        }
        public ushort ProductId
        {
            get
            {
                return Second;
            }
            set
            {
                Second = value;
            }
        }

        #endregion
    }
}
