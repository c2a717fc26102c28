using System;
 

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// BaseRight of OSS/HCS
    /// </summary>
    [Serializable]
    public abstract class BaseRight
    {
        #region Members

        private Int32 _GroupOrDoorNumber; //16 bit uint
        private Int32 _TimeProfileNumber; //4 bit uint
        private Boolean _IsDoorSelected;
        private Boolean _IsToggleFunctionActive;
        private Boolean _IsExtendedUnlockTime;

        #endregion

        #region Properties

        /// <summary>
        /// GET: Door or area assignment 0 .. 65.535
        /// </summary>
        public Int32 GroupOrDoorNumber
        {
            get { return _GroupOrDoorNumber; }
        }

        /// <summary>
        /// GET: Time profile assignment 0 .. 15
        /// </summary>
        public Int32 TimeProfileNumber
        {
            get { return _TimeProfileNumber; }
        }

        /// <summary>
        /// GET: Is toggle function active
        /// </summary>
        public Boolean IsToggleFunctionActive
        {
            get { return _IsToggleFunctionActive; }
        }

        /// <summary>
        /// GET: Boolean value whether this is a door or area
        /// </summary>
        public Boolean IsDoorSelected
        {
            get { return _IsDoorSelected; }
        }

        /// <summary>
        /// GET: Boolean value whether extended unlock time is active
        /// </summary>
        public Boolean IsExtendedUnlockTime
        {
            get { return _IsExtendedUnlockTime; }
        }

        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="groupOrDoorNumber">Door or area assignment</param>
        /// <param name="timeProfileNumber">Time profile assignment</param>
        /// <param name="isDoorSelected">Boolean value whether this is a door or area</param>
        /// <param name="isToogleFunctionActive">Boolean value whether toggle function is active</param>
        /// <param name="isExtendedUnlockTime">Boolean value whether extended unlock time is active</param>
        protected BaseRight(Int32 groupOrDoorNumber, Int32 timeProfileNumber, Boolean isDoorSelected,
            Boolean isToogleFunctionActive, Boolean isExtendedUnlockTime)
        {
            // The door or group number must fit in 16 bits and the time profile in 4 bits, because
            // together they make up the 3 byte layout.
            if (groupOrDoorNumber < 0 || groupOrDoorNumber > UInt16.MaxValue)
            {
                throw new ArgumentOutOfRangeException("groupOrDoorNumber", "The group or door number must be between 0 and 65'535!");
            }
            if (timeProfileNumber < 0 || timeProfileNumber > 15)
            {
                throw new ArgumentOutOfRangeException("timeProfileNumber", "The time profile number must be between 0 and 15!");
            }

            _GroupOrDoorNumber = groupOrDoorNumber;
            _TimeProfileNumber = timeProfileNumber;
            _IsDoorSelected = isDoorSelected;
            _IsToggleFunctionActive = isToogleFunctionActive;
            _IsExtendedUnlockTime = isExtendedUnlockTime;
        }

        /// <summary>
        /// Serializes BaseRight
        /// </summary>
        /// <returns>Serialized BaseRight as 3 byte array</returns>
        protected byte[] SerializeBase()
        {
            byte[] serialized = new byte[3];
            string groupOrDoorBinString = Convert.ToString(this.GroupOrDoorNumber, 2);
             
            // Add preceeding zeros
            for (int i = groupOrDoorBinString.Length; i < 16; i++)
            {
                groupOrDoorBinString = groupOrDoorBinString.Insert(0, "0");
            }

            // Decode Door or group number to byte 0 and 1
            serialized[0] = Convert.ToByte(groupOrDoorBinString.Substring(0, 8), 2);
            serialized[1] = Convert.ToByte(groupOrDoorBinString.Substring(8, 8), 2);

            // Decode Is Door Selected and Toggle-Function and Time Profile
            serialized[2] = Convert.ToByte(this.TimeProfileNumber << 4);

            if (this.IsDoorSelected)
            {
                serialized[2] |= 0x08;
            }

            if (this.IsToggleFunctionActive)
            {
                serialized[2] |= 0x04;
            }

            if (this.IsExtendedUnlockTime)
            {
                serialized[2] |= 0x02;
            }

            return serialized;
        }
    }
}
