using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using FileHandlerBase = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerFileHeader;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Tasks;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Wrapper for the internal file header structure <seealso cref="Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan"/>.
    /// Used to extend the structure.
    /// </summary>
    [Serializable]
    internal sealed class ProgrammerKeyPlanInternal : ProgrammerKeyPlan
    {
        #region Members

        private List<FileHandlerBase> _ActuatorHeaderFiles;
        private List<FileHandlerBase> _TraceBackHeaderFiles;
        private List<FileHandlerBase> _FeedbackHeaderFiles;

        #endregion // Members

        #region Internal properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        internal bool IsValid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is on programmer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is on programmer; otherwise, <c>false</c>.
        /// </value>
        internal bool IsOnProgrammer { get; set; }

        /// <summary>
        /// Gets the name of the directory.
        /// </summary>
        /// <value>
        /// The name of the directory.
        /// </value>
        internal string DirectoryName
        {
            get
            {
                // Key plan id in four uppercase hex digits, e.g. id 10 gives "000A".
                return string.Format("{0:X4}", base.KeyPlanId);
            }
        }

        /// <summary>
        /// Gets the full name of the directory.
        /// </summary>
        /// <value>
        /// The full name of the directory.
        /// </value>
        internal string FullDirectoryName
        {
            get
            {
                // Absolute path with a leading slash, built from DirectoryName below the key plan
                // directory.
                return "/" + TaskHelper.KeyPlanDirectoryName + "/" + DirectoryName;
            }
        }

        /// <summary>
        /// Gets the key plan.
        /// </summary>
        /// <value>
        /// The key plan.
        /// </value>
        internal ProgrammerKeyPlan KeyPlan { get; private set; }

        /// <summary>
        /// Gets the actuator header files.
        /// </summary>
        /// <value>
        /// The actuator header files.
        /// </value>
        internal List<FileHandlerBase> ActuatorHeaderFilesInternal
        {
            get { return _ActuatorHeaderFiles; }
            set { _ActuatorHeaderFiles = value; }
        }

        /// <summary>
        /// Gets the traceback header files.
        /// </summary>
        /// <value>
        /// The traceback header files.
        /// </value>
        internal List<FileHandlerBase> TraceBackHeaderFilesInternal
        {
            get { return _TraceBackHeaderFiles; }
            set { _TraceBackHeaderFiles = value; }
        }

        /// <summary>
        /// Gets or sets the feedback header files internal.
        /// </summary>
        /// <value>
        /// The feedback header files internal.
        /// </value>
        internal List<FileHandlerBase> FeedbackHeaderFilesInternal
        {
            get { return _FeedbackHeaderFiles; }
            set { _FeedbackHeaderFiles = value; }
        }

        #endregion // Internal properties

        #region Public Properties

        /// <summary>
        /// Gets the actuator header files.
        /// </summary>
        /// <value>
        /// The header files, or <c>null</c> if the internal collection hasn't been set yet.
        /// </value>
        public ReadOnlyCollection<ProgrammerFileHeader> ActuatorHeaderFiles
        {
            get
            {
                if (ActuatorHeaderFilesInternal == null)
                {
                    return null;
                }
                // ReadOnlyCollection wraps the live list instead of copying it, so later changes
                // to the internal list show through; only writes through this view are blocked.
                return new ReadOnlyCollection<ProgrammerFileHeader>(ActuatorHeaderFilesInternal);
            }
        }

        /// <summary>
        /// Gets the traceback header files.
        /// </summary>
        /// <value>
        /// The traceback header files, or <c>null</c> if the internal collection hasn't been set yet.
        /// </value>
        public ReadOnlyCollection<ProgrammerFileHeader> TraceBackHeaderFiles
        {
            get
            {
                if (TraceBackHeaderFilesInternal == null)
                {
                    return null;
                }
                return new ReadOnlyCollection<ProgrammerFileHeader>(TraceBackHeaderFilesInternal);
            }
        }

        #endregion // Public Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammerKeyPlanInternal"/> class.
        /// </summary>
        /// <param name="keyPlanName">Name of the key plan.</param>
        /// <param name="keyPlanId">The key plan unique identifier.</param>
        /// <param name="spc">The SPC.</param>
        /// <param name="isValid">if set to <c>true</c> [is valid].</param>
        internal ProgrammerKeyPlanInternal(string keyPlanName, UInt16 keyPlanId, uint spc, bool isValid)
        {
            Name = keyPlanName;
            KeyPlanId = keyPlanId;
            // Id 0 always marks the default key plan.
            IsDefaultKeyPlan = keyPlanId == 0;
            Spc = spc;
            IsValid = isValid;

            // KeyPlan is only created for valid plans and stays null for invalid ones.
            if (isValid)
            {
                // Create the key plan for the programmer.
                KeyPlan = new ProgrammerKeyPlan()
                {
                    Name = keyPlanName,
                    KeyPlanId = keyPlanId,
                    IsDefaultKeyPlan = keyPlanId == 0,
                    SourceProgrammer = ProgrammerModel.Pumori,
                    Spc = spc
                };
            }
        }
        
        /// <summary>
        /// Gets the programmer key plan.
        /// </summary>
        /// <param name="keyPlan">The key plan.</param>
        /// <returns></returns>
        internal static ProgrammerKeyPlan GetProgrammerKeyPlan(ProgrammerKeyPlan keyPlan)
        {
            // Internal plans are swapped for their inner KeyPlan, which is null for invalid plans;
            // any other plan is returned as it is.
            ProgrammerKeyPlanInternal internalKeyPlan = keyPlan as ProgrammerKeyPlanInternal;
            if (internalKeyPlan != null)
            {
                return internalKeyPlan.KeyPlan;
            }

            return keyPlan;
        }

        /// <summary>
        /// Gets a new key plan that has not been used by the programmer.
        /// </summary>
        /// <param name="newKeyPlanName">New name of the key plan.</param>
        /// <param name="existingKeyPlans">The existing key plans.</param>
        /// <returns></returns>
        internal static ProgrammerKeyPlanInternal GetNewKeyPlan(string newKeyPlanName, IList<ProgrammerKeyPlanInternal> existingKeyPlans)
        {
            // Hands out the lowest id not used by existingKeyPlans, starting at 0, so the default
            // id 0 is taken first if free. 65535 is never handed out, and null is returned when 0
            // to 65534 are all in use.
            UInt16 newKeyPlanId = 0;

            while (newKeyPlanId < UInt16.MaxValue)
            {
                // The whole list is scanned again for every candidate id.
                if (!existingKeyPlans.Any(keyPlan => keyPlan.KeyPlanId == newKeyPlanId))
                {
                    // New plans start with SPC 0 and are marked as not yet on the programmer.
                    return new ProgrammerKeyPlanInternal(newKeyPlanName, newKeyPlanId, 0, true) { IsOnProgrammer = false };
                }

                newKeyPlanId++;
            }

            return null;
        }

        /// <summary>
        /// Gets the file header.
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="isActuatorConfiguration"></param>
        /// <returns></returns>
        internal FileHandlerBase GetProgrammerFileHeader(UInt16 fileId, bool isActuatorConfiguration)
        {
            // isActuatorConfiguration selects the actuator list, otherwise the traceback list; the
            // feedback list is never searched. The first header with the id wins.
            List<ProgrammerFileHeader> collection = isActuatorConfiguration ? ActuatorHeaderFilesInternal : TraceBackHeaderFilesInternal;

            if (collection == null)
            {
                return null;
            }

            foreach (ProgrammerFileHeader header in collection)
            {
                if (header.FileId == fileId)
                {
                    return header;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the file header.
        /// </summary>
        /// <param name="programmerFileHeader"></param>
        /// <returns></returns>
        internal FileHandlerBase GetProgrammerFileHeader(FileHandlerBase programmerFileHeader)
        {
            // Headers with FileType Index are looked up in the actuator list, all others in the
            // traceback list.
            return GetProgrammerFileHeader(programmerFileHeader.FileId, programmerFileHeader.FileType == Garlenor.DTO.Actuator.FileType.Index);
        }
        
        /// <summary>
        /// Removes the file header.
        /// </summary>
        /// <param name="programmerFileHeader"></param>
        internal void RemoveProgrammerFileHeader(FileHandlerBase programmerFileHeader)
        {
            FileHandlerBase header = null;

            // Only the actuator list is searched, and only the first header with a matching FileId
            // is removed. If none matches, header stays null and the list is left unchanged. The
            // list must not be null.
            foreach (FileHandlerBase headerInternal in ActuatorHeaderFilesInternal)
            {
                if (headerInternal.FileId == programmerFileHeader.FileId)
                {
                    header = headerInternal;
                    break;
                }
            }

            ActuatorHeaderFilesInternal.Remove(header);
        }

        /// <summary>
        /// Adds the or updates the file header.
        /// </summary>
        /// <param name="programmerFileHeader">The file header.</param>
        internal void AddOrUpdateProgrammerFileHeader(FileHandlerBase programmerFileHeader)
        {
            // Only adds, so an existing header with the same id is not updated. The list is chosen
            // by FileKind here, while the lookup chooses it by FileType.
            if (GetProgrammerFileHeader(programmerFileHeader) == null)
            {
                if (programmerFileHeader.FileKind == Garlenor.DTO.Programmer.Content.ProgrammerFileKind.MachineData)
                {
                    ActuatorHeaderFilesInternal.Add(programmerFileHeader);
                }
                else
                {
                    TraceBackHeaderFilesInternal.Add(programmerFileHeader);
                }
            }
        }

        /// <summary>
        /// Gets the name of the key plan by.
        /// </summary>
        /// <param name="keyPlanName">Name of the key plan.</param>
        /// <param name="keyPlans">The key plans.</param>
        /// <returns></returns>
        public static ProgrammerKeyPlan GetKeyPlanByName(string keyPlanName, IList<ProgrammerKeyPlan> keyPlans)
        {
            // Case-sensitive exact match that returns the first plan with that name, or null.
            foreach (ProgrammerKeyPlan keyPlan in keyPlans)
            {
                if (keyPlanName == keyPlan.Name)
                {
                    return keyPlan;
                }
            }

            return null;
        }
    }
}
