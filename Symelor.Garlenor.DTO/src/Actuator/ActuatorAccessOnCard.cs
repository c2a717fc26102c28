using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the 'Access On Card' configuration of the Actuator 
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorAccessOnCard
    {
        /// <summary>
        /// AcccessOnCardSite; not used at the moment
        /// </summary>
        private ushort _AccessOnCardSite;

        /// <summary>
        /// AcccessOnCardNumber; not used at the moment
        /// </summary>
        private ushort _AccessOnCardNumber;

        /// <summary>
        /// DataOnCardNumber; not used at the moment
        /// </summary>
        private uint _DataOnCardNumber;

        /// <summary>
        /// NumberOfCardsToWrite; not used at the moment
        /// </summary>
        private byte _NumberOfCardsToWrite;

        /// <summary>
        /// Accessor for the AcccessOnCardSite
        /// </summary>
        /// <value>Not used at the moment</value>
        [PD1460Compatible]
        public ushort AccessOnCardSite
        {
            // Plain stored value with no range check; any ushort is accepted.
            get { return _AccessOnCardSite; }
            set { _AccessOnCardSite = value; }
        }

        /// <summary>
        /// Accessor for the AcccessOnCardNumber
        /// </summary>
        /// <value>Not used at the moment</value>
        [PD1460Compatible]
        public ushort AccessOnCardNumber
        {
            get { return _AccessOnCardNumber; }
            set { _AccessOnCardNumber = value; }
        }

        /// <summary>
        /// Accessor for the DataOnCardNumber
        /// </summary>
        /// <value>Not used at the moment</value>
        [PD1460Compatible]
        public uint DataOnCardNumber
        {
            // A plain uint with no validation; any value passes through unchanged.
            get { return _DataOnCardNumber; }
            set { _DataOnCardNumber = value; }
        }

        /// <summary>
        /// Accessor for the NumberOfCardsToWrite
        /// </summary>
        /// <value>Not used at the moment</value>
        [PD1460Compatible]
        public byte NumberOfCardsToWrite
        {
            // Any byte 0..255 is accepted; no upper bound is enforced here.
            get { return _NumberOfCardsToWrite; }
            set { _NumberOfCardsToWrite = value; }
        }
    }
}
