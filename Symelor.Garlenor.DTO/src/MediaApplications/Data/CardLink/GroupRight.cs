namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    using System;

    /// <summary>
    /// Represents a group right in a CardLink structure.
    /// </summary>
    [Serializable]
    public class GroupRight
    {
        /// <summary>
        /// Identifies the group number.
        /// </summary>
        private int _GroupNumber;

        /// <summary>
        /// Gets the group number the granted accesses are valid for.
        /// </summary>
        public int GroupNumber
        {
            get
            {
                return _GroupNumber;
            }
        }

        /// <summary>
        /// Initializes a new instance of the GroupRight class.
        /// </summary>
        /// <param name="groupNumber">The group number.</param>
        public GroupRight(int groupNumber)
        {
            // Groups 0 to 511 fit exactly into the 64-byte bitmap of 512 bits.
            if (groupNumber < 0 || groupNumber > CardLinkAccess.MaxGroupNumber)
            {
                throw new ArgumentOutOfRangeException("groupNumber", "The group number must be between 0 and 511!");
            }

            _GroupNumber = groupNumber;
        }

        /// <summary>
        /// Overridden. Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("Group Number: {0}", this.GroupNumber);
        }
    }
}
