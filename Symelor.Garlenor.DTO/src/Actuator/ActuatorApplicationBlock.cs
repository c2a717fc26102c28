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
    public class ActuatorApplicationBlock : ActuatorSpecialTag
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
        /// Data of the block
        /// </summary>
        private byte[] _Data;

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
        /// Accessor for the Data
        /// </summary>
        /// <value>Data of the block</value>
        [PD1460Compatible]
        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Public constructor
        /// </summary>
        public ActuatorApplicationBlock()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public ActuatorApplicationBlock(ActuatorApplicationBlock reference)
            : this()
        {
            // Data is copied by reference, so the copy and the original share one byte array.
            Name = reference.Name;
            DatabaseId = reference.DatabaseId;
            Offset = reference.Offset;
            Data = reference.Data;
        }


        /// <summary>
        /// Calculated hash value over actual content
        /// </summary>
        public int CurrentHash
        {
            get
            {
                // Same 31-multiplier scheme as ActuatorApplicationByte, taken over every data byte
                // in order. A null Data and an empty array give the same hash.
                int hash = DatabaseId;
                hash = (hash * 31) + (int)Offset;
                if (Data != null)
                {
                    foreach (byte data in Data)
                    {
                        // The hash depends on byte order, so a reordered array gives a different
                        // value.
                        hash = (hash * 31) + data;
                    }
                }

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
            int numberOfBytes = Data == null ? 0 : Data.Length;

            // A null Data is reported as 0 bytes.
            InfoBuilder.AddInfoLine(text, "   DatabaseId          : {0} (0x{0:X2})", DatabaseId);
            InfoBuilder.AddInfoLine(text, "   Offset              : {0} (0x{0:X8})", Offset);
            InfoBuilder.AddInfoLine(text, "   Number of Data Bytes: {0} (0x{0:X2})", numberOfBytes);
            // ToHexStringDebugBigEndian is called on Data even when it is null; how it behaves
            // then depends on that extension.
            InfoBuilder.AddInfoLine(text, "   Data (Hex)          : {0}", Data.ToHexStringDebugBigEndian());
            InfoBuilder.AddInfoEmptyLine(text);

            return text;
        }
    }
}
