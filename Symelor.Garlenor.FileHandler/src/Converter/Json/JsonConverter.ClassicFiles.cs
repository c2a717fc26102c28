/*
 * Turns one classic transponder file into its JSON description. AddFileParameter picks a branch by
 * the file's runtime type, appends a JSON application built from the container's data context to
 * the caller's list, and copies the file's index, identifier, site key, block usage and sectors
 * into the given file structure. FillAndAlignRight sizes card id bytes for the identification
 * branch, and ConvertDataStructureToCardLinkType maps a structure type to card link type text.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.TraceBackFile;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    public partial class JsonConverter
    {
        private static void AddFileParameter(Domain.MediaFile.JsonTxpClassic fileStructure, TransponderContainer container, List<JsonTxpContainerApplication> applications, ClassicFile classicFile)
        {
            MediaDataContext dataContext = container.DataContext;

            // The three type checks are separate ifs, not else-ifs, so a file matching more than
            // one would run each branch, and the later branch overwrites the file structure
            // fields.
            if (classicFile is ClassicCardLinkDataFile)
            {
                ClassicCardLinkDataFile cardLinkDataFile = classicFile as ClassicCardLinkDataFile;
                // The validation option is fixed to UseBoltBoxTime here, whatever the file holds.
                var cardLinkApp = new JsonTxpCardLink() { ValidationOption = CardLinkValidationOption.UseBoltBoxTime.ToString() };
                // Unlike the other two branches, the card link application and the file structure
                // fields are written even when CardLinkAccess is null; the application then simply
                // has no Data.
                if (dataContext.CardLinkAccess != null)
                {
                    cardLinkApp.Data = ToJsonCardLinkAccess(dataContext.CardLinkAccess);
                }

                applications.Add(cardLinkApp);

                fileStructure.ApplicationIndex = cardLinkDataFile.ApplicationIndex;
                fileStructure.ApplicationId = cardLinkDataFile.ApplicationId;
                fileStructure.SiteKeyIndex = (int)cardLinkDataFile.ApplyingSiteKey;
                fileStructure.KeyType = "SiteKeyApplication";
                // The same three access-condition bytes are written in every branch.
                fileStructure.AccessConditions = new List<byte>() { 0x78, 0x77, 0x88 };
                // Integer division drops any remainder, so a size that is not a whole number of
                // blocks counts only its full blocks.
                fileStructure.MemoryBlockUsage = cardLinkDataFile.Size / ClassicBlock.BlockSize;
                fileStructure.SectorNumbers = new List<byte>(cardLinkDataFile.MADlessBitfield);
            }

            if (classicFile is ClassicIdentificationFile)
            {
                JsonTxpIdentification basicApp = new JsonTxpIdentification();
                ClassicIdentificationFile classicIdentificationFile = classicFile as ClassicIdentificationFile;
                // Without identification data, neither the application nor any file structure
                // field is written for this file.
                if (dataContext.Identification != null)
                {
                    // The card id is cut or zero-padded on the left to its declared Length; see
                    // FillAndAlignRight.
                    JsonIdentification jsonBasicApp = new JsonIdentification()
                    {
                        CardId = new List<byte>(FillAndAlignRight(dataContext.Identification.CardId.Value, dataContext.Identification.CardId.Length))
                    };
                    basicApp.Data = jsonBasicApp;


                    applications.Add(basicApp);

                    fileStructure.ApplicationIndex = classicIdentificationFile.ApplicationIndex;
                    fileStructure.ApplicationId = classicIdentificationFile.ApplicationId;
                    fileStructure.SiteKeyIndex = (int)classicIdentificationFile.ApplyingSiteKey;
                    fileStructure.KeyType = "SiteKeyApplication";
                    fileStructure.AccessConditions = new List<byte>() { 0x78, 0x77, 0x88 };
                    fileStructure.MemoryBlockUsage = classicIdentificationFile.Size / ClassicBlock.BlockSize;
                    fileStructure.SectorNumbers =  new List<byte>(classicIdentificationFile.MADlessBitfield);
                }
            }

            if (classicFile is ClassicActuatorStatusFile)
            {
                JsonTxpActuatorStatus actuatorStatus = new JsonTxpActuatorStatus();
                ClassicActuatorStatusFile actuatorStatusFile = classicFile as ClassicActuatorStatusFile;
                // Both ActuatorStatus and CardLinkAccess must be present, although only
                // ActuatorStatus entries are read below.
                if (dataContext.ActuatorStatus != null && dataContext.CardLinkAccess != null)
                {
                    actuatorStatus.Data = new List<JsonActuatorStatusEntry>();

                    foreach (ActuatorStatusEntry entry in dataContext.ActuatorStatus.Entries)
                    {
                        // The DateTime is rebuilt from its parts, so its Kind is Unspecified.
                        JsonActuatorStatusEntry actuatorStatusEntry = new Json.Domain.MediaFile.JsonActuatorStatusEntry()
                        {
                            EvenDateTime = new System.DateTime(entry.EventTime.Year, entry.EventTime.Month, entry.EventTime.Day, entry.EventTime.Hour, entry.EventTime.Minute, entry.EventTime.Second),
                            AdministrationDomain = entry.AdministrationDomain,
                            DoorNumber = entry.DoorNumber,
                            IsTraceBackFull = entry.TracebackFull,
                            IsBatteryLow = entry.BatteryLow
                        };
                        // Entries with a door number below 512 are stored as null rather than
                        // skipped, so the list keeps one slot per source entry and positions still
                        // line up.
                        if (actuatorStatusEntry.DoorNumber >= 512)
                        {
                            (actuatorStatus.Data as List<JsonActuatorStatusEntry>).Add(actuatorStatusEntry);
                        }
                        else
                        {
                            (actuatorStatus.Data as List<JsonActuatorStatusEntry>).Add(null);
                        }
                    }

                    applications.Add(actuatorStatus);

                    fileStructure.ApplicationIndex = actuatorStatusFile.ApplicationIndex;
                    fileStructure.ApplicationId = actuatorStatusFile.ApplicationId;
                    fileStructure.SiteKeyIndex = (int)actuatorStatusFile.ApplyingSiteKey;
                    fileStructure.KeyType = "SiteKeyApplication";
                    fileStructure.AccessConditions = new List<byte>() { 0x78, 0x77, 0x88 };
                    fileStructure.MemoryBlockUsage = actuatorStatusFile.Size / ClassicBlock.BlockSize;
                    fileStructure.SectorNumbers = new List<byte>(actuatorStatusFile.MADlessBitfield);
                }
            }
        }

        /// <summary>
        /// Only TemporaryMaster_1_0 loses its version suffix; any value not listed falls back to
        /// "Access_1_1", so the initial empty string is never returned.
        /// </summary>
        private static string ConvertDataStructureToCardLinkType(DataStructureType cardLinkStructure)
        {
            string cardLinkType = string.Empty;

            switch (cardLinkStructure)
            {
                case DataStructureType.Service_1_0: cardLinkType = "Service_1_0"; break;
                case DataStructureType.Access_1_0: cardLinkType = "Access_1_0"; break;
                case DataStructureType.Access_1_1: cardLinkType = "Access_1_1"; break;
                case DataStructureType.TemporaryMaster_1_0: cardLinkType = "TemporaryMaster"; break;
                case DataStructureType.Service_1_1: cardLinkType = "Service_1_1"; break;
                default: cardLinkType = "Access_1_1"; break;

            }
            return cardLinkType;
        }

        /// <summary>
        /// Returns the last size bytes of array, padding with leading zeros when array is shorter.
        /// Example: {1,2,3} with size 5 gives {0,0,1,2,3}; {1,2,3,4} with size 2 gives {3,4}. The
        /// array must not be null.
        /// </summary>
        private static IEnumerable<byte> FillAndAlignRight(byte[] array, int size)
        {
            // A negative offset counts the zero bytes to emit before copying starts at index 0.
            int indexOffset = array.Length - size;

            byte[] result = new byte[size];
            for (int resultIndex = 0; resultIndex < size; resultIndex++)
            {
                result[resultIndex] = indexOffset < 0 ? (byte)0x00 : array[indexOffset];
                indexOffset++;
            }

            return result;
        }

    }
}
