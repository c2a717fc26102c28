/*
 * Reads parsed transponder containers (Newtonsoft.Json) for Mifare DesFire and Mifare Classic
 * media and writes what they hold into a shared MediaDataContext. Each container's application
 * entries are sorted by their ApplicationType string into identification, card link, actuator
 * status and, for DesFire only, traceback data. Card-link data is mapped by three helper methods,
 * one each for access, service and temporary-master links. The card configuration passed in is
 * returned as a MifareCardConfiguration and is not otherwise changed here. SplitMediaTechnology
 * reduces a TxpTechnologyType to a short technology category string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
	public partial class JsonConverter
	{

		/// <summary>
		/// Walks every container and writes its applications into dataContext, so when several
		/// containers or applications carry the same type, the one read last wins. The result is
		/// cardConfiguration cast with "as", which gives null when the configuration is not a
		/// MifareCardConfiguration.
		/// </summary>
		static MifareCardConfiguration FromMifareDesFireContainer(IEnumerable<JsonTxpContainer> containers, MediaDataContext dataContext, CardConfiguration cardConfiguration)
		{
			foreach (JsonTxpContainer container in containers)
			{
				if (container.Structure != null)
				{
					JsonTxpDesFire segmentData = JsonConvert.DeserializeObject<JsonTxpDesFire>(container.Structure.ToString());


				}

				// Only containers with a Data section add anything to the context; a container
				// that has only a Structure leaves dataContext as it was.
				if (container.Data != null)
				{
					// applications
					foreach(JsonTxpContainerApplication applicationData in container.Data)
					{
						// ApplicationType is compared as an exact, case-sensitive string, so a
						// type spelled any other way is passed over without an error.
						if(applicationData.ApplicationType == "identification")
						{
							if(applicationData.Data != null)
							{
								// identification
								dataContext.Identification = new Identification();
								// The JSON card id is copied into an array for the CID
								// constructor; the identification object is replaced, not merged,
								// on each identification entry.
								dataContext.Identification.CardId = new CID((JsonConvert.DeserializeObject<JsonIdentification>(applicationData.Data.ToString()).CardId).ToArray(), true);
							}
						}
						else if(applicationData.ApplicationType == "cardLink")
						{
							if(applicationData.Data != null)
							{
								// Set before the link type is checked, so a card link whose JSON
								// is null or has an unknown CardLinkType ends up as a default
								// CardLinkAccess, while the service and temporary-master links
								// keep their earlier values.
								dataContext.CardLinkAccess = new CardLinkAccess();

								JsonCardLinkAccess cardLink = JsonConvert.DeserializeObject<JsonCardLinkAccess>(applicationData.Data.ToString());

								// The five type checks are separate ifs, but CardLinkType can
								// equal only one string, so at most one branch runs. Each branch
								// clears the other two link kinds, leaving the context with one
								// card-link variant.
								if(cardLink != null && cardLink.CardLinkType == "Access_1_0")
								{
									dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_0);
									dataContext.CardLinkService = null;
									dataContext.CardLinkTemporaryMaster = null;

									MapCardLinkAccessData(dataContext.CardLinkAccess, cardLink, applicationData);
								}

								if (cardLink != null && cardLink.CardLinkType == "Access_1_1")
								{
									dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_1);
									dataContext.CardLinkService = null;
									dataContext.CardLinkTemporaryMaster = null;

									MapCardLinkAccessData(dataContext.CardLinkAccess, cardLink, applicationData);
								}

								if(cardLink != null && cardLink.CardLinkType == "Service_1_0")
								{
									// The same Data JSON is parsed a second time as a service
									// link, because the first parse only read it through the
									// access-link shape.
									JsonCardLinkService cardLinkService = JsonConvert.DeserializeObject<JsonCardLinkService>(applicationData.Data.ToString());

									dataContext.CardLinkAccess = null;
									dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_0);
									dataContext.CardLinkTemporaryMaster = null;

									MapCardLinkServiceData(dataContext.CardLinkService, cardLinkService);
								}

								if (cardLink != null && cardLink.CardLinkType == "Service_1_1")
								{
									JsonCardLinkService cardLinkService = JsonConvert.DeserializeObject<JsonCardLinkService>(applicationData.Data.ToString());

									dataContext.CardLinkAccess = null;
									dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_1);
									dataContext.CardLinkTemporaryMaster = null;

									MapCardLinkServiceData(dataContext.CardLinkService, cardLinkService);
								}

								// Temporary-master links also get their own parse of the Data
								// JSON, and unlike the access and service links they are built
								// with the parameterless constructor.
								if (cardLink != null && cardLink.CardLinkType == "TemporaryMaster")
								{
									JsonCardLinkTemporaryMaster cardLinkTemporaryMaster = JsonConvert.DeserializeObject<JsonCardLinkTemporaryMaster>(applicationData.Data.ToString());

									dataContext.CardLinkAccess = null;
									dataContext.CardLinkService = null;
									dataContext.CardLinkTemporaryMaster = new CardLinkTemporaryMaster();

									MapCardLinkTemporaryMasterData(dataContext.CardLinkTemporaryMaster, cardLinkTemporaryMaster);
								}
							}
						}
						else if(applicationData.ApplicationType == "actuatorStatus")
						{
							if(applicationData.Data != null)
							{
								// Actuator status Data is expected to be a JSON array; each
								// element becomes one entry at the same position.
								List<JsonActuatorStatusEntry> statuses = JsonConvert.DeserializeObject<List<JsonActuatorStatusEntry>>(applicationData.Data.ToString());

								// A new ActuatorStatus replaces the old one, so entries from an
								// earlier actuatorStatus application are not kept.
								dataContext.ActuatorStatus = new ActuatorStatus();
								// The index counts every JSON element, including nulls, so entries
								// keep their JSON positions. Example: [A, null, B] writes
								// Entries[0] = A and Entries[2] = B, leaving Entries[1] as
								// ActuatorStatus set it.
								int index = 0;

								// status entries
								foreach (var status in statuses)
								{
									if (status != null)
									{
										ActuatorStatusEntry actuatorStatusEntry = new ActuatorStatusEntry();
										actuatorStatusEntry.AdministrationDomain = status.AdministrationDomain;
										actuatorStatusEntry.BatteryLow = status.IsBatteryLow;
										actuatorStatusEntry.DoorNumber = status.DoorNumber;
										actuatorStatusEntry.TracebackFull = status.IsTraceBackFull;
										actuatorStatusEntry.EventTime = status.EvenDateTime;

										dataContext.ActuatorStatus.Entries[index] = actuatorStatusEntry;
									}

									// Incremented outside the null check so that a null element
									// still takes up its slot.
									index++;
								}
							}
						}
						else if(applicationData.ApplicationType == "traceBack")
						{
							if(applicationData.Data != null)
							{
								// Traceback Data is expected to be a JSON array of entries.
								List<JsonMediaTraceBackEntry> jsonTraceBackEntries = JsonConvert.DeserializeObject<List<JsonMediaTraceBackEntry>>(applicationData.Data.ToString());

								dataContext.TracebackItemList = new List<TracebackItem>();

								foreach (var jsonTraceBackEntry in jsonTraceBackEntries)
								{
									// Inserting at index 0 reverses the JSON order. Example:
									// entries e1, e2, e3 give the list e3, e2, e1. The door number
									// is cast to ushort, so a value outside 0 to 65535 wraps
									// around instead of raising an error.
									dataContext.TracebackItemList.Insert(0, new TracebackItem
									{
										AdminArea = jsonTraceBackEntry.AdministrationDomain,
										DoorNumber = (ushort)jsonTraceBackEntry.DoorNumber,
										Event = jsonTraceBackEntry.EventCode,
										Timestamp = jsonTraceBackEntry.EvenDateTime
									});
								}
							}
						}
					}
				}
			}

			return cardConfiguration as MifareCardConfiguration;
		}

		/// <summary>
		/// Same loop as the DesFire path, but the Data null check is part of each type test. A
		/// cardLink or identification entry without Data is therefore skipped without touching the
		/// context. Traceback applications are not handled here.
		/// </summary>
		private static MifareCardConfiguration FromMifareClassicContainer(IEnumerable<JsonTxpContainer> containers, MediaDataContext dataContext, CardConfiguration cardConfiguration)
		{
			foreach (JsonTxpContainer container in containers)
			{
				if (container.Structure != null)
				{
					JsonTxpSegment segmentData = JsonConvert.DeserializeObject<JsonTxpSegment>(container.Structure.ToString());


				}

				if (container.Data != null)
				{
					// applications
					foreach (JsonTxpContainerApplication applicationData in container.Data)
					{
						if (applicationData.ApplicationType == "identification" && applicationData.Data != null)
						{
							// identification
							dataContext.Identification = new Identification();
							dataContext.Identification.CardId = new CID((JsonConvert.DeserializeObject<JsonIdentification>(applicationData.Data.ToString()).CardId).ToArray(), true);
						}
						else if (applicationData.ApplicationType == "cardLink" && applicationData.Data != null)
						{
							// As in the DesFire path, this default access link stays in place when
							// the JSON is null or its CardLinkType matches no branch.
							dataContext.CardLinkAccess = new CardLinkAccess();

							JsonCardLinkAccess cardLink = JsonConvert.DeserializeObject<JsonCardLinkAccess>(applicationData.Data.ToString());

							if (cardLink != null && cardLink.CardLinkType == "Access_1_0")
							{
								dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_0);
								dataContext.CardLinkService = null;
								dataContext.CardLinkTemporaryMaster = null;

								MapCardLinkAccessData(dataContext.CardLinkAccess, cardLink, applicationData);
							}

							if (cardLink != null && cardLink.CardLinkType == "Access_1_1")
							{
								dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_1);
								dataContext.CardLinkService = null;
								dataContext.CardLinkTemporaryMaster = null;

								MapCardLinkAccessData(dataContext.CardLinkAccess, cardLink, applicationData);
							}

							// These service branches only create the typed CardLinkService and
							// clear the other links; no mapping call follows, so the new service
							// has no administration domain or service blocks filled in.
							if (cardLink != null && cardLink.CardLinkType == "Service_1_0")
							{
								dataContext.CardLinkAccess = null;
								dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_0);
								dataContext.CardLinkTemporaryMaster = null;
							}

							if (cardLink != null && cardLink.CardLinkType == "Service_1_1")
							{
								dataContext.CardLinkAccess = null;
								dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_1);
								dataContext.CardLinkTemporaryMaster = null;
							}

							// The temporary-master branch here likewise only creates the object
							// and clears the access and service links.
							if (cardLink != null && cardLink.CardLinkType == "TemporaryMaster")
							{
								dataContext.CardLinkAccess = null;
								dataContext.CardLinkService = null;
								dataContext.CardLinkTemporaryMaster = new CardLinkTemporaryMaster();
							}
						}
						else if (applicationData.ApplicationType == "actuatorStatus")
						{
							if (applicationData.Data != null)
							{
								// Actuator status handling matches the DesFire path: positions
								// follow the JSON array, and null elements keep their slot.
								List<JsonActuatorStatusEntry> statuses = JsonConvert.DeserializeObject<List<JsonActuatorStatusEntry>>(applicationData.Data.ToString());

								dataContext.ActuatorStatus = new ActuatorStatus();
								int index = 0;

								// status entries
								foreach (var status in statuses)
								{
									if (status != null)
									{
										ActuatorStatusEntry actuatorStatusEntry = new ActuatorStatusEntry();
										actuatorStatusEntry.AdministrationDomain = status.AdministrationDomain;
										actuatorStatusEntry.BatteryLow = status.IsBatteryLow;
										actuatorStatusEntry.DoorNumber = status.DoorNumber;
										actuatorStatusEntry.TracebackFull = status.IsTraceBackFull;
										actuatorStatusEntry.EventTime = status.EvenDateTime;

										dataContext.ActuatorStatus.Entries[index] = actuatorStatusEntry;
									}

									index++;
								}
							}
						}
					}
				}
			}

			return cardConfiguration as MifareCardConfiguration;
		}

		/// <summary>
		/// Copies an access card link from its JSON form into cardLinkAccess. The validation stamp
		/// is picked from the application's ValidationOption, then the scalar fields and the three
		/// rights lists are copied. The rights are added in JSON order.
		/// </summary>
		static void MapCardLinkAccessData(CardLinkAccess cardLinkAccess, JsonCardLinkAccess cardLink, JsonTxpContainerApplication applicationData)
		{
			// Any option other than Now or NotValid falls to the default branch, as UseValue does,
			// and takes the stamp from the JSON.
			switch(applicationData.ValidationOption.ConvertToEnum<CardLinkValidationOption>())
			{
				case CardLinkValidationOption.Now:
					// DateTime.Now is the local time at the moment of mapping, so converting the
					// same file twice gives different stamps.
					cardLinkAccess.ValidationStamp = DateTime.Now;
					break;
				case CardLinkValidationOption.NotValid:
					// NotValid is written as this fixed date, not as a null or empty stamp.
					cardLinkAccess.ValidationStamp = new DateTime(2000, 1, 1, 0, 0, 0);
					break;
				case CardLinkValidationOption.UseValue:
				default:
					cardLinkAccess.ValidationStamp = cardLink.ValidationStamp;
					break;
			}
			
			cardLinkAccess.AdministrationDomain = cardLink.AdministrationDomain;
			// ValidationIndex is cast straight to the enum; the cast does not check the range, so
			// an undefined number is stored unchanged.
			cardLinkAccess.ValidationType = (Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.ValidationType)cardLink.ValidationIndex;
			cardLinkAccess.IsMediaTraceBackEnabled = cardLink.MediaTraceBackEnabled;

			// The rights lists are enumerated without a null check, so the JSON must supply all
			// three lists, even if some are empty.
			foreach(JsonTxpCardLinkSingleRight singleRight in cardLink.SingleRights)
			{
				cardLinkAccess.AddSingleRight(new SingleRight(singleRight.GroupOrDoorNumber, singleRight.TimeProfileNumber, singleRight.OfficeModeEnabled, singleRight.PrivacyOverwriteEnabled));
			}

			foreach(JsonTxpCardLinkGroupRight groupRight in cardLink.GroupRights)
			{
				cardLinkAccess.AddGroupRight(new GroupRight(groupRight.GroupNumber));
			}

			foreach(JsonTxpCardLinkReservationRight reservationRight in cardLink.ReservationRights)
			{
				// Each reservation right carries its start and end times as one TimeStampRange.
				cardLinkAccess.AddReservationRight(new ReservationRight(reservationRight.GroupOrDoorNumber, reservationRight.TimeProfileNumber, reservationRight.OfficeModeEnabled, reservationRight.PrivacyOverwriteEnabled, new TimeStampRange(reservationRight.StartDateTime, reservationRight.EndDateTime)));
			}
		}

		/// <summary>
		/// Copies the administration domain, then adds blacklist blocks before locker-lock blocks,
		/// both through AddServicBlock. Within each kind the JSON order is kept.
		/// </summary>
		static void MapCardLinkServiceData(CardLinkService cardLinkService, JsonCardLinkService cardLink)
		{
			cardLinkService.AdministrationDomain = cardLink.AdministrationDomain;

			foreach(JsonBlacklistServiceBlock serviceBlock in cardLink.ServiceBlacklistBlocks)
			{
				// The block UID is built from a copy of the JSON bytes. The site key index and
				// validation index are cast to enums without a range check.
				cardLinkService.AddServicBlock(new ServiceBlockBlacklist(new Symelor.Garlenor.DTO.UID(serviceBlock.Uid.ToArray()), (Symelor.Garlenor.DTO.Enumerations.ApplyingKeyType)serviceBlock.SiteKeyIndex, (Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.ValidationType)serviceBlock.ValidationIndex));
			}

			foreach(JsonLockerLockServiceBlock serviceBlock in cardLink.ServiceLockerlockBlocks)
			{
				cardLinkService.AddServicBlock(new ServiceBlockBoxLock(serviceBlock.CanOpen, serviceBlock.CanClose, serviceBlock.TimeProfileNumber, serviceBlock.GroupOrDoorNumber));
			}
		}

		/// <summary>
		/// Copies only the domain, the validation type and the validation stamp. Unlike access
		/// links, the stamp always comes straight from the JSON, and no validation option is
		/// applied.
		/// </summary>
		static void MapCardLinkTemporaryMasterData(CardLinkTemporaryMaster cardLinkTemporaryMaster, JsonCardLinkTemporaryMaster cardLink)
		{
			cardLinkTemporaryMaster.AdministrationDomain = cardLink.AdministrationDomain;
			cardLinkTemporaryMaster.ValidationType = (Symelor.Garlenor.DTO.MediaApplications.Data.CardLink.ValidationType)cardLink.ValidationIndex;
			cardLinkTemporaryMaster.ValidationStamp = cardLink.ValidationStamp;
		}

		/// <summary>
		/// Maps a technology to its category name: the three Legic types give "Segment",
		/// MifareDesFire gives "DesFire", and MifareClassic and VertificalMemory give "Classic".
		/// </summary>
		static string SplitMediaTechnology(TxpTechnologyType technology)
		{
			// Stays null for NotApplicable and for any technology not listed, so callers get null
			// when no category applies.
			string tech = null;

			switch (technology)
			{
				case TxpTechnologyType.LegicMid:
					tech = "Segment";
					break;
				case TxpTechnologyType.LegicPrimeMid:
					tech = "Segment";
					break;
				case TxpTechnologyType.LegicAdvantMid:
					tech = "Segment";
					break;
				
				case TxpTechnologyType.MifareDesFire:
					tech = "DesFire";
					break;

				case TxpTechnologyType.MifareClassic:
					tech = "Classic";
					break;
				case TxpTechnologyType.VertificalMemory:
					tech = "Classic";
					break;

				case TxpTechnologyType.NotApplicable:
				default:
					break;
			}

			return tech;
		}
	}
}
