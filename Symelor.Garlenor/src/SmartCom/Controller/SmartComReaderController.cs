/*
 * Keeps a single controller that turns media-insertion notifications from ComEventHandler into a
 * cached Media of Transponder entries and tells subscribers when a medium appears or disappears.
 * OnMediaInserted rebuilds the cache on each notification, and GetMedia returns it. The subscribe
 * methods set the handler list and also the context that goes into every later MediaChanged event.
 * Logger tracing runs only while Logger.IsOn.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Exceptions;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.Service.Reader;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Symelor.Garlenor.SmartCom.Controller {
    public class SmartComReaderController : ICommonReaderFunctions, IAllMediasFunctions, IWriteFunctions, IReadFunctions, ICardConfiguration, IValidateCardLinkFunctions, IReaderControllerFunctions, ISiteKeyFunctions,
        IAddMasterDataFunctions, IHasMasterDataFunctions, IHasLaunchDataFunctions, IHasSegmentFunctions, IGetLaunchDataFunctions, IGetMasterDataFunctions, IDeleteAllLaunchDataFunctions, IGetFreeSpaceFunctions, ISmartComReaderFunctions {

		/// <summary>
		/// Created on the first read of Instance and returned by every later read.
		/// </summary>
		private static SmartComReaderController _Instance = null;

		/// <summary>
		/// Private, so instances come only through Instance; this subscription sends each insertion
		/// notification to OnMediaInserted for the life of the object.
		/// </summary>
		private SmartComReaderController() {
			ComEventHandler.NewMediaInserted += OnMediaInserted;
		}

		/// <summary>
		/// Creates the controller on first access; later reads return the same object.
		/// </summary>
		public static SmartComReaderController Instance {
			get {
				if (Logger.IsOn) {
					Logger.Log(MethodBase.GetCurrentMethod());
				}

				if (_Instance == null) {
					_Instance = new SmartComReaderController();
				}

				return _Instance;
			}
		}

		/// <summary>
		/// Rebuilds the cache from scratch on each notification, so a removal notice (MediaInserted
		/// false) leaves the current media null. It then compares presence before and after to
		/// decide whether to raise MediaChanged.
		/// </summary>
		private void OnMediaInserted(NewMediaInsertedEventArgs eventArgs, object sender) {
			if (Logger.IsOn) {
				Logger.Log(MethodBase.GetCurrentMethod());
			}

			Boolean mediaWasPresent = _CurrentMedia != null;
			_CurrentMedia = null;
			MediaChangedEventArgs mediaChangedEventArgs = null;

			// Only insertions fill the cache; otherwise it stays null from the reset above.
			if (eventArgs.MediaInserted) {
				_CurrentMedia = new Media();
				foreach (Symelor.Garlenor.Kabafile.Domain.Media media in eventArgs.Media) {
					Transponder transponder = new Transponder();
					Boolean isMediaTolerated = true;
					// Unknown media types still get the User type so the transponder is complete,
					// but they are flagged so they are not added.
					switch (media.MediaType) {
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTypes.MasterA:
							transponder.Type = Symelor.Garlenor.Common.Enumerations.MediaType.MasterA;
							break;
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTypes.MasterB:
							transponder.Type = Symelor.Garlenor.Common.Enumerations.MediaType.MasterB;
							break;
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTypes.User:
							transponder.Type = Symelor.Garlenor.Common.Enumerations.MediaType.User;
							break;
						default:
							transponder.Type = Symelor.Garlenor.Common.Enumerations.MediaType.User;
							isMediaTolerated = false;
							break;
					}

					// The UID is parsed only for tolerated media, and an unknown technology also
					// drops the entry. Example: a MasterA Elostar medium yields Type MasterA,
					// Technology Elostar and a UID from UidString, while an unknown type on Legic
					// gets no UID and is skipped.
					switch (media.Technology) {
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTechnology.Elostar:
							transponder.Uid = isMediaTolerated ? new UID(media.UidString) : null;
							transponder.Technology = Symelor.Garlenor.Common.Enumerations.MediaTechnology.Elostar;
							break;
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTechnology.LegicPrime:
							transponder.Uid = isMediaTolerated ? new UID(media.UidString) : null;
							transponder.Technology = Symelor.Garlenor.Common.Enumerations.MediaTechnology.Legic;
							break;
						case Symelor.Garlenor.Kabafile.Domain.Media.MediaTechnology.Dallas:
							transponder.Uid = isMediaTolerated ? new UID(media.UidString) : null;
							transponder.Technology = Symelor.Garlenor.Common.Enumerations.MediaTechnology.Dallas;
							break;
						default:
							isMediaTolerated = false;
							break;
					}

					if (isMediaTolerated) {
						CurrentMedia.Add(transponder);
					}
				}

				// A medium with no tolerated transponders counts as absent. Example: inserting
				// only unknown-type cards leaves null, so if nothing was present before, no event
				// fires.
				if ((_CurrentMedia != null) && (_CurrentMedia.Count == 0)) {
					_CurrentMedia = null;
				}
			}

			// Swapping one card for another while media stays present raises no event, because
			// presence does not change.
			Boolean mediaIsPresent = CurrentMedia != null;
			// Fires only on a presence change. The event carries ComEventHandler's sender and the
			// last context stored by a subscribe call; on removal the media in the event args is
			// null.
			if (mediaWasPresent != mediaIsPresent) {
				mediaChangedEventArgs = new MediaChangedEventArgs(CurrentMedia, _Context);
				// With no subscribers the event delegate is null, so it is checked before
				// invoking.
				if (MediaChanged != null) {
					MediaChanged(sender, mediaChangedEventArgs);
				}
			}
		}

		public event EventHandler<MediaChangedEventArgs> MediaChanged;

		/// <summary>
		/// Guards the subscribe and unsubscribe methods so that the context assignment and the
		/// delegate change happen as one step.
		/// </summary>
		private object _MediaChangedLock = new object();

		/// <summary>
		/// Removing before adding stops one handler from being registered twice. The given context
		/// replaces the stored one for all subscribers.
		/// </summary>
		public void SubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged) {
			lock (_MediaChangedLock) {
				_Context = context;
				MediaChanged -= mediaChanged;
				MediaChanged += mediaChanged;
			}
		}

		/// <summary>
		/// This also overwrites the stored context, even though the handler is removed.
		/// </summary>
		public void UnSubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged) {
			lock (_MediaChangedLock) {
				_Context = context;
				MediaChanged -= mediaChanged;
			}
		}

		private Media _CurrentMedia = null;
		/// <summary>
		/// Private read path for the cache that logs each access; OnMediaInserted writes the field
		/// directly.
		/// </summary>
		private Media CurrentMedia {
			get {
				if (Logger.IsOn) {
					Logger.Log(MethodBase.GetCurrentMethod());
				}

				return _CurrentMedia;
			}
		}

		/// <summary>
		/// Set only by the subscribe methods and passed into each MediaChanged event.
		/// </summary>
		private ContextBase _Context;

		/// <summary>
		/// The context is not used; returns the cached media, or null when none is present.
		/// </summary>
		public Media GetMedia(ContextBase context) {
			if (Logger.IsOn) {
				Logger.Log(MethodBase.GetCurrentMethod());
			}

			return CurrentMedia;
		}

		public void SetGetMediaOptions(ContextBase context, Boolean readCID, Boolean readCardLink) {
			// empty
		}

		public CardConfiguration CardConfiguration {
			set {
				throw new NotImplementedException();
			}
		}

		public CID ReadCID(ContextBase context, Media media) {
			return null;
		}

		public void Write(MediaDataContext context, Media media) {
			throw new NotImplementedException();
		}

		public int WriteSerializedData(ContextBase context, Byte dataStructureType, Byte[] stamp, int fileId, Byte[] data, uint? offset, int? totalBytesToWrite) {
			throw new NotImplementedException();
		}

		public void CreateProgrammingMaster(ContextBase context, Media media, Dictionary<int, Byte[]> siteKeyPackets, Dictionary<int, Byte[]> siteKeyFingerPrints, UID parentUid) {
			throw new NotImplementedException();
		}

		public void CreateKca(ContextBase context, Media media) {
			throw new NotImplementedException();
		}

		public void DeValidateCardLink(ContextBase context, Media media) {
			// empty
		}

		public void ValidateCardLink(ContextBase context, Media media) {
			// empty
		}

		public void ValidateCardLink(ContextBase context, Media media, CardLinkDateTime cardLinkDateTime) {
			// empty
		}

		public CommunicationTechnology LegicCommunicationTechnology { get; set; }

		public T Read<T>(ContextBase context, Media media) where T : class {
			throw new NotImplementedException();
		}

		public Byte[] ReadSerializedData(ContextBase context, Byte dataStructureType, Byte[] stamp, int fileId, uint? offset) {
			throw new NotImplementedException();
		}

		public string GetLastError(ContextBase context, Boolean clearError) {
			throw new NotImplementedException();
		}

		public void SetSiteKeyPacket(ContextBase context, int index, Byte[] specifiedEncryptedSiteKeyPacket) {
			throw new NotImplementedException();
		}

		public Byte[] ReadSiteKeyPacket(ContextBase context, Media media, int index) {
			throw new NotImplementedException();
		}

		public Byte[] ReadSpecifiedSiteKeyPacket(ContextBase context, Media media, int index) {
			throw new NotImplementedException();
		}

		public void AddMasterData(Media media) {
			throw new NotImplementedException();
		}

		public Boolean AddMasterData(ContextBase context, Media media) {
			throw new NotImplementedException();
		}

		public Boolean HasMasterData(List<Byte> stamp) {
			throw new NotImplementedException();
		}

		public Boolean HasMasterData(ContextBase context, List<Byte> stamp) {
			throw new NotImplementedException();
		}

		public Boolean HasLaunchData(List<Byte> stamp) {
			throw new NotImplementedException();
		}

		public Boolean HasLaunchData(ContextBase context, List<Byte> stamp) {
			throw new NotImplementedException();
		}

		public Boolean HasSegment<T>(Media media) where T : class {
			throw new NotImplementedException();
		}

		public Boolean HasSegment<T>(ContextBase context, Media media) where T : class {
			throw new NotImplementedException();
		}

		public Boolean HasSegment<T>(Media media, List<Byte> stamp) where T : class {
			throw new NotImplementedException();
		}

		public List<LaunchDataAnswer> GetLaunchData() {
			throw new NotImplementedException();
		}

		public List<LaunchDataAnswer> GetLaunchData(ContextBase context) {
			throw new NotImplementedException();
		}

		public List<MasterDataAnswer> GetMasterData() {
			throw new NotImplementedException();
		}

		public List<MasterDataAnswer> GetMasterData(ContextBase context) {
			throw new NotImplementedException();
		}

		public void DeleteLaunchData(int index) {
			throw new NotImplementedException();
		}

		public void DeleteLaunchData(ContextBase context, int index) {
			throw new NotImplementedException();
		}

		public void DeleteAllLaunchData() {
			throw new NotImplementedException();
		}

		public int GetFreeSpace(Media media) {
			throw new NotImplementedException();
		}

		public int GetFreeSpace(ContextBase context, Media media) {
			throw new NotImplementedException();
		}
	}
}
