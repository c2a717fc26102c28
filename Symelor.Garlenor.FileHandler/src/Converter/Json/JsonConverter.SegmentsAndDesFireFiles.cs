/*
 * Converts the LEGIC data segments and DESFire files of a transponder container into JSON
 * application objects and fills the matching segment or file structure. For each segment or file,
 * a helper maps its concrete type to one of four application kinds. AddApplication then builds
 * that application from the container's shared data context and appends it to the caller's list.
 * Only when an application is appended are the layout, key and access values copied onto the given
 * structure object, so a segment or file without usable data leaves its structure untouched.
 * ToJsonCardLinkAccess translates card-link access rights, rebuilding each time stamp from its
 * calendar parts.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    public partial class JsonConverter
    {
        /// <summary>
        /// Adds the JSON application of one LEGIC data segment to the list and fills the segment's
        /// structure fields; a segment of none of the four handled kinds adds nothing.
        /// </summary>
        private static void AddSegmentParameter(JsonTxpSegment segmentStructure, TransponderContainer container, List<JsonTxpContainerApplication> applications, BaseSegmentType segment)
        {
            string applicationType = null;
            if (segment is IdentificationSegment) applicationType = "identification";
            else if (segment is CardLinkSegment) applicationType = "cardLink";
            else if (segment is ActuatorStatusSegment) applicationType = "actuatorStatus";
            else if (segment is TracebackSegment) applicationType = "traceBack";

            // Short-circuit evaluation calls AddApplication only for a recognised kind. When it
            // returns false, for example because the context holds no identification data, the
            // method returns before touching segmentStructure, so the caller's structure keeps its
            // previous values.
            if (applicationType == null || !AddApplication(applicationType, container.DataContext, applications))
            {
                return;
            }

            // This point is reached only after one of the four kinds matched and its application
            // was appended, and the segment is then read through its DataSegment members.
            var dataSegment = (DataSegment)segment;
            // A null stamp becomes an empty list rather than null; otherwise the bytes are copied
            // into a new list.
            segmentStructure.Stamp = dataSegment.StampData == null ? new List<byte>() : new List<byte>(dataSegment.StampData);
            // The encryption setting is written as the text of its value, not as a number.
            segmentStructure.SegmentEncryption = dataSegment.SegmentEncryption.ToString();
            segmentStructure.WriteReadConstraint = dataSegment.WriteReadProtectionKeyLength;
            segmentStructure.ReadOnlyLength = dataSegment.ReadOnlyLength;
            segmentStructure.IsReadProtectionActive = dataSegment.IsWholeSegmentReadOnly;
            segmentStructure.DataLength = dataSegment.SegmentDataLength;
        }

        /// <summary>
        /// Adds the JSON application of one DESFire file to the list and fills the file's
        /// application, key and access fields; a file of none of the four handled kinds adds
        /// nothing.
        /// </summary>
        private static void AddFileParameter(JsonTxpDesFire fileStructure, TransponderContainer container, List<JsonTxpContainerApplication> applications, DesFireFile desFireFile)
        {
            string applicationType = null;
            if (desFireFile is DesFireIdentificationFile) applicationType = "identification";
            else if (desFireFile is DesFireCardLinkDataFile) applicationType = "cardLink";
            else if (desFireFile is DesFireActuatorStatusFile) applicationType = "actuatorStatus";
            else if (desFireFile is DesFireTraceBackFile) applicationType = "traceBack";

            if (applicationType == null || !AddApplication(applicationType, container.DataContext, applications))
            {
                return;
            }

            // As with segments, these fields are written only after the application was appended;
            // an unhandled file kind or missing data leaves every field of fileStructure as it
            // was.
            fileStructure.ApplicationIndex = desFireFile.ApplicationIndex;
            fileStructure.ApplicationId = (int)desFireFile.ApplicationId;
            fileStructure.FileId = desFireFile.FileId;
            fileStructure.FileType = desFireFile.FileType.ConvertToString();
            fileStructure.SiteKeyIndex = (int)desFireFile.ApplyingSiteKey;
            // KeyType is always the same fixed text, whatever the file's own settings.
            fileStructure.KeyType = "SiteKeyApplication";
            fileStructure.CreateOrDeleteFilesWithoutAuthentication = desFireFile.CreateDeleteFilesWithoutAuthentication;
            fileStructure.Communication = desFireFile.Encryption.ConvertToString();
            fileStructure.ReadAccessKeyIndex = desFireFile.ReadAccessKeyIndex;
            fileStructure.WriteAccessKeyIndex = desFireFile.WriteAccessKeyIndex;
            fileStructure.ReadWriteAccessKeyIndex = desFireFile.ReadWriteAccessKeyIndex;
            fileStructure.ChangeAccessRightsKeyIndex = desFireFile.ChangeAccessRightsKeyIndex;
            // Only data and record files set FileSize; other file kinds leave it unchanged.
            if (desFireFile is DesFireDataFile dataFile)
            {
                fileStructure.FileSize = dataFile.Size;
            }
            else if (desFireFile is DesFireRecordFile recordFile)
            {
                // A record file's size is the total of all records, e.g. 16-byte records times 8
                // records gives 128.
                fileStructure.FileSize = recordFile.RecordSize * recordFile.NumberOfRecords;
            }
        }

        /// <summary>
        /// Adds the application of the given type with its data from the data context, as the
        /// classic files do: the card-link application is always added, the others only with data
        /// (actuator status only together with card-link access). Returns whether one was added.
        /// </summary>
        private static bool AddApplication(string applicationType, MediaDataContext dataContext, List<JsonTxpContainerApplication> applications)
        {
            // The keys here must match the strings chosen by the two callers; a string matching no
            // case falls through to return false.
            switch (applicationType)
            {
                case "identification":
                    // Without identification data nothing is appended, and the caller skips its
                    // structure fields.
                    if (dataContext.Identification == null)
                    {
                        return false;
                    }

                    applications.Add(new JsonTxpIdentification
                    {
                        Data = new JsonIdentification
                        {
                            CardId = new List<byte>(FillAndAlignRight(dataContext.Identification.CardId.Value, dataContext.Identification.CardId.Length))
                        }
                    });
                    return true;

                case "cardLink":
                    // The card-link application is appended even when the context has no access
                    // data; Data is then simply left unset, and the validation option is always
                    // the same fixed value.
                    var cardLinkApp = new JsonTxpCardLink { ValidationOption = CardLinkValidationOption.UseBoltBoxTime.ToString() };
                    if (dataContext.CardLinkAccess != null)
                    {
                        cardLinkApp.Data = ToJsonCardLinkAccess(dataContext.CardLinkAccess);
                    }

                    applications.Add(cardLinkApp);
                    return true;

                case "actuatorStatus":
                    // Actuator status needs both its own data and card-link access; missing either
                    // returns false, so nothing is appended for it.
                    if (dataContext.ActuatorStatus == null || dataContext.CardLinkAccess == null)
                    {
                        return false;
                    }

                    var statusEntries = new List<JsonActuatorStatusEntry>();
                    // An entry with a door number below 512 is written as null, e.g. door 300
                    // gives null while door 512 gives an entry. The event time is rebuilt from its
                    // year-to-second parts only, so any finer part is dropped.
                    foreach (ActuatorStatusEntry entry in dataContext.ActuatorStatus.Entries)
                    {
                        // Empty slots are kept as null so each entry keeps its position.
                        statusEntries.Add(entry == null || entry.DoorNumber < 512 ? null : new JsonActuatorStatusEntry
                        {
                            EvenDateTime = new System.DateTime(entry.EventTime.Year, entry.EventTime.Month, entry.EventTime.Day, entry.EventTime.Hour, entry.EventTime.Minute, entry.EventTime.Second),
                            AdministrationDomain = entry.AdministrationDomain,
                            DoorNumber = entry.DoorNumber,
                            IsTraceBackFull = entry.TracebackFull,
                            IsBatteryLow = entry.BatteryLow
                        });
                    }

                    applications.Add(new JsonTxpActuatorStatus { Data = statusEntries });
                    return true;

                case "traceBack":
                    if (dataContext.TracebackItemList == null)
                    {
                        return false;
                    }

                    // The reader inserts each entry at the front, so the entries are written last
                    // first to keep the list order.
                    var traceBackEntries = new List<JsonMediaTraceBackEntry>();
                    // Walking from the last index down to 0 writes a list [A, B, C] as C, B, A; an
                    // empty list gives an empty Data list, which is still appended.
                    for (var index = dataContext.TracebackItemList.Count - 1; index >= 0; index--)
                    {
                        TracebackItem item = dataContext.TracebackItemList[index];
                        traceBackEntries.Add(new JsonMediaTraceBackEntry
                        {
                            EvenDateTime = item.Timestamp,
                            AdministrationDomain = item.AdminArea,
                            DoorNumber = item.DoorNumber,
                            EventCode = item.Event
                        });
                    }

                    applications.Add(new JsonTxpTraceBack { Data = traceBackEntries });
                    return true;
            }

            // Reached only for an application type outside the four cases, and nothing is
            // appended.
            return false;
        }

        /// <summary>
        /// Builds the JSON card-link access from the header values, then appends the group, single
        /// and reservation rights in their source order to the lists that JsonCardLinkAccess
        /// exposes.
        /// </summary>
        private static JsonCardLinkAccess ToJsonCardLinkAccess(CardLinkAccess cardLinkAccess)
        {
            // The validation type is stored as a byte index, and the validation stamp keeps whole
            // seconds only.
            var jsonCardLinkAccess = new JsonCardLinkAccess
            {
                CardLinkType = ConvertDataStructureToCardLinkType(cardLinkAccess.DataStructure),
                AdministrationDomain = cardLinkAccess.AdministrationDomain,
                ValidationIndex = (byte)cardLinkAccess.ValidationType,
                ValidationStamp = new System.DateTime(cardLinkAccess.ValidationStamp.Year, cardLinkAccess.ValidationStamp.Month, cardLinkAccess.ValidationStamp.Day, cardLinkAccess.ValidationStamp.Hour, cardLinkAccess.ValidationStamp.Minute, cardLinkAccess.ValidationStamp.Second),
                MediaTraceBackEnabled = cardLinkAccess.IsMediaTraceBackEnabled
            };

            // Each group right carries just its group number into the JSON form.
            foreach (GroupRight groupRight in cardLinkAccess.GroupRights)
            {
                jsonCardLinkAccess.GroupRights.Add(new JsonTxpCardLinkGroupRight
                {
                    GroupNumber = groupRight.GroupNumber
                });
            }

            // Single rights keep their number and time profile; the office and privacy flags are
            // carried over under the JSON names.
            foreach (SingleRight singleRight in cardLinkAccess.SingleRights)
            {
                jsonCardLinkAccess.SingleRights.Add(new JsonTxpCardLinkSingleRight
                {
                    GroupOrDoorNumber = singleRight.GroupOrDoorNumber,
                    TimeProfileNumber = singleRight.TimeProfileNumber,
                    OfficeModeEnabled = singleRight.IsOfficeIndividualActive,
                    PrivacyOverwriteEnabled = singleRight.IsPrivacyOverwriteActive
                });
            }

            // Reservation start and end are cut to whole minutes with seconds set to 0, e.g.
            // 09:15:42 becomes 09:15:00.
            foreach (ReservationRight reservationRight in cardLinkAccess.ReservationRights)
            {
                jsonCardLinkAccess.ReservationRights.Add(new JsonTxpCardLinkReservationRight
                {
                    GroupOrDoorNumber = reservationRight.GroupOrDoorNumber,
                    TimeProfileNumber = reservationRight.TimeProfileNumber,
                    OfficeModeEnabled = reservationRight.IsOfficeIndividualActive,
                    PrivacyOverwriteEnabled = reservationRight.IsPrivacyOverwriteActive,
                    StartDateTime = new System.DateTime(reservationRight.FromDateTime.Year, reservationRight.FromDateTime.Month, reservationRight.FromDateTime.Day, reservationRight.FromDateTime.Hour, reservationRight.FromDateTime.Minute, 0),
                    EndDateTime = new System.DateTime(reservationRight.ToDateTime.Year, reservationRight.ToDateTime.Month, reservationRight.ToDateTime.Day, reservationRight.ToDateTime.Hour, reservationRight.ToDateTime.Minute, 0)
                });
            }

            return jsonCardLinkAccess;
        }
    }
}
