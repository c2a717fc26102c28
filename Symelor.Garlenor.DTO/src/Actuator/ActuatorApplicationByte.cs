using System;
using System.Text;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the 'Offline Application Memory' configuration of the Actuator 
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorApplicationByte : ActuatorSpecialTag
    {
        /// <summary>
        /// Id of the database
        /// </summary>
        private byte _DatabaseId;

        /// <summary>
        /// Offset Of the data
        /// </summary>
        private uint _Offset;

        /// <summary>
        /// Bit mask of ApplicationByte
        /// </summary>
        private byte _BitMask;

        /// <summary>
        /// Data of ApplicationByte
        /// </summary>
        private byte _Data;


        /// <summary>
        /// Accessor for the DatabaseId
        /// </summary>
        /// <value>Id of the database</value>
        [PD1460Compatible]
        public byte DatabaseId
        {
            get { return _DatabaseId; }
            set { _DatabaseId = value; }
        }

        /// <summary>
        /// Accessor for the Offset
        /// </summary>
        /// <value>Offset Of the data</value>
        [PD1460Compatible]
        public uint Offset
        {
            get { return _Offset; }
            set { _Offset = value; }
        }

        /// <summary>
        /// Accessor for the BitMask
        /// </summary>
        /// <value>Bit mask of ApplicationByte</value>
        [PD1460Compatible]
        public byte BitMask
        {
            get { return _BitMask; }
            set { _BitMask = value; }
        }

        /// <summary>
        /// Accessor for the Data
        /// </summary>
        /// <value>Data of ApplicationByte</value>
        [PD1460Compatible]
        public byte Data
        {
            get { return _Data; }
            set { _Data = value; }
        }


        /// <summary>
        /// Public constructor
        /// </summary>
        public ActuatorApplicationByte()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public ActuatorApplicationByte(ActuatorApplicationByte reference)
            : this()
        {
            // Copies the inherited Name together with the own fields, so a copy keeps its name.
            Name = reference.Name;
            DatabaseId = reference.DatabaseId;
            Offset = reference.Offset;
            BitMask = reference.BitMask;
            Data = reference.Data;
        }


        /// <summary>
        /// Calculated hash value over actual content
        /// </summary>
        public int CurrentHash
        {
            get
            {
                // Combines fields with the usual multiply-by-31 scheme. Example: DatabaseId 1,
                // Offset 2, BitMask 3, Data 4 gives ((1*31+2)*31+3)*31+4 = 31810. Arithmetic wraps
                // on overflow in the default unchecked context.
                int hash = DatabaseId;
                // An Offset above int.MaxValue becomes negative through the cast; that only
                // changes the hash value.
                hash = (hash * 31) + (int)Offset;
                hash = (hash * 31) + BitMask;
                // Name is not part of the hash, so two entries that differ only by name hash
                // alike.
                hash = (hash * 31) + Data;

                return hash;
            }
        }


        /// <summary>
        /// Appends the value of this object to a string builder for printing out text information
        /// </summary>
        /// <param name="text">StringBulder to append</param>
        /// <returns>Reference to an extended StringBuilder object</returns>
        public override StringBuilder Append(StringBuilder text)
        {
            // Append the base class
            base.Append(text);

            // Append this class
            InfoBuilder.AddInfoLine(text, "   DatabaseId          : {0} (0x{0:X2})", DatabaseId);
            // The {0} argument is used twice, printing it in decimal and in hex; X8 pads the uint
            // offset to 8 digits.
            InfoBuilder.AddInfoLine(text, "   Offset              : {0} (0x{0:X8})", Offset);
            InfoBuilder.AddInfoLine(text, "   Bit Mask            : {0} (0x{0:X2})", BitMask);
            InfoBuilder.AddInfoLine(text, "   Data                : {0} (0x{0:X2})", Data);
            InfoBuilder.AddInfoEmptyLine(text);

            return text;
        }
    }
}
