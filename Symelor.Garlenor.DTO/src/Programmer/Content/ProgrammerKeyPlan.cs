using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Handles programmer key plans.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProgrammerKeyPlan
    {
        private string _Name;

        /// <summary>
        /// Gets/Sets the name of the key plan.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private bool _IsDefaultKeyPlan;

        /// <summary>
        /// Is this the default key plan for this programmer?
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public bool IsDefaultKeyPlan
        {
            get { return _IsDefaultKeyPlan; }
            set { _IsDefaultKeyPlan = value; }
        }

        private ProgrammerModel _SourceProgrammer;

        /// <summary>
        /// Gets/Sets the source programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ProgrammerModel SourceProgrammer
        {
            get { return _SourceProgrammer; }
            set { _SourceProgrammer = value; }
        }

        private ushort _KeyPlanId;

        /// <summary>
        /// Gets/Sets the Id of the key plan.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public ushort KeyPlanId
        {
            get { return _KeyPlanId; }
            set { _KeyPlanId = value; }
        }

        private ProgrammerKeyPlanStatus _Status;
        /// <summary>
        /// Gets/Sets the status of the key plan.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public ProgrammerKeyPlanStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        private uint _Spc;

        /// <summary>
        /// Gets/Sets the spc of the key plan.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public uint Spc
        {
            get { return _Spc; }
            set { _Spc = value; }
        }

        /// <summary>
        /// The default key plan shows no name. The key plan id is shown only for programmers other
        /// than ProgrammerModel.Original.
        /// </summary>
        public override string ToString()
        {
            if (IsDefaultKeyPlan)
            {
                if (SourceProgrammer == ProgrammerModel.Original)
                {
                    return string.Format("[Default] ({0})", SourceProgrammer);
                }
                else
                {
                    // X4 prints the ushort id as four uppercase hex digits; for example, id 26
                    // gives "[Default] (001A, model)".
                    return string.Format("[Default] ({0:X4}, {1})", KeyPlanId, SourceProgrammer);
                }
            }
            else
            {
                if (SourceProgrammer == ProgrammerModel.Original)
                {
                    return string.Format("{0} ({1})", Name, SourceProgrammer);
                }
                else
                {
                    // Same layout as the default case, with Name in front; for example, "Plan A
                    // (001A, model)".
                    return string.Format("{0} ({1:X4}, {2})", Name, KeyPlanId, SourceProgrammer);
                }
            }
        }
    }
}
