/*
 * Describes the card link data file of a classic card. When it is built through the sizing
 * constructor, its size is a whole number of 48-byte blocks between 48 and 2016 bytes. It also
 * carries counts of door groups, single rights and reservation rights, which XML serialization
 * skips. CreateCopy goes through the private copy constructor, which carries the size and all
 * three counts across.
 */
using System;
using Symelor.Shared.Common;
using System.Xml.Serialization;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicCardLinkDataFile : ClassicFile, ICardLinkDataFile
    {
        public static readonly int MinSize = 0x30; // 48
        public static readonly int DefaultSize = 0xC0; // 192
        public static readonly int MaxSize = 0x7E0; // 2016

        public static readonly int BlockSize = 0x30; // 48
        public static ClassicFileSpecification Specifications = ClassicFileSpecification.FileSpecifications[typeof(ClassicCardLinkDataFile)];

        /// <summary>
        /// Stays 0 when the parameterless constructor is used, and the Size setter stores any value
        /// without range or block checks.
        /// </summary>
        private int _Size;

        private int _NoDoorGroups;

        private int _NoSingleRights;

        private int _NoReservationRights;

        protected override ClassicFileSpecification InstanceSpecifications
        {
            get
            {
                return Specifications;
            }
        }

        public override int Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps these counts out of XML output, so an instance read back from XML has
        /// all three at 0.
        /// </summary>
        [XmlIgnore]
        public int NumberOfDoorGroups
        {
            get
            {
                return _NoDoorGroups;
            }
            set
            {
                _NoDoorGroups = value;
            }
        }

        [XmlIgnore]
        public int NumberOfSingleRights
        {
            get
            {
                return _NoSingleRights;
            }
            set
            {
                _NoSingleRights = value;
            }
        }

        [XmlIgnore]
        public int NumberOfReservationRights
        {
            get
            {
                return _NoReservationRights;
            }
            set
            {
                _NoReservationRights = value;
            }
        }

        public ClassicCardLinkDataFile()
        {
            
        }
        
        private ClassicCardLinkDataFile(ClassicCardLinkDataFile source) : base(source)
        {
            _Size = source.Size;
            _NoDoorGroups = source._NoDoorGroups;
            _NoSingleRights = source._NoSingleRights;
            _NoReservationRights = source._NoReservationRights;
        }

        public ClassicCardLinkDataFile(int size)
        {
            // The range is checked before rounding. Since 2016 is exactly 42 blocks of 48,
            // rounding up never pushes a valid size past MaxSize.
            if (size < MinSize || size > MaxSize)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            if (size % BlockSize != 0)
            {
                // Rounds up to the next whole block: for 100, 100 / 48 is 2, so the size becomes 3
                // * 48 = 144.
                _Size = ((size / BlockSize) + 1) * BlockSize;
            }
            else
            {
                _Size = size;
            }
            _NoDoorGroups = 0;
            _NoSingleRights = 0;
            _NoReservationRights = 0;
        }

        internal override ClassicFile CreateCopy()
        {
            return new ClassicCardLinkDataFile(this);
        }
    }
}
