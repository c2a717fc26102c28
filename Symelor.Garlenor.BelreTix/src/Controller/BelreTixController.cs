/*
 * Drives a card reader through one shared controller instance. Each operation builds a job of one
 * or more tasks on the shared connection, runs it synchronously with a timeout and then inspects
 * the task or job result. A background poller calls OnPolling, which runs GetMedia. GetMedia
 * caches the last media together with its card ID and CardLink flags, and a changed media object
 * is queued as a MediaChanged event on an EventQueue. Segment reads, writes and presence checks
 * depend on the card configuration held in LegicCardConfiguration and on a key-stripped copy of
 * the security settings, and most of them do nothing while no configuration is loaded. Most
 * operations serialize on CommunicationLock. Failures come back as exceptions, null, false, -1 or
 * negative codes, and the latest error text is kept in LastMessage for GetLastError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using WriteState = Symelor.Garlenor.DTO.Enumerations.WriteState;
using Symelor.Garlenor.BelreTix.Connection;
using Symelor.Garlenor.BelreTix.Tasks;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Exceptions;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.Biometrics;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.CustomIdentification;
using Symelor.Garlenor.DTO.MediaApplications.Data.EDataIdentification;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Garlenor.Service.Reader;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Common.Threading;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.BelreTix.Controller
{
    public partial class BelreTixController : ICommonReaderFunctions, IAllMediasFunctions, IWriteFunctions, IReadFunctions,
                                      ICardConfiguration, IValidateCardLinkFunctions, IReaderControllerFunctions,
                                      ISiteKeyFunctions, IAddMasterDataFunctions, IHasMasterDataFunctions,
                                      IHasLaunchDataFunctions, IHasSegmentFunctions, IGetLaunchDataFunctions,
                                      IGetMasterDataFunctions, IDeleteAllLaunchDataFunctions, IGetFreeSpaceFunctions,
                                      IBelreTixReaderFunctions, IDeleteAllMasterDataFunctions, ICreateScC1Functions,
                                      ICreateScC2Functions, ILaunchingFunctions, IGetStampFunctions,
                                      IGetSerialNumberFunctions, IIsTransponderEmptyFunctions, IFormatFunctions,
                                      IBelreTixValidateCardLinkFunctions, IBelreTixLegicSefuritySettingsFunctions,
                                      IBelreTixCreateMasterFunctions, IGetBelreTixSystemVersionsFunctions
    {
        /// <summary>
        /// Guards lazy creation in Instance. It is static, so it exists before the first instance
        /// does.
        /// </summary>
        private static readonly object _InstanceLock = new object();
        /// <summary>
        /// The one controller, created on the first access to Instance and held for the life of the
        /// process.
        /// </summary>
        private static BelreTixController _Instance;

        /// <summary>
        /// MediaChanged and Launching handlers are not invoked directly. Their calls are enqueued
        /// here from OnPolling and OnLaunchingStateReceived.
        /// </summary>
        private readonly EventQueue _EventQueue;
        /// <summary>
        /// Runs OnPolling repeatedly once started. It is started and stopped by the MediaChanged
        /// accessors, UpdateNotifications and OnPolling itself.
        /// </summary>
        private readonly Poller _Poller;
        /// <summary>
        /// Protects MediaChangedInternal and the poller start and stop decisions. It is separate
        /// from CommunicationLock, so adding or removing a handler does not wait for a running
        /// reader job.
        /// </summary>
        private readonly object _MediaChangedLock = new object();

        /// <summary>
        /// Media from the previous successful poll, with card ID and CardLink flags already filled
        /// in. GetMedia compares new media with it by count and UIDs to decide whether to read the
        /// card again. It is cleared when a poll finds no card. OnLaunchingStateReceived also reads
        /// it to gate the memory-full event.
        /// </summary>
        private Media _CachedMedia;
        /// <summary>
        /// Media last handed out in a MediaChanged event. OnPolling compares it by reference, not
        /// by UID.
        /// </summary>
        private Media _CachedEventMedia;
        /// <summary>
        /// Context copied into every MediaChangedEventArgs that OnPolling queues.
        /// </summary>
        private ContextBase _Context;

        /// <summary>
        /// Default true, so card IDs are looked up for new media until SetGetMediaOptions turns
        /// this off.
        /// </summary>
        private bool _GetMediaReadCID = true;
        private bool _GetMediaReadCardLink = true;
        /// <summary>
        /// Set by OnPolling around its GetMedia call, so a second tick on the same thread cannot
        /// start another poll. GetMedia's catch resets it.
        /// </summary>
        private bool _IsPollingGetMedia;

        /// <summary>
        /// Private, so Instance is the only way to obtain the controller.
        /// </summary>
        private BelreTixController()
        {
            // Created first, because every later reader operation locks on it.
            CommunicationLock = new object();

            _EventQueue = new EventQueue("B-net 91 07");
            _Poller     = new Poller("B-Net 91 07 - media polling thread", ThreadPriority.BelowNormal, OnPolling, 250);

            // Starts as an empty message, so GetLastError has something to serialize before any
            // operation has failed.
            LastMessage = new ReaderControllerMessage();
        }

        #region IBelreTixIsTransponderEmptyFunctions Members

        /// <summary>
        /// Asks the reader whether the selected transponder of the media is empty. Returns false
        /// both when the task was not processed and when the reader reports the transponder is not
        /// empty, so callers cannot tell a failed exchange from a non-empty card.
        /// </summary>
        public bool IsTransponderEmpty(Media media)
        {
            // Each call creates its own job, so tasks of separate calls are never mixed in one
            // job.
            IJob            job = BelreTixConnectionManager.Instance.CreateJob();
            IsTransponderEmptyTask task = new IsTransponderEmptyTask(media.SelectedTransponder);
            job.AddTask(task);
            // The result is read right after ExecuteSynchronized returns, so the exchange is
            // treated as finished at that point. This method does not take CommunicationLock.
            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // Example: a processed task that reports true gives true. A processed task that
            // reports false and an unprocessed task both give false.
            return task.BatchResult == ProcessResult.Processed && task.TaskResultValue;
        }

        #endregion

        #region IFormatFunctions Members

        /// <summary>
        /// Formats the selected transponder of the media. Throws if the job was not processed or
        /// the reader reports failure. The exception carries no message or state, so callers only
        /// learn that the format failed, not why.
        /// </summary>
        public void Format(Media media)
        {
            IJob     job = BelreTixConnectionManager.Instance.CreateJob();
            // The transponder formatted is media.SelectedTransponder. On media with several
            // transponders, GetMedia sets it to the Legic 1k transponder when there is one, unless
            // the caller changes it afterwards.
            FormatTask task = new FormatTask(media.SelectedTransponder);
            job.AddTask(task);
            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // This checks task.BatchResult, whereas the segment reads further down check
            // job.BatchResult.
            if (task.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
            {
                throw new Exception();
            }
        }

        #endregion

        #region IBelreTixCreateMasterFunctions Members

        /// <summary>
        /// Creates a type A master on the selected transponder with the stamp bytes 0x06, 0xF0. A
        /// new list is built on every call, so the task never shares the default stamp with another
        /// caller.
        /// </summary>
        public void CreateMasterA(Media media)
        {
            CreateMasterA(media, new List<byte>() {6, 0xF0});
        }

        /// <param name="stamp">Default stamp is 06 F0</param>
        public void CreateMasterA(Media media, List<byte> stamp)
        {
            // The stamp list goes to the task as given. This method neither checks nor copies it.
            IJob job = BelreTixConnectionManager.Instance.CreateJob();

            CreateMasterATask task = new CreateMasterATask(media.SelectedTransponder, stamp);
            job.AddTask(task);

            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // Both an unprocessed task and a false answer from the reader end in the same plain
            // exception, so callers cannot tell which one occurred.
            if (task.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Creates a type B master with the stamp bytes 0x06, 0xF0. A new list is built on every
        /// call, as in the A and T variants.
        /// </summary>
        public void CreateMasterB(Media media)
        {
            CreateMasterB(media, new List<byte>() {6, 0xF0});
        }

        /// <param name="stamp">Default stamp is 06 F0</param>
        public void CreateMasterB(Media media, List<byte> stamp)
        {
            // Same job pattern as CreateMasterA. Only the task type differs, so a change to one
            // master variant usually has to be made to all three.
            IJob job = BelreTixConnectionManager.Instance.CreateJob();

            CreateMasterBTask task = new CreateMasterBTask(media.SelectedTransponder, stamp);
            job.AddTask(task);

            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // A failure here leaves the card in whatever state the reader produced. No rollback is
            // attempted.
            if (task.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Creates a type T master with the stamp bytes 0x06, 0xF0. A new list is built on every
        /// call.
        /// </summary>
        public void CreateMasterT(Media media)
        {
            CreateMasterT(media, new List<byte>() {6, 0xF0});
        }

        /// <param name="stamp">Default stamp is 06 F0</param>
        public void CreateMasterT(Media media, List<byte> stamp)
        {
            // Runs without CommunicationLock, like the other master and format calls.
            IJob job = BelreTixConnectionManager.Instance.CreateJob();

            CreateMasterTTask task = new CreateMasterTTask(media.SelectedTransponder, stamp);
            job.AddTask(task);

            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // The exception carries no state, so callers that need a reason must query the reader
            // separately.
            if (task.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
            {
                throw new Exception();
            }
        }

        #endregion

        #region IGetFreeSpaceFunctions Members

        /// <summary>
        /// Returns the free space the reader reports for the selected transponder, or -1 when the
        /// task was not processed. A real value of 0 therefore means no space, while -1 means the
        /// query failed.
        /// </summary>
        public int GetFreeSpace(Media media)
        {
            // Runs on the selected transponder only. Free space on other transponders of the same
            // media is not reported.
            IJob               job = BelreTixConnectionManager.Instance.CreateJob();
            GetFreeSpaceTask task = new GetFreeSpaceTask(media.SelectedTransponder);
            job.AddTask(task);
            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // Example: a processed task reporting 128 returns 128. A timed-out job returns -1
            // whatever the card holds.
            if (task.BatchResult == ProcessResult.Processed)
            {
                return task.TaskResultValue;
            }
            return -1;
        }

        /// <summary>
        /// The context is ignored; this overload only exists to satisfy the context-based
        /// interface.
        /// </summary>
        public int GetFreeSpace(ContextBase context, Media media)
        {
            return GetFreeSpace(media);
        }

        #endregion

        #region IBelreTixGetSerialNumberFunctions Members

        /// <summary>
        /// Returns the reader's serial number. Returns 0 when the task was not processed, so 0
        /// cannot be told apart from a failed read.
        /// </summary>
        public uint GetSerialNumber()
        {
            IJob                   job = BelreTixConnectionManager.Instance.CreateJob();
            // The task takes no transponder, so the call does not depend on
            // media.SelectedTransponder.
            GetSerialNumberTask task = new GetSerialNumberTask();
            job.AddTask(task);
            job.ExecuteSynchronized(BelreTixConnection.Timeout);

            // Only task.BatchResult decides here. A processed answer of 0 is returned as 0 as
            // well.
            if (task.BatchResult == ProcessResult.Processed)
            {
                return task.TaskResultValue;
            }
            return 0;
        }

        #endregion

        #region IGetStamp Members

        /// <summary>
        /// Reads the stamp of segment 1, the default segment for callers that do not name one.
        /// </summary>
        public List<byte> GetStamp(Media media)
        {
            return GetStamp(media, 1);
        }

        /// <summary>
        /// Returns null when media is null, when the task was not processed, or when the reader
        /// returned no segment info. A non-null result is the stamp data of the requested segment.
        /// </summary>
        public List<byte> GetStamp(Media media, int segmentNumber)
        {
            if (media != null)
            {
                IJob                 job  = BelreTixConnectionManager.Instance.CreateJob();
                // Segment info for segmentNumber is requested from the selected transponder, and
                // only its StampData is passed back.
                GetSegmentInfoTask task = new GetSegmentInfoTask(media.SelectedTransponder, segmentNumber);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                // A processed task with a null value is treated like a failed one and gives null.
                if (task.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                {
                    return task.TaskResultValue.StampData;
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the overload without a context; the context is not used.
        /// </summary>
        public List<byte> GetStamp(ContextBase context, Media media, int segmentNumber)
        {
            // This repeats the body of GetStamp(media, segmentNumber) instead of calling it, so a
            // change to one has to be copied to the other.
            if (media != null)
            {
                IJob                 job  = BelreTixConnectionManager.Instance.CreateJob();
                GetSegmentInfoTask task = new GetSegmentInfoTask(media.SelectedTransponder, segmentNumber);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                if (task.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                {
                    return task.TaskResultValue.StampData;
                }
            }
            return null;
        }

        #endregion

        #region IAllMediasFunctions Members

        /// <summary>
        /// The context is stored and passed with every later MediaChanged event. A second
        /// subscriber replaces it, so all events carry the context of the last subscribe or
        /// unsubscribe call.
        /// </summary>
        public void SubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged)
        {
            // The context is stored before the handler is added, so a poll that starts from this
            // add already carries the new context.
            _Context =  context;
            MediaChanged += mediaChanged;
        }

        /// <summary>
        /// Unsubscribing also overwrites the stored context, even though the handler is being
        /// removed.
        /// </summary>
        public void UnSubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged)
        {
            // Removal goes through the custom MediaChanged accessor. In normal mode, removing the
            // last handler stops the poller.
            _Context =  context;
            MediaChanged -= mediaChanged;
        }

        #endregion

        #region IReadFunctions Members

        /// <summary>
        /// Runs the same poll as GetMedia(), including its caching and its LastMessage reset.
        /// </summary>
        public Media GetMedia(ContextBase context)
        {
            return GetMedia();
        }

        /// <summary>
        /// These flags are read on the next change of media inside GetMedia. They do not refresh a
        /// media that is already cached.
        /// </summary>
        public void SetGetMediaOptions(ContextBase context, bool readCID, bool readCardLink)
        {
            // Example: calling this with readCID false while a card stays on the reader keeps the
            // cached card ID. The flag only takes effect when a card with different UIDs arrives.
            _GetMediaReadCID = readCID;
            _GetMediaReadCardLink = readCardLink;
        }

        public CID ReadCID(ContextBase context, Media media)
        {
            return ReadCID(media);
        }

        /// <summary>
        /// Polls the reader for the presented card and returns it, or null when nothing is
        /// presented, the reader is not connected, or an exception occurs. The card-ID and CardLink
        /// lookups run only when the UIDs change, so a card that stays on the reader is read from
        /// the card only once.
        /// </summary>
        public Media GetMedia()
        {
            // Logging is checked first, so the reflection call costs nothing when logging is off.
            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            }

            try
            {
                // When not connected, nothing is locked and the method falls through to return
                // null without touching the cache.
                if (BelreTixConnectionManager.Instance.IsConnected)
                {
                    // The lock is held across the presence job and all follow-up reads. ReadCID,
                    // HasSegment and ReadCardLinkService take the same lock again on this thread,
                    // which C# monitors allow.
                    lock (CommunicationLock)
                    {
                        Media        media       = null;
                        // A new task is created on every call, so the Launching subscription lives
                        // only as long as this task object.
                        GetMediaTask presentTask = new GetMediaTask();
                        // Removing before adding keeps exactly one subscription even if the same
                        // handler was attached earlier.
                        presentTask.Launching -= OnLaunchingStateReceived;
                        presentTask.Launching += OnLaunchingStateReceived;

                        IJob job = BelreTixConnectionManager.Instance.CreateJob();
                        job.AddTask(presentTask);
                        // Presence detection gets a fixed 20-second timeout instead of the shared
                        // connection timeout used by the other tasks.
                        job.ExecuteSynchronized(new TimeSpan(0, 0, 0, 20));

                        // On an unprocessed job, media stays null and the cache is left as it was.
                        // The Legic selection is skipped, LastMessage is still reset, and null is
                        // returned.
                        if (presentTask.BatchResult == ProcessResult.Processed)
                        {
                            // This can be a different object from the cache even for the same
                            // card. The branches below decide whether the new object or the cached
                            // one is returned.
                            media = presentTask.TaskResultValue;

                            // An empty answer clears the cache and CheckedMediaUid. The next card,
                            // even one with the same UID, is then treated as new and read again.
                            if (media == null || media.Uid == null)
                            {
                                media           = null;
                                CheckedMediaUid = null;
                                _CachedMedia    = null;
                            }
                            else if (_CachedMedia == null || media.Count != _CachedMedia.Count || !Media.HasSameUids(media, _CachedMedia))
                            {
                                // CheckedMediaUid is static and set before the reads, so it names
                                // this card even when a later read throws and GetMedia returns
                                // null.
                                CheckedMediaUid = media.Uid;

                                // System cards of type ScC1 and ScC2 are not searched for card IDs
                                // or CardLink data; they are only cached.
                                if (media.Type != MediaType.ScC1 && media.Type != MediaType.ScC2)
                                {
                                    // ReadCID works on the selected transponder. The loop selects
                                    // each transponder in turn, and the original selection is
                                    // restored afterwards so callers see the reader's choice.
                                    Transponder selectedTransponder = media.SelectedTransponder;

                                    // Every transponder is visited, including ones whose
                                    // technology ReadCID does not accept. For those transponders
                                    // ReadCID returns null and the card ID is left unchanged.
                                    foreach (Transponder transponder in media)
                                    {
                                        // ReadCID and the segment tasks work through
                                        // media.SelectedTransponder, so this assignment decides
                                        // which transponder each lookup reads.
                                        media.SelectedTransponder = transponder;

                                        if (_GetMediaReadCID)
                                        {
                                            // media.CID is a single property, so the value from
                                            // the last transponder in the loop that yields a card
                                            // ID is the one that remains.
                                            CID transponderCid = ReadCID(media);

                                            if (transponderCid != null)
                                            {
                                                // Only a non-null card ID overwrites media.CID, so a
                                                // later transponder without a card ID does not erase
                                                // an earlier result.
                                                media.CID = transponderCid;
                                            }
                                        }
                                    }
                                    // The CardLink checks below then run on the transponder the
                                    // reader selected, not on the last one visited in the loop.
                                    media.SelectedTransponder = selectedTransponder;

                                    if (_GetMediaReadCardLink)
                                    {
                                        // IsTemporaryMaster is set from a separate segment check
                                        // before the service data is read.
                                        media.IsTemporaryMaster = HasSegment<CardLinkTemporaryMaster>(media);
                                        // A failed read here sets the -10 CardLinkService message.
                                        // The LastMessage reset before GetMedia returns clears it
                                        // again.
                                        CardLinkService cardLinkService = ReadCardLinkService(media, null, null);

                                        if (cardLinkService != null)
                                        {
                                            // Any readable CardLinkService first marks the media
                                            // as a service media. The block below can still clear
                                            // the flag.
                                            media.IsServiceMedia = true;

                                            // An exception from these checks is swallowed.
                                            // IsServiceMedia then stays true, and
                                            // HasBoxLockServiceBlock keeps whatever value it had
                                            // before.
                                            try
                                            {
                                                // A service structure whose serialized bytes are all
                                                // zero, so that every hex digit is 0, is treated as
                                                // no service media.
                                                if (cardLinkService.DataStructure == DataStructureType.CardLinkService && cardLinkService.Serialize().ToHexStringBigEndian().Replace("0", string.Empty).Equals(string.Empty))
                                                {
                                                    media.IsServiceMedia = false;
                                                }

                                                // A null block list and an empty one are handled
                                                // alike: the flag is not written.
                                                if (cardLinkService.ServiceBlocks != null && cardLinkService.ServiceBlocks.Count > 0)
                                                {
                                                    // Only set when at least one service block exists,
                                                    // so an empty block list leaves
                                                    // HasBoxLockServiceBlock at its previous value.
                                                    media.HasBoxLockServiceBlock = cardLinkService.ServiceBlocks.OfType<ServiceBlockBoxLock>().Any();
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                // Cached even for ScC1 and ScC2 media, so the next poll with the
                                // same UIDs returns this object unchanged.
                                _CachedMedia = media;
                            }
                            else
                            {
                                // Same card as before: the cached object is returned, so reference
                                // equality in OnPolling sees no change and no event is raised.
                                media = _CachedMedia;
                            }
                        }

                        // On media with several transponders the Legic 1k transponder is preferred
                        // whenever one exists. This runs on every call, also for cached media, and
                        // overrides any selection made by the caller.
                        if (media != null && media.Count > 1)
                        {
                            // FirstOrDefault takes the first Legic 1k transponder in enumeration
                            // order if there are several.
                            Transponder legicTransponder = media.FirstOrDefault(txp => txp.Technology == MediaTechnology.Legic1k);

                            if (legicTransponder != null)
                            {
                                // The selection is changed on the returned object itself. When
                                // that object is the cached one, the change is also visible to
                                // earlier holders of the same reference.
                                media.SelectedTransponder = legicTransponder;
                            }
                        }

                        // A successful poll clears the last error message, including one set by
                        // the reads above.
                        LastMessage = new ReaderControllerMessage();
                        // Returning inside the lock releases it before the caller continues.
                        return media;
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                }
                // Resets the guard used by OnPolling so that polling is not left blocked after an
                // exception thrown inside this call.
                _IsPollingGetMedia = false;
            }
            // Reached when the reader is not connected and after an exception. LastMessage is not
            // reset on these paths.
            return null;
        }

        /// <summary>
        /// Dispatches on the requested type to the matching read and returns null for types not
        /// listed or when no data was found. Stamp and offset are taken from a
        /// ReadLegicMediaDataContext; any other context type reads with null for both.
        /// </summary>
        public T Read<T>(ContextBase context, Media media)
            where T : class
        {
            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            }

            // The whole dispatch runs under one lock, so the chosen read cannot interleave with
            // other locked reader operations.
            lock (CommunicationLock)
            {
                T                         result       = null;
                // The as-cast gives null for a null context and for any other context type, so
                // stamp and offset stay null in both cases.
                ReadLegicMediaDataContext legicContext = context as ReadLegicMediaDataContext;
                List<byte>                stamp        = null;
                uint?                     offset       = null;

                if (legicContext != null)
                {
                    stamp  = legicContext.Stamp;
                    offset = legicContext.Offset;
                }

                // Card configuration is read only from ScC1 and ScC2 system cards; for other media
                // types the result is null.
                if (typeof(T) == typeof(LegicCardConfiguration) || typeof(T) == typeof(CardConfiguration))
                {
                    // Example: Read<CardConfiguration> on a UserMedia returns null without
                    // contacting the reader. It also sets no message.
                    if (media.Type == MediaType.ScC2 || media.Type == MediaType.ScC1)
                    {
                        result = ReadLegicCardConfiguration(media) as T;
                    }
                }
                else if (typeof(T) == typeof(LegicSecuritySettings))
                {
                    // Security settings are returned only for media of type SecurityMedia.
                    if (media.Type == MediaType.SecurityMedia)
                    {
                        result = ReadLegicSecuritySettings(media) as T;
                    }
                }
                else if (typeof(T) == typeof(CardLinkAccess))
                {
                    // Stamp and offset narrow which CardLink segment the task reads. Null for both
                    // leaves the choice to the task.
                    result = ReadCardLinkAccess(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(CardLinkService))
                {
                    result = ReadCardLinkService(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(CardLinkTemporaryMaster))
                {
                    result = ReadCardLinkTemporaryMaster(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(CardLink))
                {
                    // The base CardLink type goes straight to ReadCardLink, so a null result sets
                    // no message, unlike the three typed wrappers.
                    result = ReadCardLink<CardLink>(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(Identification))
                {
                    result = ReadIdentification(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(EDataIdentification))
                {
                    result = ReadEDataIdentification(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(CustomIdentification))
                {
                    // The custom identification read takes no offset, so any offset in the context
                    // is not used here.
                    result = ReadCustomIdentification(media, stamp) as T;
                }
                else if (typeof(T) == typeof(ActuatorStatus))
                {
                    result = ReadActuatorStatus(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(List<TracebackItem>))
                {
                    // The branch tests typeof(List<TracebackItem>) exactly, so a request for
                    // IEnumerable<TracebackItem> or an array of them returns null.
                    result = ReadTraceback(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(LockerLock))
                {
                    result = ReadLockerLock(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(FreeSelection))
                {
                    result = ReadFreeSelection(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(Biometric))
                {
                    // The data comes back already parsed. ReadSerializedData type 160 returns the
                    // unparsed bytes instead.
                    result = ReadBiometric(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(List<byte>))
                {
                    // List<byte> and byte[] both read raw segment data; the array form only copies
                    // the list.
                    result = ReadData(media, stamp, offset) as T;
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    // The list is read once and then copied into a new array, so the caller gets
                    // an array not tied to the list.
                    List<byte> data = ReadData(media, stamp, offset);

                    if (data != null)
                    {
                        // A failed read leaves result null, and ReadData has already set the -10
                        // message.
                        result = data.ToArray() as T;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Finds a card ID for the selected transponder of the media. It tries segment kinds in a
        /// fixed order: Identification, KGH, AdvantID, Legic access, EData, and then custom
        /// identification. The first segment present on the card is used, even if reading it then
        /// yields null. Null is returned when the technology is not enabled in
        /// LegicCommunicationTechnology or when no configured segment is present.
        /// </summary>
        private CID ReadCID(Media media)
        {
            // Each card technology is accepted only if its matching communication flag is set, for
            // example a Legic 4k card needs the Legic4kAdvisTransponder bit.
            if ((media.Technology == MediaTechnology.Legic65Byte && (LegicCommunicationTechnology & CommunicationTechnology.Legic65ByteTransponder) == CommunicationTechnology.Legic65ByteTransponder) ||
                (media.Technology == MediaTechnology.Legic1k && (LegicCommunicationTechnology & CommunicationTechnology.Dual1kProtocolTransponder) == CommunicationTechnology.Dual1kProtocolTransponder) ||
                (media.Technology == MediaTechnology.Legic4k && (LegicCommunicationTechnology & CommunicationTechnology.Legic4kAdvisTransponder) == CommunicationTechnology.Legic4kAdvisTransponder))
            {
                // The candidate segments come from the loaded configuration, not from the card.
                // Each one is then probed on the card with Has.
                List<BaseSegmentType> allIdentificationTypeSegments = CardConfigurationLogic.Instance.GetAllIdentificationTypeSegments(LegicCardConfiguration);

                if (allIdentificationTypeSegments != null && allIdentificationTypeSegments.Count > 0)
                {
                    // first trying to get card id from identification
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is IdentificationSegment))
                    {
                        // The configured segment is passed to Has, and its StampData to the read,
                        // so two Identification segments with different stamps are tried one after
                        // the other.
                        if (Has<IdentificationSegment>(media, segment))
                        {
                            return ReadCIDFromIdentification(media, segment.StampData);
                        }
                    }

                    // trying to get card id from kgh
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is KGHSegment))
                    {
                        // Example: the configuration has one Identification and one KGH segment,
                        // and only the KGH one is on the card. The first loop's Has is false, so
                        // the KGH read decides the card ID.
                        if (Has<KGHSegment>(media, segment))
                        {
                            return ReadCIDFromKGH(media, segment.StampData);
                        }
                    }

                    // trying to get card id from advantid
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is AdvantIDSegment))
                    {
                        if (Has<AdvantIDSegment>(media, segment))
                        {
                            return ReadCIDFromAdvantID(media, segment.StampData);
                        }
                    }

                    // trying to get card id from legic access
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is LegicAccessSegment))
                    {
                        if (Has<LegicAccessSegment>(media, segment))
                        {
                            return ReadCIDFromLegicAccess(media, segment.StampData);
                        }
                    }

                    // trying to get card id from edata
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is EDataIdentificationSegment))
                    {
                        if (Has<EDataIdentificationSegment>(media, segment))
                        {
                            return ReadCIDFromEDataIdentification(media, segment.StampData);
                        }
                    }

                    // trying to get card id from custom identification
                    foreach (BaseSegmentType segment in allIdentificationTypeSegments.Where(seg => seg is CustomIdentificationSegment))
                    {
                        // The cast matches the type filter in the Where above, so every element
                        // reaching it is a CustomIdentificationSegment.
                        CustomIdentificationSegment customIdentificationSegment = (CustomIdentificationSegment)segment;

                        // Custom identification segments with SegmentType.Unknown are skipped
                        // without asking the card.
                        if (customIdentificationSegment.SegmentType != SegmentType.Unknown && Has<CustomIdentificationSegment>(media, segment))
                        {
                            return ReadCIDFromCustomIdentification(media, segment.StampData);
                        }
                    }
                }
            }
            // Also reached when the configuration lists no identification segments at all.
            return null;
        }

        private CID ReadCIDFromKGH(Media media)
        {
            return ReadCIDFromKGH(media, null);
        }

        /// <summary>
        /// Reads the card ID from a KGH segment. Returns null without contacting the reader if no
        /// card configuration with segments is loaded. A null stamp lets the task choose the
        /// segment.
        /// </summary>
        private CID ReadCIDFromKGH(Media media, List<byte> stamp)
        {
            // Like the other card-ID reads, this takes the lock itself, so it also works when
            // called outside GetMedia.
            lock (CommunicationLock)
            {
                CID result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                    // Only the security settings setter sends full keys. Card tasks such as this
                    // one get the stripped copy, which is null until settings have been accepted.
                    ReadCidFromKghTask task = new ReadCidFromKghTask(media, LegicCardConfiguration, stamp, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // This checks job.BatchResult, while the media-level calls near the top of the
                    // class check task.BatchResult.
                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                }
                return result;
            }
        }

        private CID ReadCIDFromIdentification(Media media)
        {
            return ReadCIDFromIdentification(media, null);
        }

        /// <summary>
        /// Returns the CardId of the Identification data, or null if the read failed. The failed
        /// read also sets LastMessage.
        /// </summary>
        private CID ReadCIDFromIdentification(Media media, List<byte> stamp)
        {
            CID          result         = null;
            // This goes through ReadIdentification, so with a configuration loaded a failed read
            // sets the -10 Identification message. GetMedia clears it again afterwards.
            Identification identification = ReadIdentification(media, stamp, null);

            if (identification != null)
            {
                result = identification.CardId;
            }
            return result;
        }

        private CID ReadCIDFromEDataIdentification(Media media)
        {
            return ReadCIDFromEDataIdentification(media, null);
        }

        /// <summary>
        /// Returns the CID of the EData identification, or null if it could not be read.
        /// </summary>
        private CID ReadCIDFromEDataIdentification(Media media, List<byte> stamp)
        {
            CID                    result              = null;
            // The offset is null, so only the stamp narrows which EData segment is read.
            EDataIdentification eDataIdentification = ReadEDataIdentification(media, stamp, null);

            if (eDataIdentification != null)
            {
                result = eDataIdentification.CID;
            }
            return result;
        }

        private CID ReadCIDFromCustomIdentification(Media media)
        {
            return ReadCIDFromCustomIdentification(media, null);
        }

        /// <summary>
        /// Returns the CID of the custom identification, or null if it could not be read.
        /// </summary>
        private CID ReadCIDFromCustomIdentification(Media media, List<byte> stamp)
        {
            CID                       result             = null;
            // ReadCustomIdentification has no offset parameter, so only the stamp is passed.
            CustomIdentification customIdentification = ReadCustomIdentification(media, stamp);

            if (customIdentification != null)
            {
                result = customIdentification.CID;
            }
            return result;
        }

        private CID ReadCIDFromLegicAccess(Media media)
        {
            return ReadCIDFromLegicAccess(media, null);
        }

        /// <summary>
        /// Reads the card ID from a Legic access segment. Requires a loaded card configuration;
        /// otherwise returns null.
        /// </summary>
        private CID ReadCIDFromLegicAccess(Media media, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                CID result = null;

                // The check repeats inside every segment read, so calling this directly without a
                // configuration returns null without a job.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                               job  = BelreTixConnectionManager.Instance.CreateJob();
                    ReadCidFromLegicAccessTask task = new ReadCidFromLegicAccessTask(media, LegicCardConfiguration, stamp, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // A processed job with a null value is handled like a failure.
                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                }
                return result;
            }
        }

        private CID ReadCIDFromAdvantID(Media media)
        {
            return ReadCIDFromAdvantID(media, null);
        }

        /// <summary>
        /// Reads the card ID from an AdvantID segment. Requires a loaded card configuration;
        /// otherwise returns null.
        /// </summary>
        private CID ReadCIDFromAdvantID(Media media, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                CID result = null;

                // Without a configuration, no job is created and nothing is sent to the reader.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                          job  = BelreTixConnectionManager.Instance.CreateJob();
                    ReadCidFromAdvantIdTask task = new ReadCidFromAdvantIdTask(media, LegicCardConfiguration, stamp, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // A failed AdvantID read sets no message, unlike the Identification and EData
                    // card-ID reads.
                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the card configuration stored on the media itself; it does not use
        /// LegicCardConfiguration. On failure it returns null and records error -10 in LastMessage.
        /// </summary>
        private LegicCardConfiguration ReadLegicCardConfiguration(Media media)
        {
            // There is no configuration check here, because the configuration is what is being
            // read. This is what lets SetLegicCardConfiguration() load one from a presented card.
            lock (CommunicationLock)
            {
                LegicCardConfiguration result = null;

                IJob job  = BelreTixConnectionManager.Instance.CreateJob();
                // The Tasks prefix resolves to Symelor.Garlenor.BelreTix.Tasks through the
                // enclosing namespace.
                var task =
                    new Tasks.ReadLegicCardConfigurationTask(media);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                {
                    result = task.TaskResultValue;
                }
                else
                {
                    // Instance is this same object, since the private constructor is only called
                    // from Instance.
                    Instance.LastMessage = new ReaderControllerMessage(-10, "No LegicCardConfiguration data found");
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the other reads, a failure here leaves LastMessage untouched.
        /// </summary>
        private LegicSecuritySettings ReadLegicSecuritySettings(Media media)
        {
            lock (CommunicationLock)
            {
                // Unlike the segment reads, this needs no loaded configuration.
                LegicSecuritySettings result = null;

                IJob job  = BelreTixConnectionManager.Instance.CreateJob();
                var task =
                    new Tasks.ReadLegicSecuritySettingsTask(media);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                // A processed job with no settings returns null just like a failed job.
                if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                {
                    result = task.TaskResultValue;
                }
                return result;
            }
        }

        /// <summary>
        /// The three CardLink wrappers share ReadCardLink and differ only in the requested type and
        /// in the -10 message set on null.
        /// </summary>
        private CardLinkAccess ReadCardLinkAccess(Media media, List<byte> stamp, uint? offset)
        {
            // The wrapper only adds the message. The read itself, and its stamp and offset
            // handling, happen in ReadCardLink.
            CardLinkAccess result = ReadCardLink<CardLinkAccess>(media, stamp, offset);

            if (result == null)
            {
                Instance.LastMessage = new ReaderControllerMessage(-10, "No CardLinkAccess data found");
            }
            return result;
        }

        private CardLinkService ReadCardLinkService(Media media, List<byte> stamp, uint? offset)
        {
            // GetMedia calls this with null stamp and offset to test whether a card is service
            // media.
            CardLinkService result = ReadCardLink<CardLinkService>(media, stamp, offset);

            if (result == null)
            {
                Instance.LastMessage = new ReaderControllerMessage(-10, "No CardLinkService data found");
            }
            return result;
        }

        private CardLinkTemporaryMaster ReadCardLinkTemporaryMaster(Media media, List<byte> stamp, uint? offset)
        {
            // HasSegment<CardLinkTemporaryMaster> uses this as a read-back, so a failed read there
            // also leaves this message.
            CardLinkTemporaryMaster result = ReadCardLink<CardLinkTemporaryMaster>(media, stamp, offset);

            if (result == null)
            {
                Instance.LastMessage = new ReaderControllerMessage(-10, "No CardLinkTemporaryMaster data found");
            }
            return result;
        }

        /// <summary>
        /// This and the following segment reads share one pattern. They need a loaded configuration
        /// with segments; without one they return null and set no message. The tasks receive the
        /// security settings with key material stripped.
        /// </summary>
        private Identification ReadIdentification(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                Identification result = null;

                // Example: with no configuration loaded, Read<Identification> returns null and
                // LastMessage keeps its earlier value.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                    // Offset and stamp go to the task together, so a caller can point the read at
                    // a position inside a specific segment.
                    ReadIdentificationTask task = new ReadIdentificationTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No Identification data found");
                    }
                }
                return result;
            }
        }

        private EDataIdentification ReadEDataIdentification(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                EDataIdentification result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                       job  = BelreTixConnectionManager.Instance.CreateJob();
                    // Same arguments as the Identification read. Only the task type and the
                    // message text differ.
                    ReadEDataIdentificationTask task = new ReadEDataIdentificationTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No EDataIdentification data found");
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// This is the one segment read without an offset parameter, so Read&lt;T&gt; drops any
        /// context offset for this type.
        /// </summary>
        private CustomIdentification ReadCustomIdentification(Media media, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                CustomIdentification result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                             job  = BelreTixConnectionManager.Instance.CreateJob();
                    // Unlike the other typed reads, the task receives no offset.
                    ReadCustomIdentificationTask task = new ReadCustomIdentificationTask(media, LegicCardConfiguration, stamp, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No CustomIdentification data found");
                    }
                }
                return result;
            }
        }

        private ActuatorStatus ReadActuatorStatus(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                ActuatorStatus result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                 job  = BelreTixConnectionManager.Instance.CreateJob();
                    // The actuator status is read through a task of its own with the shared
                    // configuration and stripped settings.
                    ReadActuatorStatusTask task = new ReadActuatorStatusTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No ActuatorStatus data found");
                    }
                }
                return result;
            }
        }

        private List<TracebackItem> ReadTraceback(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                List<TracebackItem> result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob               job  = BelreTixConnectionManager.Instance.CreateJob();
                    // A processed job with a null list counts as a failure. An empty list is
                    // returned as it is.
                    ReadTracebackTask task = new ReadTracebackTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No Traceback data found");
                    }
                }
                return result;
            }
        }

        private LockerLock ReadLockerLock(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                LockerLock result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                    job  = BelreTixConnectionManager.Instance.CreateJob();
                    // Follows the same job and message pattern as the other typed segment reads.
                    ReadLockerLockTask task = new ReadLockerLockTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No LockerLock data found");
                    }
                }
                return result;
            }
        }

        private FreeSelection ReadFreeSelection(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                FreeSelection result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                    // The message text for a failure here reads Free Selection, with a space,
                    // unlike the type name.
                    ReadFreeSelectionTask task = new ReadFreeSelectionTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }
                    else
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No Free Selection data found");
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the raw biometric bytes and accepts them only if they deserialize as BiometricCbm
        /// for the card's technology. Bytes that do not parse give null and message -10. A missing
        /// configuration gives message -7.
        /// </summary>
        private Biometric ReadBiometric(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                Biometric result = null;

                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    // ReadBiometricCbm already sets the -10 message on a failed read. The check
                    // below sets it again and also covers bytes that do not parse.
                    List<byte> biometricCbm = ReadBiometricCbm(media, stamp, offset);

                    if (biometricCbm != null)
                    {
                        BiometricCbm cbm = null;

                        // Parsing uses media.Technology. WriteBiometric serializes with
                        // media.SelectedTransponder.Technology instead.
                        if (BiometricCbm.TryDeserialize(biometricCbm.ToArray(), media.Technology, out cbm) == DeserializeInfo.OK)
                        {
                            result = cbm;
                        }
                    }

                    // Example: the bytes are read but fail to deserialize. cbm is discarded,
                    // result stays null, and the -10 message is set.
                    if (result == null)
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No valid Biometric data found");
                    }
                }
                else
                {
                    // The -7 code separates a missing configuration from a read or parse failure.
                    Instance.LastMessage = new ReaderControllerMessage(-7, "Biometric segment not defined in LegicCardConfiguration");
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the raw biometric bytes without parsing them. ReadSerializedData uses this for
        /// structure type 0xA0.
        /// </summary>
        private List<byte> ReadBiometricCbm(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                List<byte> result = null;

                // The raw bytes are returned without any check of their content.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                        job  = BelreTixConnectionManager.Instance.CreateJob();
                    ReadBiometricCbmTask task = new ReadBiometricCbmTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                    {
                        result = task.TaskResultValue;
                    }

                    // A processed job with a null value and an unprocessed job both end here.
                    if (result == null)
                    {
                        Instance.LastMessage = new ReaderControllerMessage(-10, "No valid Biometric data found");
                    }
                }
                else
                {
                    // ReadSerializedData type 160 replaces this -7 message with its own -1
                    // message.
                    Instance.LastMessage = new ReaderControllerMessage(-7, "Biometric segment not defined in LegicCardConfiguration");
                }

                return result;
            }
        }

        /// <summary>
        /// Raw data read. Unlike the typed reads it runs even when LegicCardConfiguration is null
        /// and passes whatever is set to the task.
        /// </summary>
        private List<byte> ReadData(Media media, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                List<byte> result = null;

                IJob               job  = BelreTixConnectionManager.Instance.CreateJob();
                // The task receives the configuration and settings as they are, so it may get null
                // for either.
                ReadDataTask task = new ReadDataTask(media, LegicCardConfiguration, stamp, offset, LegicSecuritySettingsWithoutKeys);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                if (job.BatchResult == ProcessResult.Processed && task.TaskResultValue != null)
                {
                    result = task.TaskResultValue;
                }
                else
                {
                    // Both Read<List<byte>> and Read<byte[]> end up with this generic -10 message
                    // on failure.
                    Instance.LastMessage = new ReaderControllerMessage(-10, "No data found");
                }
                return result;
            }
        }

        #endregion

        #region IWriteFunctions Members

        /// <summary>
        /// Writes every part that is set in the context, in a fixed order: access, service,
        /// temporary master, identification, actuator status, traceback, locker lock, free
        /// selection, then biometric. The first part that fails throws and stops the rest, so
        /// earlier parts stay written. Nothing is written when the technology is not enabled,
        /// unless a temporary master is supplied.
        /// </summary>
        public void Write(MediaDataContext context, Media media)
        {
            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            }

            // One lock spans all parts, so no other operation that takes CommunicationLock runs
            // between them. Each part takes the lock again on the same thread.
            lock (CommunicationLock)
            {
                // Example: a Legic 4k card with only the Legic65ByteTransponder flag set fails
                // this test, so it is written only when a temporary master is supplied.
                if ((media.Technology == MediaTechnology.Legic65Byte && (LegicCommunicationTechnology & CommunicationTechnology.Legic65ByteTransponder) == CommunicationTechnology.Legic65ByteTransponder) ||
                    (media.Technology == MediaTechnology.Legic1k && (LegicCommunicationTechnology & CommunicationTechnology.Dual1kProtocolTransponder) == CommunicationTechnology.Dual1kProtocolTransponder) ||
                    (media.Technology == MediaTechnology.Legic4k && (LegicCommunicationTechnology & CommunicationTechnology.Legic4kAdvisTransponder) == CommunicationTechnology.Legic4kAdvisTransponder) ||
                    (context.CardLinkTemporaryMaster != null))
                {
                    List<byte> stamp    = null;
                    uint?      offset   = null;
                    // Only a WriteLegicMediaDataContext supplies stamp and offset. Other context
                    // types write with null for both.
                    WriteLegicMediaDataContext legicContext = context as WriteLegicMediaDataContext;
                    if (legicContext != null)
                    {
                        stamp = legicContext.Stamp;
                        offset = legicContext.Offset;
                    }

                    // Every part receives the same stamp and offset, so one call writes all its
                    // parts against the same segment selection.
                    if (context.CardLinkAccess != null)
                    {
                        WriteCardLinkAccess(media, context.CardLinkAccess, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.CardLinkService != null)
                    {
                        WriteCardLinkService(media, context.CardLinkService, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.CardLinkTemporaryMaster != null)
                    {
                        // Even when only the temporary master let execution in, WriteCardLink
                        // still needs a loaded configuration, or nothing is written.
                        WriteCardLinkTemporaryMaster(media, context.CardLinkTemporaryMaster, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.Identification != null)
                    {
                        WriteIdentification(media, context.Identification, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.ActuatorStatus != null)
                    {
                        WriteActuatorStatus(media, context.ActuatorStatus, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    // A non-null but empty traceback list is still passed to the write.
                    if (context.TracebackItemList != null)
                    {
                        WriteTraceback(media, context.TracebackItemList, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.LockerLock != null)
                    {
                        WriteLockerLock(media, context.LockerLock, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.FreeSelection != null)
                    {
                        WriteFreeSelection(media, context.FreeSelection, stamp, offset, context.DoOnlyWriteIfExists);
                    }

                    if (context.Biometric != null)
                    {
                        // Biometric is written last, so a biometric failure leaves all the earlier
                        // parts written.
                        WriteBiometric(media, context.Biometric, stamp, offset, context.DoOnlyWriteIfExists);
                    }
                }
            }
        }

        /// <summary>
        /// A processed job with a null result means success. Any non-null result throws: a failed
        /// add-segment state or a write state other than NoSegmentWrite becomes a typed exception,
        /// everything else a plain one. segmentDataSize passes the total size through to the task.
        /// Nothing is written without a loaded configuration.
        /// </summary>
        private void WriteCardLink(Media media, CardLink cardLink, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists, int? segmentDataSize)
        {
            lock (CommunicationLock)
            {
                // Without a configuration the method returns silently, so Write reports success
                // even though nothing was written.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob              job  = BelreTixConnectionManager.Instance.CreateJob();
                    // segmentDataSize is null for calls from Write and carries totalBytesToWrite
                    // from WriteSerializedData.
                    WriteCardLinkTask task = new WriteCardLinkTask(media, LegicCardConfiguration, stamp, offset, cardLink, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys, segmentDataSize);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // Every write below uses this same check, so a task that returns
                    // NoSegmentWrite still ends in the generic exception.
                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        // Example: a result of AddSegmentState.NotEnoughSpace throws
                        // LegicMediaAddSegmentException, which WriteSerializedData maps to -21.
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        // A boxed AddSegmentState.OK fails both typed checks and ends in the
                        // generic exception. So does an unprocessed job whose result is null.
                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        // The plain exception tells WriteSerializedData nothing more, so its
                        // result stays at -1.
                        throw new Exception("Error while writing CardLink");
                    }
                }
            }
        }

        /// <summary>
        /// Access, service and temporary master pass no total size. Only WriteSerializedData
        /// supplies one.
        /// </summary>
        private void WriteCardLinkAccess(Media media, CardLinkAccess cardLinkAccess, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            WriteCardLink(media, cardLinkAccess, stamp, offset, doOnlyWriteIfExists, null);
        }

        private void WriteCardLinkService(Media media, CardLinkService cardLinkService, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            WriteCardLink(media, cardLinkService, stamp, offset, doOnlyWriteIfExists, null);
        }

        private void WriteCardLinkTemporaryMaster(Media media, CardLinkTemporaryMaster cardLinkTemporaryMaster, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            WriteCardLink(media, cardLinkTemporaryMaster, stamp, offset, doOnlyWriteIfExists, null);
        }

        private void WriteIdentification(Media media, Identification identification, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                // The same guard, task and result mapping are repeated in each typed write, so a
                // change to the mapping has to be made in every copy.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                    job  = BelreTixConnectionManager.Instance.CreateJob();
                    WriteIdentificationTask task = new WriteIdentificationTask(media, LegicCardConfiguration, stamp, offset, identification, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // Success requires a processed job and a null result value.
                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing Identification");
                    }
                }
            }
        }

        private void WriteActuatorStatus(Media media, ActuatorStatus actuatorStatus, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                // The actuator status object goes to the task unchanged. Its conversion to bytes
                // happens inside the task.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                    job  = BelreTixConnectionManager.Instance.CreateJob();
                    WriteActuatorStatusTask task = new WriteActuatorStatusTask(media, LegicCardConfiguration, stamp, offset, actuatorStatus, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing ActuatorStatus");
                    }
                }
            }
        }

        private void WriteTraceback(Media media, List<TracebackItem> tracebackItems, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                // Without a configuration, traceback items are silently not written.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob               job  = BelreTixConnectionManager.Instance.CreateJob();
                    // The whole list goes to the task in one write. Item order is kept as given.
                    WriteTracebackTask task = new WriteTracebackTask(media, LegicCardConfiguration, stamp, offset, tracebackItems, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing Traceback");
                    }
                }
            }
        }

        private void WriteLockerLock(Media media, LockerLock lockerLock, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                // The locker lock write follows the same configuration guard as the other typed
                // writes.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                job  = BelreTixConnectionManager.Instance.CreateJob();
                    WriteLockerLockTask task = new WriteLockerLockTask(media, LegicCardConfiguration, stamp, offset, lockerLock, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing LockerLock");
                    }
                }
            }
        }

        private void WriteFreeSelection(Media media, FreeSelection freeSelection, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                // The free selection write follows the same result mapping as WriteCardLink.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                   job  = BelreTixConnectionManager.Instance.CreateJob();
                    WriteFreeSelectionTask task = new WriteFreeSelectionTask(media, LegicCardConfiguration, stamp, offset, freeSelection, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing FreeSelection");
                    }
                }
            }
        }

        /// <summary>
        /// Serializes for the technology of the selected transponder. An empty or null result
        /// writes nothing and raises no error. The stamp is copied so the task gets its own list.
        /// </summary>
        private void WriteBiometric(Media media, Biometric biometric, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            byte[] data = null;
            // SelectedTransponder must be set, since its Technology decides the serialization.
            data = biometric.Serialize(media.SelectedTransponder.Technology);

            if (data != null && data.Length != 0)
            {
                // The serialized bytes are copied into a new list for the task, and the stamp is
                // copied only when it is present.
                WriteBiometric(media, new List<byte>(data), stamp != null ? new List<byte>(stamp) : null, offset, doOnlyWriteIfExists);
            }
        }

        /// <summary>
        /// Write and WriteSerializedData type 160 both reach the task through this overload.
        /// </summary>
        private void WriteBiometric(Media media, List<byte> biometric, List<byte> stamp, uint? offset, bool doOnlyWriteIfExists)
        {
            lock (CommunicationLock)
            {
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                  job  = BelreTixConnectionManager.Instance.CreateJob();
                    // The task is named for CBM data, and Write hands it serialized Biometric
                    // bytes.
                    WriteBiometricCbmTask task = new WriteBiometricCbmTask(media, LegicCardConfiguration, stamp, offset, biometric, doOnlyWriteIfExists, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                    {
                        if (task.TaskResultValue is AddSegmentState && (AddSegmentState)task.TaskResultValue != AddSegmentState.OK)
                        {
                            throw new LegicMediaAddSegmentException((AddSegmentState)task.TaskResultValue);
                        }

                        if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                        }
                        throw new Exception("Error while writing Biometric data");
                    }
                }
            }
        }

        /// <summary>
        /// Writes raw bytes with no configuration or security settings. Only a WriteState result is
        /// mapped to a typed exception.
        /// </summary>
        private void WriteData(Media media, List<byte> data, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                IJob          job  = BelreTixConnectionManager.Instance.CreateJob();
                // No configuration check and no security settings, so this runs even when
                // LegicCardConfiguration is null.
                WriteDataTask task = new WriteDataTask(media, data, stamp, offset);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                if (job.BatchResult != ProcessResult.Processed || task.TaskResultValue != null)
                {
                    // An AddSegmentState result is not recognized here and ends in the generic
                    // exception.
                    if (task.TaskResultValue is WriteState && (WriteState)task.TaskResultValue != WriteState.NoSegmentWrite)
                    {
                        throw new LegicMediaWriteException((WriteState)task.TaskResultValue);
                    }
                    throw new Exception("Error while writing segment data");
                }
            }
        }

        #endregion

        #region IReadSerializedDataFunctions Members

        /// <summary>
        /// Entry point taking a numeric structure type. It returns 0 on success, -1 for an unknown
        /// type, data that does not deserialize or any other error, and negative codes from
        /// add-segment and write failures. All writes use write-only-if-exists. The media comes
        /// from a fresh GetMedia, and the last error is cleared first. stamp must not be null,
        /// because it is copied into a list.
        /// </summary>
        public int WriteSerializedData(ContextBase context, byte dataStructureType, byte[] stamp, int fileId, byte[] data, uint? offset, int? totalBytesToWrite)
        {
            // Starts at -1, so any path that never sets it, including the unknown types, reports
            // failure.
            int result = -1;
            // GetMedia also resets LastMessage on a successful poll. Cases 3 and 160 read
            // properties of the media, so a null media throws there into the general catch and
            // gives -1.
            Media media = GetMedia();
            // Called only to clear LastMessage. The returned XML is discarded.
            GetLastError(context, true);

            try
            {
                // Example: type 1 with bytes that deserialize as CardLinkAccess but carry the
                // AccessPhone structure fails the check, so nothing is written and -1 is returned.
                switch (dataStructureType)
                {
                    // Types 0 to 4 must deserialize and carry the matching DataStructure. For
                    // example, bytes of an access structure sent as type 0 leave the result at -1.
                    case 0:
                    {
                        CardLinkService cardLinkService;

                        // TryDeserialize must report OK before the out value is used. A partial
                        // parse gives -1.
                        if (CardLinkService.TryDeserialize(data, out cardLinkService) == DeserializeInfo.OK && cardLinkService.DataStructure == DataStructureType.CardLinkService)
                        {
                            // new List<byte>(stamp) throws on a null stamp. That exception is
                            // caught by the general handler, so the result stays -1.
                            WriteCardLink(media, cardLinkService, new List<byte>(stamp) , offset, true, totalBytesToWrite);
                            result = 0;
                        }
                        break;
                    }

                    case 1:
                    {
                        CardLinkAccess cardLinkAccess;

                        if (CardLinkAccess.TryDeserialize(data, out cardLinkAccess) == DeserializeInfo.OK && cardLinkAccess.DataStructure == DataStructureType.CardLinkAccess)
                        {
                            WriteCardLink(media, cardLinkAccess, new List<byte>(stamp), offset, true, totalBytesToWrite);
                            result = 0;
                        }
                        break;
                    }

                    case 2:
                    {
                        CardLinkAccess cardLinkAccess;

                        // Types 1 and 2 deserialize the same class and differ only in the
                        // DataStructure value required.
                        if (CardLinkAccess.TryDeserialize(data, out cardLinkAccess) == DeserializeInfo.OK && cardLinkAccess.DataStructure == DataStructureType.CardLinkAccessPhone)
                        {
                            WriteCardLink(media, cardLinkAccess, new List<byte>(stamp), offset, true, totalBytesToWrite);
                            result = 0;
                        }
                        break;
                    }

                    case 3:
                    {
                        // Temporary master data is only written to user or master media.
                        if (media.Type == MediaType.UserMedia || media.Type == MediaType.MasterMedia)
                        {
                            CardLinkTemporaryMaster cardLinkTemporaryMaster;

                            if (CardLinkTemporaryMaster.TryDeserialize(data, out cardLinkTemporaryMaster) == DeserializeInfo.OK && cardLinkTemporaryMaster.DataStructure == DataStructureType.CardLinkTemporaryMaster)
                            {
                                WriteCardLink(media, cardLinkTemporaryMaster, new List<byte>(stamp), offset, true, totalBytesToWrite);
                                result = 0;
                            }
                        }

                        break;
                    }

                    case 4:
                    {
                        // Passpartou data deserializes as CardLinkService and is told apart only
                        // by its DataStructure value.
                        CardLinkService cardLinkPasspartou;

                        if (CardLinkService.TryDeserialize(data, out cardLinkPasspartou) == DeserializeInfo.OK && cardLinkPasspartou.DataStructure == DataStructureType.CardLinkPasspartou)
                        {
                            WriteCardLink(media, cardLinkPasspartou, new List<byte>(stamp), offset, true, totalBytesToWrite);
                            result = 0;
                        }
                        break;
                    }

                    // Types 16, 32, 48 and 64 are accepted but write nothing and return -1.
                    case 16:
                    {
                        break;
                    }

                    case 32:
                    {
                        break;
                    }

                    case 48:
                    {
                        break;
                    }

                    case 64:
                    {
                        break;
                    }

                    case 160: // A0
                    {
                        BiometricCbm cbm;

                        // The data must parse as BiometricCbm, but the raw bytes are what gets
                        // written.
                        if (BiometricCbm.TryDeserialize(data, media.Technology, out cbm) == DeserializeInfo.OK)
                        {
                            // The same bytes that were checked are written, so the check cannot
                            // change the stored content.
                            WriteBiometric(media, new List<byte>(data), new List<byte>(stamp), offset, true);
                            result = 0;
                        }
                        break;
                    }

                    // Type 255 writes the raw bytes without any parsing.
                    case 255:
                    {
                        // No type check and no configuration are needed, so this path works on
                        // cards the configuration does not describe.
                        WriteData(media, new List<byte>(data), new List<byte>(stamp), offset);
                        result = 0;
                        break;
                    }
                }
            }
            catch (LegicMediaAddSegmentException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }

                // Add-segment failures map to -20, -21 and -22; any other state maps to -1.
                switch (ex.AddSegmentState)
                {
                    case AddSegmentState.NotEnoughSpace:
                    {
                        result = -21;
                        break;
                    }

                    case AddSegmentState.NoIamPresent:
                    {
                        result = -20;
                        break;
                    }

                    case AddSegmentState.NoRoomForCids:
                    {
                        result = -22;
                        break;
                    }

                    default:
                    {
                        result = -1;
                        break;
                    }
                }
            }
            catch (LegicMediaWriteException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }

                // Only the WriteState values listed below get their own codes.
                switch (ex.WriteState)
                {
                    // A NoSegmentWrite surfacing here is counted as success.
                    case WriteState.NoSegmentWrite:
                    {
                        result = 0;
                        break;
                    }

                    // Write failures map to codes -30 to -34.
                    case WriteState.SegmentMismatch:
                    {
                        result = -30;
                        break;
                    }

                    case WriteState.NotEnoughSpace:
                    {
                        result = -31;
                        break;
                    }

                    case WriteState.ValidationOdd:
                    {
                        result = -32;
                        break;
                    }

                    case WriteState.ValidationPresent:
                    {
                        result = -33;
                        break;
                    }

                    case WriteState.ValidationRequired:
                    {
                        result = -34;
                        break;
                    }

                    default:
                    {
                        result = -1;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // The exception itself is not logged here, only the method. The generic exceptions
                // from the writes end here with -1.
                if (Logger.IsOn)
                {
                    Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }
            }
            // Example: a processed service write returns 0. A segment mismatch returns -30. A
            // missing configuration also returns 0, since the write returns silently.
            return result;
        }

        /// <summary>
        /// Reads one structure by numeric type and returns its serialized bytes, or null. Types 0
        /// to 4 also check the DataStructure, so a card holding another variant returns null.
        /// Unknown types return raw data. stamp must not be null.
        /// </summary>
        public byte[] ReadSerializedData(ContextBase context, byte dataStructureType, byte[] stamp, int fileId, uint? offset)
        {
            byte[] result = null;
            // The media is polled fresh, so the read targets whatever card is on the reader now.
            Media media = GetMedia();
            // Clears LastMessage before the read, so any message afterwards comes from this call.
            // The returned XML is discarded.
            GetLastError(context, true);

            // new List<byte>(stamp) runs before the try, so a null stamp throws straight to the
            // caller.
            ReadLegicMediaDataContext newContext = new ReadLegicMediaDataContext
            {
                Stamp = new List<byte>(stamp),
                Offset = offset
            };

            try
            {
                switch (dataStructureType)
                {
                    case 0:
                        // Read takes CommunicationLock itself. The lock is not held between
                        // GetMedia and the read.
                        CardLinkService cardLinkService = Read<CardLinkService>(newContext, media);

                        // A service structure with another DataStructure value, such as
                        // Passpartou, returns null for type 0.
                        if (cardLinkService != null && cardLinkService.DataStructure == DataStructureType.CardLinkService)
                        {
                            result = cardLinkService.Serialize();
                        }
                        break;

                    case 1:
                        CardLinkAccess cardLinkAccess = Read<CardLinkAccess>(newContext, media);

                        if (cardLinkAccess != null && cardLinkAccess.DataStructure == DataStructureType.CardLinkAccess)
                        {
                            result = cardLinkAccess.Serialize();
                        }
                        break;

                    case 2:
                        CardLinkAccess cardLinkAccessphone = Read<CardLinkAccess>(newContext, media);

                        if (cardLinkAccessphone != null && cardLinkAccessphone.DataStructure == DataStructureType.CardLinkAccessPhone)
                        {
                            result = cardLinkAccessphone.Serialize();
                        }
                        break;

                    case 3:
                        CardLinkTemporaryMaster cardLinkTemporaryMaster = Read<CardLinkTemporaryMaster>(newContext, media);

                        if (cardLinkTemporaryMaster != null && cardLinkTemporaryMaster.DataStructure == DataStructureType.CardLinkTemporaryMaster)
                        {
                            result = cardLinkTemporaryMaster.Serialize();
                        }
                        break;

                    case 4:
                        // Passpartou is read as a CardLinkService and accepted only with the
                        // Passpartou structure value.
                        CardLinkService cardLinkPasspartou = Read<CardLinkService>(newContext, media);

                        if (cardLinkPasspartou != null && cardLinkPasspartou.DataStructure == DataStructureType.CardLinkPasspartou)
                        {
                            result = cardLinkPasspartou.Serialize();
                        }
                        break;

                    case 16:
                        Identification identification = Read<Identification>(newContext, media);

                        if (identification != null)
                        {
                            result = identification.Serialize();
                        }
                        break;

                    case 32:
                        ActuatorStatus actuatorStatus = Read<ActuatorStatus>(newContext, media);

                        if (actuatorStatus != null)
                        {
                            result = actuatorStatus.Serialize();
                        }
                        break;

                    // Type 48 always returns null and sets message -9.
                    case 48:
                        // Type 48 sends nothing to the reader.
                        LastMessage = new ReaderControllerMessage(-9, "Not implemented for Legic");
                        break;

                    case 64:
                        // Traceback items are joined in list order into one byte array. An empty
                        // list gives an empty array, not null.
                        List<TracebackItem> tracebackItems = Read<List<TracebackItem>>(newContext, media);

                        if (tracebackItems != null)
                        {
                            // Example: two items with two and three bytes give one five-byte
                            // array, the first item's bytes first.
                            List<byte> binary = new List<byte>();
                            foreach (TracebackItem item in tracebackItems)
                            {
                                binary.AddRange(item.BinaryData);
                            }
                            result = binary.ToArray();
                        }
                        break;

                    case 160: // A0
                    {
                        // ReadBiometricCbm is called directly, not through Read<Biometric>, so the
                        // stored bytes come back without parsing.
                        List<byte> biometricCbm = ReadBiometricCbm(media, new List<byte>(stamp), offset);

                        if (biometricCbm != null)
                        {
                            result = biometricCbm.ToArray();
                        }
                        else
                        {
                            // This replaces the -10 or -7 message set inside ReadBiometricCbm with
                            // -1.
                            Instance.LastMessage = new ReaderControllerMessage(-1, "Invalid Biometric datastructure.");
                        }
                        break;
                    }

                    default:
                        // Example: type 255 or any other number not listed returns raw segment
                        // data through Read<byte[]>.
                        result = Read<byte[]>(newContext, media);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                }
            }

            // Exceptions are only logged, so the caller sees null and must use GetLastError for
            // details.
            return result;
        }

        #endregion

        #region IReadSegmentFunctions Members

        public bool HasSegment<T>(Media media)
            where T : class 
        {
            // A null stamp lets the configuration lookup return the first CardLink segment of any
            // stamp.
            return HasSegment<T>(media, null);
        }

        /// <summary>
        /// Checks whether the segment for T exists. The CardLink types use the first CardLink
        /// segment in the configuration that matches the stamp; the typed variants also require the
        /// data to read back as that type. Other types look for any segment of their kind. Unlisted
        /// types return false.
        /// </summary>
        public bool HasSegment<T>(Media media, List<byte> stamp)
            where T : class
        {
            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
            }

            lock (CommunicationLock)
            {
                bool result = false;

                if (typeof(T) == typeof(CardLinkAccess))
                {
                    // FirstOrDefaultSegment can return null. Has then receives null and leaves the
                    // choice to the task.
                    BaseSegmentType          firstCardLinkSegmentInconfig = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(LegicCardConfiguration, stamp);
                    result = Has<CardLinkSegment>(media, firstCardLinkSegmentInconfig);

                    if (result)
                    {
                        // Reached only when Has returned true, which needs a loaded configuration.
                        result = ReadCardLinkAccess(media, firstCardLinkSegmentInconfig.StampData, null) != null;
                    }
                }
                else if (typeof(T) == typeof(CardLinkService))
                {
                    // The read-back uses the configured segment's stamp, not the caller's stamp,
                    // and no offset.
                    BaseSegmentType          firstCardLinkSegmentInconfig = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(LegicCardConfiguration, stamp);
                    result = Has<CardLinkSegment>(media, firstCardLinkSegmentInconfig);

                    if (result)
                    {
                        result = ReadCardLinkService(media, firstCardLinkSegmentInconfig.StampData, null) != null;
                    }
                }
                else if (typeof(T) == typeof(CardLinkTemporaryMaster))
                {
                    BaseSegmentType          firstCardLinkSegmentInconfig = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(LegicCardConfiguration, stamp);
                    result = Has<CardLinkSegment>(media, firstCardLinkSegmentInconfig);

                    if (result)
                    {
                        result = ReadCardLinkTemporaryMaster(media, firstCardLinkSegmentInconfig.StampData, null) != null;
                    }
                }
                else if (typeof(T) == typeof(CardLink))
                {
                    BaseSegmentType          firstCardLinkSegmentInconfig = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(LegicCardConfiguration, stamp);
                    // Plain CardLink stops at presence. With no read-back, it can be true where
                    // the typed checks are false.
                    result = Has<CardLinkSegment>(media, firstCardLinkSegmentInconfig);
                }
                else if (typeof(T) == typeof(Identification))
                {
                    // These kinds pass no segment. The stamp argument affects only the CardLink
                    // branches.
                    result = Has<IdentificationSegment>(media);
                }
                else if (typeof(T) == typeof(EDataIdentification))
                {
                    result = Has<EDataIdentificationSegment>(media);
                }
                else if (typeof(T) == typeof(CustomIdentification))
                {
                    result = Has<CustomIdentificationSegment>(media);
                }
                else if (typeof(T) == typeof(ActuatorStatus))
                {
                    result = Has<ActuatorStatusSegment>(media);
                }
                else if (typeof(T) == typeof(List<TracebackItem>))
                {
                    result = Has<TracebackSegment>(media);
                }
                else if (typeof(T) == typeof(LockerLock))
                {
                    result = Has<LockerLockSegment>(media);
                }
                else if (typeof(T) == typeof(FreeSelection))
                {
                    result = Has<FreeSelectionSegment>(media);
                }
                // Biometric and the configuration types are not listed, so asking for them returns
                // false.
                return result;
            }
        }

        public bool HasSegment<T>(ContextBase context, Media media)
            where T : class
        {
            // Same check as HasSegment<T>(media), with a null stamp.
            return HasSegment<T>(media);
        }

        public bool Has<T>(Media media)
            where T : BaseSegmentType, new()
        {
            return Has<T>(media, null);
        }

        /// <summary>
        /// A null segment lets the task pick by kind. Returns false without a configuration or when
        /// the job fails.
        /// </summary>
        public bool Has<T>(Media media, BaseSegmentType segment)
            where T : BaseSegmentType, new()
        {
            lock (CommunicationLock)
            {
                bool result = false;

                // Example: with no configuration loaded, every Has call returns false without a
                // job, so GetMedia's CID lookup finds nothing.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob             job  = BelreTixConnectionManager.Instance.CreateJob();
                    // A null segment here makes the task decide by segment kind alone.
                    HasSegmentTask<T> task = new HasSegmentTask<T>(media, LegicCardConfiguration, segment);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // A processed job returns whatever the task reports. Any other result stays
                    // false.
                    if (job.BatchResult == ProcessResult.Processed)
                    {
                        result = task.TaskResultValue;
                    }
                }
                return result;
            }
        }

        #endregion

        #region IAddMasterDataFunctions Members

        /// <summary>
        /// Succeeds when the master data was added or was already present on the reader.
        /// </summary>
        public bool AddMasterData(ContextBase context, Media media)
        {
            // The result stays false when the job is not processed.
            bool result = false;

            lock (CommunicationLock)
            {
                IJob     job  = BelreTixConnectionManager.Instance.CreateJob();
                AddMasterDataTask task = new AddMasterDataTask(media.SelectedTransponder);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                if (task.BatchResult == ProcessResult.Processed)
                {
                    // Example: when the reader answers MasterDataPresent to a repeated add, the
                    // call still returns true.
                    result = task.TaskResultValue.AddMasterDataState == AddMasterDataState.OK || task.TaskResultValue.AddMasterDataState == AddMasterDataState.MasterDataPresent;
                }
            }
            return result;
        }

        /// <summary>
        /// Same request, but the result is ignored.
        /// </summary>
        public void AddMasterData(Media media)
        {
            // Fire and forget. The task result is not read, so failures do not reach the caller.
            lock (CommunicationLock)
            {
                IJob     job  = BelreTixConnectionManager.Instance.CreateJob();
                AddMasterDataTask task = new AddMasterDataTask(media.SelectedTransponder);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);
            }
        }

        #endregion

        #region IDeleteAllMasterDataFunctions Members

        public void DeleteAllMasterData()
        {
            lock (CommunicationLock)
            {
                // Removes all master data on the reader. The task result is not read.
                IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                DeleteAllMasterDataTask task = new DeleteAllMasterDataTask();
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);
            }
        }

        #endregion

        #region IDeleteLaunchDataFunctions Members

        public void DeleteLaunchData(int index)
        {
            lock (CommunicationLock)
            {
                IJob                                    job  = BelreTixConnectionManager.Instance.CreateJob();
                // A command object is added directly as a task. The index goes through unchanged.
                DeleteLaunchDataCommand task = new DeleteLaunchDataCommand(index);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);
            }
        }

        public void DeleteLaunchData(ContextBase context, int index)
        {
            DeleteLaunchData(index);
        }

        #endregion

        /// <summary>
        /// Same pattern as DeleteLaunchData, acting on master data.
        /// </summary>
        public void DeleteMasterData(int index)
        {
            lock (CommunicationLock)
            {
                IJob                                    job  = BelreTixConnectionManager.Instance.CreateJob();
                DeleteMasterDataCommand task = new DeleteMasterDataCommand(index);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);
            }
        }

        #region IDeleteAllLaunchDataFunctions Members

        public void DeleteAllLaunchData()
        {
            lock (CommunicationLock)
            {
                IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                // No result is read, so the caller cannot tell whether anything was deleted.
                DeleteAllLaunchDataTask task = new DeleteAllLaunchDataTask();
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);
            }
        }

        #endregion

        #region IHasMasterDataFunctions Members

        /// <summary>
        /// A null stamp returns false without asking the reader. A failed task also returns false.
        /// </summary>
        public bool HasMasterData(List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                // The null check is inside the lock, so even a call that returns false at once
                // waits for the lock.
                if (stamp != null)
                {
                    bool     result = false;
                    IJob     job    = BelreTixConnectionManager.Instance.CreateJob();
                    HasMasterDataTask task   = new HasMasterDataTask(stamp);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (task.BatchResult == ProcessResult.Processed)
                    {
                        result = task.TaskResultValue;
                    }
                    return result;
                }
                return false;
            }
        }

        /// <summary>
        /// Repeats the body of the overload without a context instead of calling it.
        /// </summary>
        public bool HasMasterData(ContextBase context, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                if (stamp != null)
                {
                    bool     result = false;
                    IJob     job    = BelreTixConnectionManager.Instance.CreateJob();
                    HasMasterDataTask task   = new HasMasterDataTask(stamp);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (task.BatchResult == ProcessResult.Processed)
                    {
                        result = task.TaskResultValue;
                    }
                    return result;
                }
                return false;
            }
        }

        #endregion

        #region IGetMasterDataFunctions Members

        /// <summary>
        /// Returns null when the task was not processed. Callers must tell this apart from an empty
        /// list.
        /// </summary>
        public List<MasterDataAnswer> GetMasterData()
        {
            lock (CommunicationLock)
            {
                IJob                      job  = BelreTixConnectionManager.Instance.CreateJob();
                GetAllMasterDataTask task = new GetAllMasterDataTask();
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                // Null here means the job failed. An empty list means the reader reported no
                // entries.
                List<MasterDataAnswer> result = null;

                if (task.BatchResult == ProcessResult.Processed)
                {
                    // The task's list is returned as it is, so changes by the caller affect that
                    // object.
                    result = task.TaskResultValue;
                }
                return result;
            }
        }

        public List<MasterDataAnswer> GetMasterData(ContextBase context)
        {
            return GetMasterData();
        }

        #endregion

        #region IHasLaunchDataFunctions Members

        /// <summary>
        /// A null stamp or a failed task gives false.
        /// </summary>
        public bool HasLaunchData(List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                if (stamp != null)
                {
                    bool          result = false;
                    IJob          job    = BelreTixConnectionManager.Instance.CreateJob();
                    HasLaunchDataTask task   = new HasLaunchDataTask(stamp);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (task.BatchResult == ProcessResult.Processed)
                    {
                        result = task.TaskResultValue;
                    }
                    return result;
                }
                return false;
            }
        }

        public bool HasLaunchData(ContextBase context, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                if (stamp != null)
                {
                    bool          result = false;
                    IJob          job    = BelreTixConnectionManager.Instance.CreateJob();
                    HasLaunchDataTask task   = new HasLaunchDataTask(stamp);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    if (task.BatchResult == ProcessResult.Processed)
                    {
                        result = task.TaskResultValue;
                    }
                    return result;
                }
                return false;
            }
        }

        #endregion

        #region IGetLaunchDataFunctions Members

        /// <summary>
        /// Returns null when the task was not processed. ReadSystemAutorisationMedia iterates this
        /// result directly.
        /// </summary>
        public List<LaunchDataAnswer> GetLaunchData()
        {
            lock (CommunicationLock)
            {
                IJob                       job  = BelreTixConnectionManager.Instance.CreateJob();
                GetAllLaunchDataTask task = new GetAllLaunchDataTask();
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                // Null on failure. Callers that iterate the result directly must handle that case.
                List<LaunchDataAnswer> result = null;

                if (task.BatchResult == ProcessResult.Processed)
                {
                    result = task.TaskResultValue;
                }
                return result;
            }
        }

        public List<LaunchDataAnswer> GetLaunchData(ContextBase context)
        {
            return GetLaunchData();
        }

        #endregion

        #region ICreateScC1Functions Members

        /// <summary>
        /// On media with several transponders, the Legic 1k transponder gets the ScC1 data and
        /// every other transponder gets an IAM segment with the same stamp, all in one job. Only
        /// the ScC1 task result is checked. Without a Legic 1k transponder nothing happens. Null
        /// media is ignored.
        /// </summary>
        public void CreateScC1(Media media, LegicCardConfiguration configuration, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                // Null media ends the call silently. No exception is thrown.
                if (media != null)
                {
                    // A single transponder gets the ScC1 data directly, whatever its technology.
                    if (media.Count > 1)
                    {
                        // Selection is by technology, not by media.SelectedTransponder.
                        Transponder selectedTransponder = media.FirstOrDefault(txp => txp.Technology == MediaTechnology.Legic1k);

                        if (selectedTransponder != null)
                        {
                            IJob            job                     = BelreTixConnectionManager.Instance.CreateJob();
                            CreateScC1Task createScC1Task = new CreateScC1Task(selectedTransponder, configuration, stamp);
                            job.AddTask(createScC1Task);

                            // The comparison is by reference, so only the chosen Legic 1k object
                            // is skipped.
                            foreach (Transponder transponder in media)
                            {
                                if (transponder != selectedTransponder)
                                {
                                    // Each extra transponder gets its own segment object, built
                                    // with the stamp passed in.
                                    IamSegment            iamSegment = new IamSegment { IsOrganisationLevelEnabled = true, FunctionLevel = 1, StampData = stamp };
                                    AddSegmentTask addSegment = new AddSegmentTask(transponder, iamSegment);

                                    job.AddTask(addSegment);
                                }
                            }

                            job.ExecuteSynchronized(BelreTixConnection.Timeout);

                            if (job.BatchResult != ProcessResult.Processed || !createScC1Task.TaskResultValue)
                            {
                                throw new Exception();
                            }
                        }
                    }
                    else
                    {
                        // The single-transponder path adds no IAM segment.
                        IJob            job           = BelreTixConnectionManager.Instance.CreateJob();
                        CreateScC1Task task = new CreateScC1Task(media.SelectedTransponder, configuration, stamp);
                        job.AddTask(task);
                        job.ExecuteSynchronized(BelreTixConnection.Timeout);

                        if (job.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
                        {
                            throw new Exception();
                        }
                    }
                }
            }
        }

        #endregion

        #region ICreateScC2Functions Members

        /// <summary>
        /// As for ScC1, but the other transponders get a SAM segment with function level 63 and a
        /// launch-data length equal to the stamp length. stamp must not be null here.
        /// </summary>
        public void CreateScC2(Media media, LegicCardConfiguration configuration, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                if (media != null)
                {
                    // The multi-transponder path mirrors CreateScC1, using a SAM segment instead
                    // of an IAM segment.
                    if (media.Count > 1)
                    {
                        Transponder selectedTransponder = media.FirstOrDefault(txp => txp.Technology == MediaTechnology.Legic1k);

                        if (selectedTransponder != null)
                        {
                            IJob            job                     = BelreTixConnectionManager.Instance.CreateJob();
                            CreateScC2Task createScC2Task = new CreateScC2Task(selectedTransponder, configuration, stamp);
                            job.AddTask(createScC2Task);

                            foreach (Transponder transponder in media)
                            {
                                if (transponder != selectedTransponder)
                                {
                                    // Example: a two-byte stamp gives LauchDataLength 2.
                                    SamSegment            samSegment = new SamSegment
                                    {
                                        IsOrganisationLevelEnabled = true,
                                        FunctionLevel = 63,
                                        StampData = stamp,
                                        LauchDataLength = stamp.Count,
                                        ExtendedWritePermissionStartAddress = new byte[] { 0x00, 0x0D },
                                        ExtendedWritePermissionStartAddressMIM = new byte[] { 0x00, 0x0D },
                                        IsAutomaticShadowMemoryForExtendedWritePermissionEnabled = false,
                                        ExtendedWritePermissionMode = ExtendedWritePermissionMode.Part
                                    };
                                    // Each SAM segment is queued after the ScC2 task in the same
                                    // job.
                                    AddSegmentTask addSegment = new AddSegmentTask(transponder, samSegment);

                                    job.AddTask(addSegment);
                                }
                            }

                            job.ExecuteSynchronized(BelreTixConnection.Timeout);

                            if (job.BatchResult != ProcessResult.Processed || !createScC2Task.TaskResultValue)
                            {
                                throw new Exception();
                            }
                        }
                    }
                    else
                    {
                        // As in CreateScC1, a lone transponder receives the ScC2 data without a
                        // SAM segment.
                        IJob            job           = BelreTixConnectionManager.Instance.CreateJob();
                        CreateScC2Task task = new CreateScC2Task(media.SelectedTransponder, configuration, stamp);
                        job.AddTask(task);
                        job.ExecuteSynchronized(BelreTixConnection.Timeout);

                        if (job.BatchResult != ProcessResult.Processed || !task.TaskResultValue)
                        {
                            throw new Exception();
                        }
                    }
                }
            }
        }

        #endregion

        #region IBelreTixLegicSecuritySettingsFunctions Members
        /// <summary>
        /// Sends the full settings, keys included, to the reader. Only after the reader accepts
        /// them is a copy kept for card tasks, holding version, option and stamp of each key but
        /// not the key itself. If the reader rejects them, the previous copy stays in use.
        /// </summary>
        public LegicSecuritySettings LegicSecuritySettings
        {
            set
            {
                // The setter does not take CommunicationLock.
                IJob                          job  = BelreTixConnectionManager.Instance.CreateJob();
                SetParameterLegicSecuritySettingsTask task = new SetParameterLegicSecuritySettingsTask(value);
                job.AddTask(task);
                job.ExecuteSynchronized(BelreTixConnection.Timeout);

                // Example: if the reader answers anything but OK, the earlier stripped copy stays
                // and card tasks keep using it.
                if (task.BatchResult == ProcessResult.Processed && task.TaskResultValue == SetParameterState.OK)
                {
                    // Setting null sends null to the reader. If the reader accepts it, the
                    // stripped copy is cleared and card tasks get null settings.
                    if (value != null)
                    {
                        // A new object is built each time, so later changes to value do not reach
                        // the stored copy through this object itself.
                        LegicSecuritySettingsWithoutKeys          = new LegicSecuritySettings();
                        LegicSecuritySettingsWithoutKeys.Version  = value.Version;
                        LegicSecuritySettingsWithoutKeys.Settings = value.Settings;
                        // A SortedDictionary keeps the stripped entries ordered by their ushort
                        // key.
                        LegicSecuritySettingsWithoutKeys.Keys     = new SortedDictionary<ushort, KeyContainer>();

                        // value.Keys must not be null when value is set.
                        foreach (KeyValuePair<ushort, KeyContainer> keyValuePair in value.Keys)
                        {
                            LegicSecuritySettingsWithoutKeys.Keys.Add(
                                keyValuePair.Key,
                                new KeyContainer
                                {
                                    Version   = keyValuePair.Value.Version,
                                    KeyOption = keyValuePair.Value.KeyOption,
                                    Stamp     = keyValuePair.Value.Stamp
                                });
                        }
                    }
                    else
                    {
                        // From here on, card tasks receive null security settings.
                        LegicSecuritySettingsWithoutKeys = null;
                    }
                }
            }
        }
        #endregion

        #region IReaderConfiguration Members

        /// <summary>
        /// The configuration every segment read and write depends on; while it is null those
        /// operations do nothing.
        /// </summary>
        public LegicCardConfiguration LegicCardConfiguration { internal get; set; }

        /// <summary>
        /// Any configuration that is not a LegicCardConfiguration sets this to null.
        /// </summary>
        public CardConfiguration CardConfiguration
        {
            set
            {
                // Any other CardConfiguration type unloads the Legic configuration, which stops
                // the segment reads and writes.
                LegicCardConfiguration = value as LegicCardConfiguration;
            }
        }

        /// <summary>
        /// Tested bit by bit in ReadCID and Write. A technology whose flag is not set gets no CID
        /// read and no write unless a temporary master is supplied.
        /// </summary>
        public CommunicationTechnology LegicCommunicationTechnology { get; set; }

        #endregion

        #region IWriteLegicCardConfigurationFunctions Members

        /// <summary>
        /// Writes the given configuration to the card. The LegicCardConfiguration property is left
        /// unchanged.
        /// </summary>
        public void WriteLegicCardConfiguration(Media media, LegicCardConfiguration configuration, List<byte> stamp)
        {
            lock (CommunicationLock)
            {
                if (media != null)
                {
                    IJob                              job  = BelreTixConnectionManager.Instance.CreateJob();
                    WriteLegicCardConfigurationTask task = new WriteLegicCardConfigurationTask(media.SelectedTransponder, configuration, stamp);
                    job.AddTask(task);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // Only job.BatchResult is checked. The task's own value is not read.
                    if (job.BatchResult != ProcessResult.Processed)
                    {
                        throw new Exception("Error while writing LegicCardConfiguration");
                    }
                }
            }
        }

        #endregion

        #region IValidateFunctions Members

        public void DeValidateCardLink(ContextBase context, Media media)
        {
            DeValidateCardLink(media, null);
        }

        public void ValidateCardLink(ContextBase context, Media media)
        {
            // The cast to List<byte> picks the stamp overload over the CardLinkDateTime one.
            ValidateCardLink(media, (List<byte>) null);
        }

        public void ValidateCardLink(ContextBase context, Media media, CardLinkDateTime cardLinkDateTime)
        {
            ValidateCardLink(media, cardLinkDateTime, null);
        }

        /// <summary>
        /// De-validation writes CardLinkDateTime.MinDateTime as the validation time.
        /// </summary>
        public void DeValidateCardLink(Media media, List<byte> stamp)
        {
            ValidateCardLink(media, CardLinkDateTime.MinDateTime, stamp);
        }

        /// <summary>
        /// Validation stamps the current time.
        /// </summary>
        public void ValidateCardLink(Media media, List<byte> stamp)
        {
            ValidateCardLink(media, CardLinkDateTime.Now, stamp);
        }

        public void ValidateCardLink(Media media, CardLinkDateTime cardLinkDateTime, List<byte> stamp)
        {
            ValidateCardLink(media, cardLinkDateTime, stamp, null);
        }

        public void ValidateCardLink(Media media, CardLinkDateTime cardLinkDateTime, List<byte> stamp, uint? offset)
        {
            lock (CommunicationLock)
            {
                // Without a configuration nothing is validated and no exception is thrown.
                if (LegicCardConfiguration != null && LegicCardConfiguration.Segments != null)
                {
                    IJob                     job      = BelreTixConnectionManager.Instance.CreateJob();
                    ValidateCardLinkTask validTask = new ValidateCardLinkTask(media, LegicCardConfiguration, stamp, offset, cardLinkDateTime, LegicSecuritySettingsWithoutKeys);
                    job.AddTask(validTask);
                    job.ExecuteSynchronized(BelreTixConnection.Timeout);

                    // A processed job must return NoSegmentWrite; any other write state throws
                    // LegicMediaWriteException.
                    if (job.BatchResult != ProcessResult.Processed || validTask.TaskResultValue != WriteState.NoSegmentWrite)
                    {
                        // Example: a processed job that reports SegmentMismatch throws
                        // LegicMediaWriteException. An unprocessed job that reports NoSegmentWrite
                        // throws the plain exception.
                        if (validTask.TaskResultValue != WriteState.NoSegmentWrite)
                        {
                            throw new LegicMediaWriteException(validTask.TaskResultValue);
                        }
                        throw new Exception("Error while validating CardLink");
                    }
                }
            }
        }

        #endregion

        #region ICardConfiguration Members

        /// <summary>
        /// A public wrapper. On failure it leaves the -10 message.
        /// </summary>
        public LegicCardConfiguration ReadCardConfiguration(Media media)
        {
            return ReadLegicCardConfiguration(media);
        }

        /// <summary>
        /// Loads the configuration from the card on the reader, so that card must be presented.
        /// Returns -2 when none could be read; the previous configuration is replaced by null.
        /// </summary>
        public int SetLegicCardConfiguration()
        {
            Int32 result = 0;

            // Even a null result is assigned, so a failed read unloads the configuration and
            // segment operations stop until one is set again.
            LegicCardConfiguration = ReadCardConfiguration(GetMedia());

            if (LegicCardConfiguration == null)
            {
                result = -2;
            }

            return result;
        }

        /// <summary>
        /// Returns -2 for a missing file, XML that cannot be parsed, or a null result. If the file
        /// is missing, the previously loaded configuration is kept.
        /// </summary>
        public int SetLegicCardConfiguration(string filePath)
        {
            Int32 result = 0;

            try
            {
                if (File.Exists(filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(filePath);
                    // The parsed result is assigned directly. If the logic returns null, the
                    // previous configuration is replaced by null.
                    LegicCardConfiguration = CardConfigurationLogic.Instance.GetLegicCardConfigurationFromXmlDocument(doc);
                }
                else
                {
                    result = -2;
                }

                // Example: with the file missing and a configuration already loaded, the result
                // stays -2 and the old configuration is kept.
                if (LegicCardConfiguration == null)
                {
                    result = -2;
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                }
                // Load or parse failures end here. The configuration keeps whatever was assigned
                // before the exception.
                result = -2;
            }
            return result;
        }

        #endregion

        #region ILaunchingFunctions Members

        /// <summary>
        /// Raised through the event queue by OnLaunchingStateReceived during GetMedia.
        /// ReadSystemAutorisationMedia does not raise it.
        /// </summary>
        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// Presents a system authorisation card and maps the reader's launching result to a code: 0
        /// ok, -3 not connected, -4 no card, -11 no launch data, -12 security error, -17 memory
        /// full, -98 exception. For a one-master-one-application card with no launch event, -14
        /// means launch data matching the card stamp is already stored, -15 means all stored launch
        /// data is invalid, and -16 covers the rest. _LaunchingState is reset before and after.
        /// </summary>
        public int ReadSystemAutorisationMedia()
        {
            // -13 is the fallback for an unprocessed job or a launch state that was not
            // recognized.
            var result = -13;
            // Cleared so that a state left over from an earlier call cannot affect this one.
            _LaunchingState = null;

            try
            {
                if (BelreTixConnectionManager.Instance.IsConnected)
                {
                    lock (CommunicationLock)
                    {
                        Media                     media = null;
                        // A new task is used, so handlers from GetMedia are not attached to it.
                        GetMediaTask presentTask = new GetMediaTask();
                        // Uses OnLaunching, which only records the state, instead of the
                        // event-raising handler used by GetMedia.
                        presentTask.Launching -= OnLaunching;
                        presentTask.Launching += OnLaunching;

                        IJob job = BelreTixConnectionManager.Instance.CreateJob();
                        job.AddTask(presentTask);
                        // The same 20-second presence timeout as GetMedia.
                        job.ExecuteSynchronized(new TimeSpan(0, 0, 0, 20));

                        if (presentTask.BatchResult == ProcessResult.Processed)
                        {
                            media = presentTask.TaskResultValue;
                            if (media == null || media.Uid == null)
                            {
                                // An empty answer gives -4 whatever launch state was recorded.
                                result = -4;
                            }
                            else
                            {
                                // _LaunchingState comes from OnLaunching during the job above.
                                switch (_LaunchingState)
                                {
                                    case LaunchingState.NoLaunchData:
                                    {
                                        result = -11;
                                        break;
                                    }

                                    case LaunchingState.Ok:
                                    {
                                        result = 0;
                                        break;
                                    }

                                    case LaunchingState.SecurityError:
                                    {
                                        result = -12;
                                        break;
                                    }

                                    case LaunchingState.MemoryFull:
                                    {
                                        result = -17;
                                        break;
                                    }

                                    default:
                                    {
                                        result = -13;
                                        break;
                                    }
                                }

                                // Only the -13 fallback is refined further. The explicit launch
                                // states are returned as they are.
                                if (result == -13)
                                {
                                    // Other segment types keep -13.
                                    if (media.SegmentType == SegmentType.OneMasterOneApplication)
                                    {
                                        result = -16;
                                        // GetStamp reads segment 1 and does not take the lock.
                                        // GetLaunchData takes CommunicationLock again on this
                                        // thread.
                                        List<byte>      stamp = GetStamp(media);
                                        List<LaunchDataAnswer> launchData = GetLaunchData();
                                        var                       differentStampError = 0;

                                        // Example: three entries, none matching the stamp, two
                                        // invalid. The counter reaches 2, which is not 3, so -16
                                        // is returned. If all three are invalid, -15 is returned.
                                        // An empty list gives 0 equal to 0, so -15.
                                        foreach (LaunchDataAnswer answer in launchData)
                                        {
                                            // On a match the loop breaks before the matched entry
                                            // is counted, so the count test below cannot reach the
                                            // list size and -14 stays.
                                            if (answer.LaunchData.IsEqual(stamp))
                                            {
                                                result = -14;
                                                break;
                                            }

                                            if (!answer.IsLaunchDataValid)
                                            {
                                                differentStampError++;
                                            }
                                        }

                                        // The counter counts invalid entries, despite its name.
                                        if (launchData.Count == differentStampError)
                                        {
                                            result = -15;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            result = -13;
                        }
                    }
                }
                else
                {
                    // Not connected: no lock is taken and no job is created.
                    result = -3;
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                }
                // Any exception, including one from the stamp or launch-data calls, gives -98.
                result = -98;
            }
            // Reset again so the recorded state does not outlive this call.
            _LaunchingState = null;
            return result;
        }

        #endregion

        /// <summary>
        /// Serializes LastMessage as XML and optionally resets it. If serialization fails, the
        /// message's ToString text is returned.
        /// </summary>
        public string GetLastError(ContextBase context, bool clearError)
        {
            string result;
            try
            {
                // The serializer writes into this builder through the StringWriter below.
                StringBuilder stringBuilder = new StringBuilder();
                XmlSerializer serializer   = new XmlSerializer(typeof (ReaderControllerMessage));

                using (var stringWriter = new StringWriter(stringBuilder))
                {
                    serializer.Serialize(stringWriter, LastMessage);
                }

                XmlDocument document = new XmlDocument();
                // Reparsing through XmlDocument drops the serializer's whitespace layout, so
                // OuterXml comes back on one line.
                document.LoadXml(stringBuilder.ToString());
                result = document.OuterXml;
            }
            catch
            {
                // The fallback gives text instead of XML, so callers cannot always parse the
                // result.
                result = LastMessage.ToString();
            }

            // Clearing happens after the text is built, so the returned string still holds the old
            // message.
            if (clearError)
            {
                LastMessage = new ReaderControllerMessage();
            }
            return result;
        }

        #region IReaderControllerFunctions Members

        /// <summary>
        /// The getter is internal, so outside code reads the message through GetLastError.
        /// </summary>
        public ReaderControllerMessage LastMessage { internal get; set; }

        #endregion

        #region ISiteKeyFunctions Members

        /// <summary>
        /// All five site-key calls throw NotSupportedException.
        /// </summary>
        public byte[] ReadSpecifiedSiteKeyPacket(ContextBase context, Media media, int index)
        {
            throw new NotSupportedException();
        }

        public byte[] ReadSiteKeyPacket(ContextBase context, Media media, int index)
        {
            throw new NotSupportedException();
        }

        public void CreateProgrammingMaster(ContextBase context, Media media, Dictionary<int, byte[]> siteKeyPackets, Dictionary<int, byte[]> siteKeyFingerPrints, UID parentUid)
        {
            throw new NotSupportedException();
        }

        public void CreateKca(ContextBase context, Media media)
        {
            throw new NotSupportedException();
        }

        public void SetSiteKeyPacket(ContextBase context, int index, byte[] specifiedEncryptedSiteKeyPacket)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Set when a memory-full launching event is queued. OnPolling clears it when the reported
        /// media changes.
        /// </summary>
        private bool LaunchMemoryFullAlreadyNotified { get; set; }

        #region Methods

        /// <summary>
        /// Starts polling while connected with at least one subscriber; otherwise stops it. Called
        /// by the alternative-mode accessors.
        /// </summary>
        internal void UpdateNotifications()
        {
            // Uses the same lock as the MediaChanged accessors, so subscription changes and poller
            // decisions do not interleave.
            lock (_MediaChangedLock)
            {
                // Start is called only when not already polling.
                if (BelreTixConnectionManager.Instance.IsConnected && MediaChangedInternal != null)
                {
                    if (!_Poller.IsPolling)
                    {
                        _Poller.Start();
                    }
                }
                else
                {
                    // Stop is called only when not already stopping. It also runs on disconnect
                    // with subscribers still attached.
                    if (!_Poller.IsStopping)
                    {
                        _Poller.Stop();
                    }
                }
            }
        }

        #endregion

        #region personal properties

        /// <summary>
        /// Static, so it persists with the type. GetMedia sets it to the new card's UID and clears
        /// it on an empty poll.
        /// </summary>
        internal static UID CheckedMediaUid { get; set; }

        /// <summary>
        /// Assigned once in the constructor and never replaced, so every lock in the class uses the
        /// same object.
        /// </summary>
        private object CommunicationLock { get; set; }

        /// <summary>
        /// Backing delegate for the MediaChanged event. Null means no subscribers.
        /// </summary>
        private EventHandler<MediaChangedEventArgs> MediaChangedInternal {get; set;}

        /// <summary>
        /// Passed to the segment read, write and validate tasks.
        /// </summary>
        private LegicSecuritySettings LegicSecuritySettingsWithoutKeys { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Runs on the polling thread. Raises MediaChanged only when GetMedia returns a different
        /// object. A card left on the reader returns the cached instance and raises nothing, and
        /// removal yields null once. The guard keeps re-entry out.
        /// </summary>
        private void OnPolling()
        {
            // The stop request does not return early, so this tick may still poll and queue an
            // event.
            if (MediaChangedInternal == null)
            {
                // Stop is requested, but this tick still finishes.
                _Poller.Stop();
            }

            // Not connected: the tick does nothing, and the cached media stays for later
            // comparison.
            if (BelreTixConnectionManager.Instance.IsConnected)
            {
                // Taking the lock here keeps the guard check and the GetMedia call together.
                // GetMedia takes the same lock again.
                lock (CommunicationLock)
                {
                    if (!_IsPollingGetMedia)
                    {
                        _IsPollingGetMedia = true;
                        // When GetMedia fails it returns null and resets the guard itself, so the
                        // flag is not left set.
                        Media media = GetMedia();
                        _IsPollingGetMedia = false;

                        // Example: card A stays on the reader, so the cached A comes back each
                        // tick with the same reference and no event. Removing it gives null, which
                        // differs from A, so one event is raised. The next tick compares null with
                        // null.
                        if (media != _CachedEventMedia)
                        {
                            // A new or removed card allows the next memory-full launching event
                            // again.
                            LaunchMemoryFullAlreadyNotified = false;
                            // Updated even when there is no handler, so a later subscriber sees
                            // events only for later changes.
                            _CachedEventMedia = media;

                            if (MediaChangedInternal != null)
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), msg: "B-Net 91 07 - polling for media");
                                }

                                // The args capture media and _Context as they are at this moment.
                                _EventQueue.Enqueue(MediaChangedInternal, this, new MediaChangedEventArgs(media, _Context));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filled by OnLaunching during ReadSystemAutorisationMedia and null outside it.
        /// </summary>
        private LaunchingState? _LaunchingState;

        /// <summary>
        /// Copies the four known states into _LaunchingState. Any other state sets null, so
        /// ReadSystemAutorisationMedia falls back to -13.
        /// </summary>
        private void OnLaunching(object sender, LaunchingEventArgs e)
        {
            switch (e.LaunchingState)
            {
                case LaunchingState.NoLaunchData:
                {
                    _LaunchingState = LaunchingState.NoLaunchData;
                    break;
                }

                case LaunchingState.Ok:
                {
                    _LaunchingState = LaunchingState.Ok;
                    break;
                }

                case LaunchingState.SecurityError:
                {
                    _LaunchingState = LaunchingState.SecurityError;
                    break;
                }

                case LaunchingState.MemoryFull:
                {
                    _LaunchingState = LaunchingState.MemoryFull;
                    break;
                }

                default:
                {
                    _LaunchingState = null;
                    break;
                }
            }

            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), msg: e.LaunchingState.ToString());
            }
        }

        /// <summary>
        /// Forwards launching events. Memory full is forwarded once per media change, and only
        /// while no card is cached.
        /// </summary>
        private void OnLaunchingStateReceived(object sender, LaunchingEventArgs e)
        {
            // States other than the four listed are only logged.
            switch (e.LaunchingState)
            {
                case LaunchingState.NoLaunchData:
                case LaunchingState.Ok:
                case LaunchingState.SecurityError:
                {
                    if (Launching != null)
                    {
                        _EventQueue.Enqueue(Launching, this, e);
                    }

                    break;
                }

                case LaunchingState.MemoryFull:
                {
                    // Example: the flag is false and no card is cached. The first memory-full
                    // event is queued and the flag is set. Later memory-full events are dropped
                    // until OnPolling sees a media change.
                    if (!LaunchMemoryFullAlreadyNotified && _CachedMedia == null)
                    {
                        if (Launching != null)
                        {
                            // The flag is set only when a listener exists, so with no subscriber
                            // later memory-full events are still eligible.
                            LaunchMemoryFullAlreadyNotified = true;
                            _EventQueue.Enqueue(Launching, this, e);
                        }
                    }

                    break;
                }
            }

            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), msg: e.LaunchingState.ToString());
            }
        }

        #endregion

        #region ICommonReaderFunctions Members

        /// <summary>
        /// In alternative mode subscription goes through UpdateNotifications. Otherwise the poller
        /// is started only if connected, so a handler added while disconnected is still not stored.
        /// Removing and re-adding stops the same handler from being added twice.
        /// </summary>
        public event EventHandler<MediaChangedEventArgs> MediaChanged
        {
            add
            {
                if (Symelor.Shared.Diagnostics.Logger.IsOn)
                {
                    Symelor.Shared.Diagnostics.Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }

                // In alternative mode the handler is stored even while disconnected.
                // UpdateNotifications then decides about polling.
                if (BelreTixConnectionManager.IsInAlternativeMode)
                {
                    lock (_MediaChangedLock)
                    {
                        // Removing first prevents a duplicate entry if the same handler is added
                        // twice.
                        MediaChangedInternal -= value;
                        MediaChangedInternal += value;
                    }
                    // Called outside the lock. It takes the lock again itself.
                    UpdateNotifications();
                }
                else
                {
                    lock (_MediaChangedLock)
                    {
                        // While disconnected the handler is dropped without an error.
                        if (BelreTixConnectionManager.Instance.IsConnected)
                        {
                            // isNotified is true for the first handler. The poller then starts
                            // even if it reports that it is already polling.
                            bool isNotified = MediaChangedInternal == null;
                            MediaChangedInternal -= value;
                            MediaChangedInternal += value;
                            if (isNotified || !_Poller.IsPolling)
                            {
                                _Poller.Start();
                            }
                        }
                    }
                }
            }

            remove
            {

                if (Symelor.Shared.Diagnostics.Logger.IsOn)
                {
                    Symelor.Shared.Diagnostics.Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }

                // Alternative mode defers the stop decision to UpdateNotifications.
                if (BelreTixConnectionManager.IsInAlternativeMode)
                {
                    lock (_MediaChangedLock)
                    {
                        MediaChangedInternal -= value;
                    }
                    // Stops polling when no handler is left or the connection is down.
                    UpdateNotifications();
                }
                else
                {
                    lock (_MediaChangedLock)
                    {
                        // Removing a handler that was never added leaves the delegate unchanged.
                        MediaChangedInternal -= value;

                        // The last handler removed stops polling.
                        if (MediaChangedInternal == null)
                        {
                            _Poller.Stop();
                        }
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Lazily creates the single instance under a lock.
        /// </summary>
        public static BelreTixController Instance
        {
            get
            {
                if (Symelor.Shared.Diagnostics.Logger.IsOn)
                {
                    Symelor.Shared.Diagnostics.Logger.Log(System.Reflection.MethodBase.GetCurrentMethod());
                }

                // The lock is taken on every access, not only on first creation.
                lock (_InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new BelreTixController();
                    }
                }
                // Returned outside the lock. Once set, the field is never changed in this code.
                return _Instance;
            }
        }

        #endregion

        #region IGetBelreTixSystemVersionsFunctions Members

        /// <summary>
        /// Returns null without a connection or version information.
        /// </summary>
        public string BelreTixSoftwareVersion
        {
            get 
            {
                // Connection and SystemVersions are fetched again on each access, so the text
                // follows the current connection.
                if (BelreTixConnectionManager.Instance.Connection != null && BelreTixConnectionManager.Instance.Connection.SystemVersions != null)
                {
                    return BelreTixConnectionManager.Instance.Connection.SystemVersions.SoftwareVersion.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Same null checks as the software version. It returns null without a connection.
        /// </summary>
        public string HardwareVersion
        {
            get 
            { 
                if (BelreTixConnectionManager.Instance.Connection != null && BelreTixConnectionManager.Instance.Connection.SystemVersions != null)
                {
                    return BelreTixConnectionManager.Instance.Connection.SystemVersions.HardwareVersion.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Example: with no connection made yet, this returns null rather than an empty string.
        /// </summary>
        public string BootloaderVersion
        {
            get 
            {
                if (BelreTixConnectionManager.Instance.Connection != null && BelreTixConnectionManager.Instance.Connection.SystemVersions != null)
                {
                    return BelreTixConnectionManager.Instance.Connection.SystemVersions.BootloaderVersion.ToString();
                }
                return null;
            }
        }

        #endregion
    }
}
