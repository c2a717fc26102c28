using System;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Defines the access authorization by combining a AccessGroup with a TimeProfile
    /// </summary>
    public class DoorGroup : IComparable
    {
        private ushort _Index;
        private TimeProfile _TimeProfile;

        /// <summary>
        /// Gets or sets the index. 0 = no Access.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public ushort Index
        {
            // Index 0 means no access; the setter does not check the range.
            get { return _Index; }
            set { this._Index = value; }
        }

        /// <summary>
        /// Gets or sets the time profile.
        /// </summary>
        /// <value>
        /// The time profile.
        /// </value>
        public TimeProfile TimeProfile
        {
            get { return _TimeProfile; }
            set { this._TimeProfile = value; }
        }

        /// <summary>
        /// Gets or sets the index of the time profile.
        /// </summary>
        /// <value>
        /// The index of the time profile.
        /// </value>
        public byte TimeProfileIndex
        {
            get
            {
                // A missing profile is reported as index 0.
                if (TimeProfile != null)
                {
                    return TimeProfile.Index;
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                // Setting the index always replaces the profile with a new TimeProfile built from
                // the index alone, so a value of 0 still produces a non-null profile.
                _TimeProfile = new TimeProfile(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorGroup"/> class.
        /// </summary>
        public DoorGroup()
        {
            //NOP default constructor for BinaryOnly
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorGroup"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="timeProfile">The time profile.</param>
        public DoorGroup(ushort index, TimeProfile timeProfile)
        {
            _Index = index;
            _TimeProfile = timeProfile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorGroup"/> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="timeProfileIndex">Index of the time profile.</param>
        internal DoorGroup(ushort index, int timeProfileIndex)
        {
            _Index = index;
            // Zero or negative indices leave the profile null. Values above 255 are truncated by
            // the byte cast; for example, 257 becomes 1.
            if (timeProfileIndex > 0)
            {
                _TimeProfile = new TimeProfile((byte)timeProfileIndex);
            }
            else
            {
                _TimeProfile = null;
            }
        }

        /// <summary>
        ///  Return the current instance as string.
        /// </summary>      
        /// <returns>
        ///  Current instance string representation.
        /// </returns>
        public override String ToString()
        {

            // The time profile is appended to the text only when it is set. Without it, a warning
            // is logged and only the index is printed.
            if (_TimeProfile != null)
            {
                return ("DoorGroup " + _Index.ToString() + ": TimeProfile " + _TimeProfile.ToString());
            }
            else
            {
                if (Logger.IsOn)
                {
                    Logger.Log(
                        System.Reflection.MethodBase.GetCurrentMethod(),
                        LogLevel.Warning,
                        "TimeProfile not set");
                }

                return ("DoorGroup " + _Index.ToString());
            }
        }

        /// <summary>
        /// Compares the current instance to the obj parameter.
        /// </summary>
        /// <param name="obj">compare object</param>
        /// <returns>
        /// The return value is a number indicating the sort order of the current instance compared to the object.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Groups are ordered by Index alone, so groups with the same index but different
            // profiles compare as equal.
            DoorGroup doorGroup = obj as DoorGroup;
            if (doorGroup != null)
            {
                return Index.CompareTo(doorGroup.Index);
            }
            // A null or non-DoorGroup argument sorts after this instance.
            return -1;
        }
    }
}
