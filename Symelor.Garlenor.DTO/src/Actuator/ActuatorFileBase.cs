using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Base for every actuator file; the header says which file type it is, and the text dump
    /// begins with that header.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class ActuatorFileBase : ISymelorFileSerializable, IStringBuilderAppendable
    {
        /// <summary>
        /// E035.R001 Read actuator file.
        /// </summary>
        /// <value> 
        /// Reading a value of Null is an error!
        /// </value>
        /// <remarks>
        /// <para>Mandatory value. Setting this to Null is allowed when serializing responses.</para>
        /// <para>The <see cref="ActuatorHeader"/> determines what kind of actuator file this is (e.g. <see cref="FileType.SmartLocker"/>, <see cref="FileType.DesFireConfiguration"/>, <see cref="FileType.Mifare"/>, ...)</para> 
        /// </remarks>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public abstract ActuatorHeader Header { get; set; }

        /// <summary>
        /// Not marked as a data member, so the data contract serializer leaves this hash out.
        /// </summary>
        public byte[] FileHash { get; set; }

        /// <summary>
        ///  Initialize/OTA Password verification
        /// </summary>
        /// <value> 
        /// Reading Null is allowed
        /// </value>
        /// <remarks>
        /// <para>Optional value. Setting this to <c>Null</c> is allowed and will NOT lead to an exception.</para>
        /// </remarks>
        public byte[] PasswordVerification { get; set; }

        public virtual StringBuilder Append(StringBuilder text)
        {
            // A null header is allowed when a response is serialized, so the dump skips the header
            // block rather than throw.
            if (this.Header != null)
            {
                InfoBuilder.AddInfoEmptyLine(text);
                InfoBuilder.AddInfoLine(text, "*** Header ***");
                InfoBuilder.AddInfoLine(text, "----------------");
                Header.Append(text);
            }

            return text;
        }
    }
}
