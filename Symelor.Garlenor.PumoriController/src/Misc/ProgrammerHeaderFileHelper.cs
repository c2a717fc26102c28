/*
 * Keeps a programmer's header files indexed by name, GUID and file id, so that an incoming
 * actuator header can be matched to an existing file. The constructor fills the three dictionaries
 * from a list. CalculateDownload then looks the actuator header up by GUID and by name, and either
 * creates a new header with the next free file id or overwrites the matched one. It updates the
 * dictionaries as it goes, so later calls on the same helper see the change. A match by GUID takes
 * precedence over a match by name.
 */
using System;
using System.Collections.Generic;

using FileHandlerBase = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerFileHeader;
using KeyPlanBase = Symelor.Garlenor.DTO.Programmer.Content.ProgrammerKeyPlan;
using Symelor.Shared.Diagnostics;
using System.Reflection;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Helper class, that handles the <seealso cref="HeaderFile"/>s inside a <seealso cref="KeyPlanBase"/>.
    /// </summary>
    public class ProgrammerHeaderFileHelper
    {
        /// <summary>
        /// Gets or sets the name dictionary.
        /// </summary>
        /// <value>
        /// The name dictionary.
        /// </value>
        private Dictionary<string, FileHandlerBase> NameDictionary { get; set; }
        /// <summary>
        /// Gets or sets the unique identifier dictionary.
        /// </summary>
        /// <value>
        /// The unique identifier dictionary.
        /// </value>
        private Dictionary<Guid, FileHandlerBase> GuidDictionary { get; set; }
        /// <summary>
        /// Gets or sets the identifier dictionary.
        /// </summary>
        /// <value>
        /// The identifier dictionary.
        /// </value>
        private Dictionary<UInt16, FileHandlerBase> IdDictionary { get; set; }
        /// <summary>
        /// Gets or sets the identifier counter.
        /// </summary>
        /// <value>
        /// The identifier counter.
        /// </value>
        private UInt16 IdCounter { get; set; }

        /// <summary>
        /// Gets or sets the parent key plan.
        /// </summary>
        /// <value>
        /// The parent key plan.
        /// </value>
        private KeyPlanBase ParentKeyPlan { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammerHeaderFileHelper"/> class.
        /// <para/>
        /// May only be used for syncing with the programmer -> if keys shall be checked!
        /// </summary>
        /// <param name="headerFiles">The header files.</param>
        /// <param name="parentKeyPlan">The parent key plan.</param>
        public ProgrammerHeaderFileHelper(IList<FileHandlerBase> headerFiles, KeyPlanBase parentKeyPlan)
        {
            ParentKeyPlan = parentKeyPlan;

            // All three dictionaries point at the same header objects, so a change made to a
            // header through one lookup is visible through the others.
            NameDictionary = new Dictionary<string, FileHandlerBase>();
            GuidDictionary = new Dictionary<Guid, FileHandlerBase>();
            IdDictionary = new Dictionary<ushort, FileHandlerBase>();

            if (headerFiles != null)
            {
                foreach (FileHandlerBase header in headerFiles)
                {
                    // The first header with a given name wins; later ones with the same name are
                    // left out of every dictionary and are only logged. Names must not be null,
                    // since Dictionary rejects null keys.
                    if (!NameDictionary.ContainsKey(header.Name))
                    {
                        NameDictionary.Add(header.Name, header);
                        // Headers with distinct names must also have distinct file ids, because
                        // Dictionary.Add throws on a repeated key.
                        IdDictionary.Add(header.FileId, header);

                        if (header.Guid.HasValue)
                        {
                            // A repeated GUID keeps the first header it was seen with and is
                            // skipped without a log entry.
                            if (!GuidDictionary.ContainsKey(header.Guid.Value))
                            {
                                GuidDictionary.Add(header.Guid.Value, header);
                            }
                        }
                    }
                    else
                    {
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, "Programmer file with same name '" + header.Name + "'.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the next identifier.
        /// </summary>
        /// <returns></returns>
        private UInt16 GetNextId()
        {
            // Scans upward from IdCounter and wraps from 65535 back to 0. For example, with ids 0,
            // 1 and 3 taken and the counter at 0, it returns 2.
            while (true)
            {
                if (!IdDictionary.ContainsKey(IdCounter))
                {
                    // The counter is left on the returned id rather than advanced. The caller must
                    // therefore add the new header to IdDictionary before the next call, or the
                    // same id comes back.
                    return IdCounter;
                }
                else
                {
                    if (IdCounter == UInt16.MaxValue)
                    {
                        IdCounter = 0;
                    }
                    else
                    {
                        IdCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds to dictionaries.
        /// </summary>
        /// <param name="newHeaderFile">The new header file.</param>
        private void AddToDictionaries(FileHandlerBase newHeaderFile)
        {
            // Add throws if the name, id or GUID is already indexed. CalculateDownload only calls
            // this after both the GUID and the name lookups have failed, and it takes the id from
            // GetNextId.
            NameDictionary.Add(newHeaderFile.Name, newHeaderFile);
            IdDictionary.Add(newHeaderFile.FileId, newHeaderFile);

            if (newHeaderFile.Guid.HasValue)
            {
                GuidDictionary.Add(newHeaderFile.Guid.Value, newHeaderFile);
            }
        }

        /// <summary>
        /// Updates the unique identifier.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="headerFile">The header file.</param>
        private void UpdateGuid(FileHandlerBase oldValue, ActuatorHeader newValue, FileHandlerBase headerFile)
        {
            // Drops the header's previous GUID mapping first, so the header is no longer found
            // under a GUID it is about to lose.
            if (oldValue != null && oldValue.Guid.HasValue)
            {
                if (GuidDictionary.ContainsKey(oldValue.Guid.Value))
                {
                    GuidDictionary.Remove(oldValue.Guid.Value);
                }
            }

            // Any other header still mapped to the incoming GUID loses that mapping, which keeps
            // each GUID pointing at one header.
            if (newValue != null && newValue.Guid.HasValue)
            {
                if (GuidDictionary.ContainsKey(newValue.Guid.Value))
                {
                    GuidDictionary.Remove(newValue.Guid.Value);
                }
            }

            // A null incoming GUID leaves the header unindexed by GUID and clears its Guid
            // property.
            if (newValue.Guid.HasValue)
            {
                GuidDictionary.Add(newValue.Guid.Value, headerFile);
            }

            headerFile.Guid = newValue.Guid;
        }

        /// <summary>
        /// Updates the name.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="headerFile">The header file.</param>
        private void UpdateName(FileHandlerBase oldValue, ActuatorHeader newValue, FileHandlerBase headerFile)
        {
            // Mirrors UpdateGuid for names: the old name and any other header holding the new name
            // are unmapped, and then the new name is mapped to this header.
            if (oldValue != null)
            {
                if (NameDictionary.ContainsKey(oldValue.Name))
                {
                    NameDictionary.Remove(oldValue.Name);
                }
            }

            if (NameDictionary.ContainsKey(newValue.Name))
            {
                NameDictionary.Remove(newValue.Name);
            }

            // An empty name is not indexed, so the header can then no longer be found by name.
            if (!string.IsNullOrEmpty(newValue.Name))
            {
                NameDictionary.Add(newValue.Name, headerFile);
            }

            headerFile.Name = newValue.Name;
        }

        /// <summary>
        /// Tries to find the header file and returns it as an output parameter.
        /// </summary>
        /// <param name="actuatorHeader"></param>
        /// <param name="headerFile">A new instance of <seealso cref="FileHandlerBase"/>.</param>
        /// <param name="fileToDeleteWithSameName"></param>
        /// <returns></returns>
        public ActuatorFileDownloadResult CalculateDownload(ActuatorHeader actuatorHeader, out FileHandlerBase headerFile, out FileHandlerBase fileToDeleteWithSameName)
        {
            // The two lookups run independently, so the actuator header can match by GUID only, by
            // name only, or by both, and the two hits can be different headers.
            FileHandlerBase existingHeaderFileGuid = null;
            FileHandlerBase existingHeaderFileName = null;
            if (actuatorHeader.Guid.HasValue)
            {
                if (GuidDictionary.ContainsKey(actuatorHeader.Guid.Value))
                {
                    existingHeaderFileGuid = GuidDictionary[actuatorHeader.Guid.Value];
                }
            }

            if (NameDictionary.ContainsKey(actuatorHeader.Name))
            {
                existingHeaderFileName = NameDictionary[actuatorHeader.Name];
            }

            // Set only when a header is found by name and it is not the one found by GUID. For
            // example, if GUID G maps to file A while the actuator's name maps to file B, then B
            // is reported.
            fileToDeleteWithSameName = null;
            if (existingHeaderFileName != null)
            {
                if (existingHeaderFileGuid != existingHeaderFileName)
                {
                    fileToDeleteWithSameName = existingHeaderFileName;
                }
            }

            // Neither lookup matched, so a brand-new MachineData header is created and indexed.
            if (existingHeaderFileGuid == null && existingHeaderFileName == null)
            {
                // The file name is the id written as four uppercase hex digits, so id 26 gives
                // "001A.BMC".
                UInt16 newId = GetNextId();

                headerFile = new FileHandlerBase()
                {
                    Name = actuatorHeader.Name,
                    KeyPlanName = actuatorHeader.KeyPlanName,
                    DeviceId = actuatorHeader.DeviceId,
                    SerialNumber = actuatorHeader.SerialNumber,
                    Guid = actuatorHeader.Guid,
                    Modified = actuatorHeader.Modified,
                    ConfigurationHash = actuatorHeader.ConfigurationHash,
                    FileStatus = actuatorHeader.FileStatus,
                    InfoData = actuatorHeader.InfoData,
                    FileId = newId,
                    FileName = string.Format("{0:X4}.BMC", newId),
                    FileKind = Garlenor.DTO.Programmer.Content.ProgrammerFileKind.MachineData,
                    ProgrammingMasterName = actuatorHeader.ProgrammingMasterName,
                    ProgrammingMasterType = actuatorHeader.ProgrammingMasterType,
                    ProgrammingMasterUid = actuatorHeader.ProgrammingMasterUid,
                };

                AddToDictionaries(headerFile);

                return ActuatorFileDownloadResult.NewFile;
            }
            else if (existingHeaderFileGuid != null)
            {
                // GUID match: the matched header takes the actuator's name, and any different
                // header that held that name loses its name entry.
                UpdateName(existingHeaderFileGuid, actuatorHeader, existingHeaderFileGuid);
                headerFile = existingHeaderFileGuid;

                // Only these fields are refreshed and BatteryLevel is cleared. FileId, FileName,
                // FileKind, KeyPlanName and FileStatus keep the existing header's values.
                headerFile.BatteryLevel = null;
                headerFile.ConfigurationHash = actuatorHeader.ConfigurationHash;
                headerFile.DeviceId = actuatorHeader.DeviceId;
                headerFile.Guid = actuatorHeader.Guid;
                headerFile.InfoData = actuatorHeader.InfoData;
                headerFile.Modified = actuatorHeader.Modified;
                headerFile.Name = actuatorHeader.Name;
                headerFile.ProgrammingMasterName = actuatorHeader.ProgrammingMasterName;
                headerFile.ProgrammingMasterType = actuatorHeader.ProgrammingMasterType;
                headerFile.ProgrammingMasterUid = actuatorHeader.ProgrammingMasterUid;
                headerFile.SerialNumber = actuatorHeader.SerialNumber;

                return ActuatorFileDownloadResult.OverwriteFile;
            }
            else
            {
                // Name match only: the header found by name adopts the actuator's GUID. Because
                // there is no GUID match here, fileToDeleteWithSameName was set to this same
                // header object.
                UpdateGuid(existingHeaderFileName, actuatorHeader, existingHeaderFileName);
                headerFile = existingHeaderFileName;

                // Refreshes the same fields as the GUID branch, so the file keeps its id and file
                // name.
                headerFile.BatteryLevel = null;
                headerFile.ConfigurationHash = actuatorHeader.ConfigurationHash;
                headerFile.DeviceId = actuatorHeader.DeviceId;
                headerFile.Guid = actuatorHeader.Guid;
                headerFile.InfoData = actuatorHeader.InfoData;
                headerFile.Modified = actuatorHeader.Modified;
                headerFile.Name = actuatorHeader.Name;
                headerFile.ProgrammingMasterName = actuatorHeader.ProgrammingMasterName;
                headerFile.ProgrammingMasterType = actuatorHeader.ProgrammingMasterType;
                headerFile.ProgrammingMasterUid = actuatorHeader.ProgrammingMasterUid;
                headerFile.SerialNumber = actuatorHeader.SerialNumber;

                return ActuatorFileDownloadResult.OverwriteFile;
            }
        }
    }
}
