/*
 * Holds one access right shared by derived rights: a group or door number, a time profile and two
 * flags. All four are range-checked once in the constructor and are read-only afterwards. Derived
 * classes call SerializeBase to pack them into a three-byte block: the number little-endian in the
 * first two bytes, then the profile with the flags in its top bits.
 */
using System;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    [Serializable]
    public abstract class BaseRight
    {
        #region Fields
        private int _GroupOrDoorNumber;
        private int _TimeProfileNumber;
        private bool _IsOfficeIndividualActive;
        private bool _IsPrivacyOverwriteActive;
        #endregion

        #region Properties 
        /// <summary>
        /// Defines which Group/Door the Media is opening.
        /// </summary>
        public int GroupOrDoorNumber { get { return this._GroupOrDoorNumber; } }
        /// <summary>
        /// Defines the TimeProfile which is checked at Access.
        /// </summary>
        public int TimeProfileNumber { get { return this._TimeProfileNumber; } }
        /// <summary>
        /// Defines the status of the media being \"Office\" or \"Individuum\"
        /// </summary>
        public bool IsOfficeIndividualActive { get { return this._IsOfficeIndividualActive; } }
        /// <summary>
        /// Defines if Door use 'Privacy' for this Media .
        /// </summary>
        public bool IsPrivacyOverwriteActive { get { return this._IsPrivacyOverwriteActive; } }
        #endregion

        #region Constructors

        protected BaseRight(int groupOrDoorNumber, int timeProfileNumber, bool isOfficeIndividualActive, bool isPrivacyOverwriteActive)
        {
            // The 16-bit limit keeps the binary string in SerializeBase at most 16 characters,
            // which its padding and Substring calls rely on.
            if (groupOrDoorNumber < 0 || groupOrDoorNumber > 0xFFFF)
            {
                throw new ArgumentOutOfRangeException("groupOrDoorNumber", "The group or door number must be between 0 and 65'535!");
            }
            // Limiting the profile to four bits keeps it clear of the flag bits 0x80 and 0x40 in
            // the third byte.
            if (timeProfileNumber < 0 || timeProfileNumber > 0x0F)
            {
                throw new ArgumentOutOfRangeException("timeProfileNumber", "The time profile number must be between 0 and 15!");
            }
            this._GroupOrDoorNumber = groupOrDoorNumber;
            this._TimeProfileNumber = timeProfileNumber;
            this._IsOfficeIndividualActive = isOfficeIndividualActive;
            this._IsPrivacyOverwriteActive = isPrivacyOverwriteActive;
        }

        #endregion

        #region Methods

        protected byte[] SerializeBase()
        {
            byte[] byteArray = new byte[3];
            // The number is padded to 16 binary digits; characters 8 to 15 are the low byte and go
            // first. Example: 4660 (0x1234) gives byte 0 = 0x34 and byte 1 = 0x12.
            String bGroup = Convert.ToString(this.GroupOrDoorNumber, 2);
            for (int i = bGroup.Length; i < 16; i++)
            {
                bGroup = bGroup.Insert(0, "0");
            }
            byteArray[0] = Convert.ToByte(bGroup.Substring(8, 8), 2);
            byteArray[1] = Convert.ToByte(bGroup.Substring(0, 8), 2);

            // Example: profile 5 with both flags set gives 0x05 | 0x80 | 0x40 = 0xC5.
            byteArray[2] = Convert.ToByte(this.TimeProfileNumber);
            if (this.IsOfficeIndividualActive)
            {
                byteArray[2] = (byte)(byteArray[2] | 0x80);
            }
            if (this.IsPrivacyOverwriteActive)
            {
                byteArray[2] = (byte)(byteArray[2] | 0x40);
            }
            return byteArray;
        }
        #endregion
    }
}
