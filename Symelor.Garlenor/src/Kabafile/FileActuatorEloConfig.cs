/*
 * Extends FileActuatorConfig with a user authorisation block and a master block for this actuator
 * family. The class does not create those blocks; derived constructors must assign both fields
 * before any property here is used. UserMedias converts between the stored key entries and
 * ActuatorUserMedia objects, reversing the UID bytes in each direction. When a file is loaded,
 * HandleLoadedData swaps in the parsed blocks with their lists sorted. After a successful Load,
 * AssignTimeProfiles adjusts the time profile list to the indices that the authorisation entries
 * reference.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;
    using System.Collections.Generic;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.SmartCom.Control;
    using Symelor.Garlenor.DTO;
    using Symelor.Garlenor.DTO.Actuator;
    using Media = Symelor.Garlenor.Kabafile.Domain.Media;

    public abstract class FileActuatorEloConfig : FileActuatorConfig
    {
        internal BlockActUserAuthorisation _ActUserAuthorisation;
        
        internal BlockActMaster _ActMasters;

        /// <summary>
        /// The setter sorts the passed collection in place before storing it, so the caller's
        /// collection is reordered too; a null value throws.
        /// </summary>
        public PrimeKeyCollection UserAuthorisationList
        {
            get
            {
                return this._ActUserAuthorisation.AuthList;
            }

            set
            {
                value.Sort();
                this._ActUserAuthorisation.AuthList = value;
            }
        }

        /// <summary>
        /// Returns a new list made from the current authorisation entries, or null if there are
        /// none. Each entry's UID bytes are reversed and UidType is set to Uid. Changing the
        /// returned list does not change the file unless the list is assigned back.
        /// </summary>
        public List<ActuatorUserMedia> UserMedias
        {
            get
            {
                PrimeKeyCollection list = this.UserAuthorisationList;
                if (list == null)
                {
                    return null;
                }

                List<ActuatorUserMedia> result = new List<ActuatorUserMedia>(list.Count);

                foreach (KeyEntry keyEntry in list)
                {
                    ActuatorUserMedia actuatorUserMedia = new ActuatorUserMedia
                    {
                        Uid = new UID(GetReversedByteArray(keyEntry.UID.Value)),
                        UidType = UidType.Uid,
                        MasterMediaIndex = keyEntry.MasterIndex,
                        TimeProfileIndex = keyEntry.TimeIndex,
                        DoCheckTwinTime = keyEntry.CheckTwinTime,
                        IsSymelorMedia = keyEntry.CheckIsSymelorMedia,
                    };
                    result.Add(actuatorUserMedia);
                }

                return result;
            }

            set
            {
                // A null value clears the list.
                if (value == null)
                {
                    this._ActUserAuthorisation.AuthList = new PrimeKeyCollection();
                    return;
                }

                PrimeKeyCollection list = new PrimeKeyCollection(value.Count);
                
                foreach (ActuatorUserMedia actuatorUserMedia in value)
                {
                    // Reverses the UID bytes, the same way the getter does, so reading and then
                    // writing a medium gives back the original byte order; for example, {01,02,03}
                    // is stored as {03,02,01}.
                    Uid uid = new Uid(GetReversedByteArray(actuatorUserMedia.Uid.Value));
                    
                    int masterIndex;
                    if (actuatorUserMedia.MasterMediaIndex.HasValue)
                    {
                        masterIndex = actuatorUserMedia.MasterMediaIndex.Value;
                    }
                    else
                    {
                        // A medium without a master index is stored with 240; the chosen value is
                        // then cast to byte when the entry is built.
                        masterIndex = 240;
                    }

                    KeyEntry primeKeyEntry = new KeyEntry(uid, (byte)masterIndex, actuatorUserMedia.TimeProfileIndex, actuatorUserMedia.DoCheckTwinTime, actuatorUserMedia.IsSymelorMedia);
                    list.Add(primeKeyEntry);
                }

                // Assigns through the property rather than the field, so the new list is sorted
                // before it is stored.
                this.UserAuthorisationList = list;
            }
        }

        /// <summary>
        /// Like UserAuthorisationList, the setter sorts the given collection in place and rejects
        /// null by throwing.
        /// </summary>
        public PrimeKeyCollection Masters
        {
            get
            {
                return this._ActMasters.Masters;
            }

            set
            {
                value.Sort();
                this._ActMasters.Masters = value; 
            }
        }

        /// <summary>
        /// Keeps the two blocks in line with the login master type: MasterB turns off the master
        /// list and marks the authorisation structure as MasterB, and MasterA does the opposite.
        /// Other media types leave both flags as they are. The base then stores the value.
        /// </summary>
        public override Media LoginMaster
        {
            get
            {
                return base.LoginMaster;
            }

            set
            {
                if (value.MediaType == Media.MediaTypes.MasterB)
                {
                    this._ActMasters.MastersAllowed = false;
                    this._ActUserAuthorisation.MasterBStructure = true;
                }
                else if (value.MediaType == Media.MediaTypes.MasterA)
                {
                    this._ActMasters.MastersAllowed = true;
                    this._ActUserAuthorisation.MasterBStructure = false;
                }

                base.LoginMaster = value;
            }
        }

        public FileActuatorEloConfig(DeviceId deviceId, int version, enumFILETYPE fileType)
            : base(deviceId, version, fileType)
        {
        }

        /// <summary>
        /// Writes the input into a new array in reverse order and leaves the input untouched; for
        /// example, [A,B,C] gives ret[2]=A, ret[1]=B, ret[0]=C.
        /// </summary>
        private static byte[] GetReversedByteArray(byte[] value)
        {
            int len = value.Length;
            byte[] ret = new byte[len];

            for (int i = 0, j = len; i < len; ++i)
            {
                ret[--j] = value[i];
            }

            return ret;
        }

        public override string ToString()
        {
            return "FileActuatorEloConfig";
        }

        /// <summary>
        /// Uses 30 profile slots. It marks each TimeIndex that the authorisation entries reference,
        /// ignoring indices of 30 or more. Next it adds a new TimeProfile for every index 1 to 29
        /// that the list does not yet contain. Finally it calls Remove for every index 0 to 29 that
        /// no entry marked. For example, if the entries use time indices 3 and 7, the referenced
        /// slots 3 and 7 are kept, and a new TimeProfile is created for either one that was
        /// missing. Nothing happens when there is no authorisation list.
        /// </summary>
        private void AssignTimeProfiles()
        {
            const int numberOfTimeProfiles = 30;

            // look wich profiles are used
            bool[] isUsed = new bool[numberOfTimeProfiles];
            for (int k = 0; k < numberOfTimeProfiles; k++)
            {
                isUsed[k] = false;
            }

            PrimeKeyCollection authList = this.UserAuthorisationList;

            if (authList != null)
            {
                foreach (KeyEntry pke in authList)
                {
                    // The bound check keeps larger time indices from going outside the isUsed
                    // array.
                    if (pke.TimeIndex < numberOfTimeProfiles)
                    {
                        isUsed[pke.TimeIndex] = true;
                    }
                }

                // Missing profiles are added before the pruning step, so a referenced index is
                // sure to have a profile when the removal loop runs.
                for (int j = 1; j < numberOfTimeProfiles; j++)  // no time profiles at index 0 allowed
                {
                    if (!this.TimeProfileList.Contains(j))
                    {
                        this.TimeProfileList.Add(new TimeProfile((byte)j));
                    }
                }

                TimeProfileCollection tp = this.TimeProfileList;
                if (tp != null)
                {
                    for (int i = 0; i < numberOfTimeProfiles; i++)
                    {
                        if (!isUsed[i])
                        {
                            tp.Remove(i);  
                        }
                    }

                    this.TimeProfileList = null;
                    this.TimeProfileList = tp;
                }
            }
        }

        /// <summary>
        /// Adjusts the time profiles only after the base load succeeds; a failed load returns false
        /// without changing them.
        /// </summary>
        internal override bool Load(string fileName)
        {
            if (base.Load(fileName))
            {
                this.AssignTimeProfiles();
                return true;
            }

            return false;
        }

        internal override bool Load(byte[] data)
        {
            if (base.Load(data))
            {
                this.AssignTimeProfiles();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each block is built first, then takes the place of the current one in _Blocks, and its
        /// list is sorted right away. Any exception is written to the debug log and not rethrown,
        /// so the caller is not told of the failure.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                switch (tag)
                {
                    // user authorisation
                    case (ushort)Tags.TAGG_USER_AUTH:
                        this._Blocks.Remove(this._ActUserAuthorisation);
                        this._ActUserAuthorisation = new BlockActUserAuthorisation(data);
                        this._ActUserAuthorisation.AuthList.Sort();
                        this._Blocks.Add(this._ActUserAuthorisation);
                        break;

                    // master
                    case Definitions.FT_ACT_MASTER:
                        this._Blocks.Remove(this._ActMasters);
                        this._ActMasters = new BlockActMaster(data);
                        this._ActMasters.Masters.Sort();
                        this._Blocks.Add(this._ActMasters);
                        break;

                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source);
            }
        }

        /// <summary>
        /// The base cleanup runs first, then both block references are dropped.
        /// </summary>
        protected override void Destroy()
        {
            base.Destroy();
            this._ActUserAuthorisation = null;
            this._ActMasters = null;
        }
    }
}
