/*
 * Models a media as a list of transponders, with one of them marked as selected. Every per-media
 * property (UID, technology, type, flags, CID) reads from and writes to the selected transponder.
 * When nothing is selected, getters return null, Undefined, default_segment or false, and setters
 * do nothing. Reading the selection picks the first transponder if none was chosen yet, so reading
 * any of these properties can fix the selection as a side effect. The copy constructor and
 * HasSameUids compare and rebuild media transponder by transponder.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Enumerations;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class Media : List<Transponder>
    {
        private Transponder _SelectedTransponder;

        /// <summary>
        /// A transponder list of one transponder per sector.
        /// 
        /// The selected transponder indicates, which transponder should be written if necessary, default of virgin media
        /// </summary>
        public Transponder SelectedTransponder
        {
            get
            {
                // Lazy default: the first transponder becomes the selection once it is read while
                // nothing is selected.
                if ((_SelectedTransponder == null) && (Count > 0))
                {
                    _SelectedTransponder = this[0];
                }
                return _SelectedTransponder;
            }
            set
            {
                // On an empty media with no selection, the value is added first, so the Contains
                // check below passes and it becomes the only and selected transponder.
                if ((_SelectedTransponder == null) && (Count == 0))
                {
                    Add(value);
                }
                // Otherwise the value must already be in the list, as List.Contains judges it; a
                // foreign transponder throws NotSupportedException.
                if (Contains(value))
                {
                    _SelectedTransponder = value;
                }
                else
                {
                    throw new NotSupportedException("Transponder must be from this media!");
                }
            }
        }

        public UID Uid
        {
            get
            {
                // Goes through the SelectedTransponder getter, so this read can select the first
                // transponder.
                return ((SelectedTransponder != null) ? SelectedTransponder.Uid : null);
            }
            set
            {
                // Writes are dropped silently when there is no transponder to select.
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.Uid = value;
                }
            }
        }

        public MediaTechnology Technology
        {
            get
            {
                return ((SelectedTransponder != null) ? SelectedTransponder.Technology : MediaTechnology.Undefined);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.Technology = value;
                }
            }
        }

        public MediaType Type
        {
            get
            {
                return ((SelectedTransponder != null) ? SelectedTransponder.Type : MediaType.Undefined);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.Type = value;
                }
            }
        }

        public SegmentType SegmentType
        {
            get
            {
                return ((SelectedTransponder != null) ? SelectedTransponder.SegmentType : SegmentType.default_segment);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.SegmentType = value;
                }
            }
        }

        public bool IsServiceMedia
        {
            get
            {
                // The && short-circuits, so a media without a selected transponder reports false
                // instead of throwing.
                return ((SelectedTransponder != null) && SelectedTransponder.IsServiceMedia);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.IsServiceMedia = value;
                }
            }
        }

        public bool HasBoxLockServiceBlock
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.HasBoxLockServiceBlock);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.HasBoxLockServiceBlock = value;
                }
            }
        }

        public bool IsThirdParty
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.IsThirdParty);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.IsThirdParty = value;
                }
            }
        }

        public bool IsTemporaryMaster
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.IsTemporaryMaster);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.IsTemporaryMaster = value;
                }
            }
        }

        public bool HasKca
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.HasKca);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.HasKca = value;
                }
            }
        }

        public bool HasKta2
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.HasKta2);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.HasKta2 = value;
                }
            }
        }

        public CID CID
        {
            get
            {
        		return ((SelectedTransponder != null) ? SelectedTransponder.CID : null);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.CID = value;
                }
            }
        }

        public bool HasUserKeys
        {
            get
            {
                return ((SelectedTransponder != null) && SelectedTransponder.HasUserKeys);
            }
            set
            {
                if (SelectedTransponder != null)
                {
                    SelectedTransponder.HasUserKeys = value;
                }
            }
        }

        public Media()
            : base()
        {
        }

        /// <summary>
        /// Builds a copy with a new Transponder for each source element, keeping the source order.
        /// Reading sourceMedia.SelectedTransponder can set the source's selection to its first
        /// element. So a source with no explicit selection yields a copy whose first transponder is
        /// selected.
        /// </summary>
        public Media(Media sourceMedia)
        {
            foreach (var t in sourceMedia)
            {
            	var transponder = new Transponder(t);
                this.Add(transponder);
                if (sourceMedia.SelectedTransponder == t)
                {
                    // The copy was added just before, so the Contains check in the setter passes.
                    this.SelectedTransponder = transponder;
                }
            }
        }

        public static bool HasSameUids(Media media1, Media media2)
        {
            // Media that are null or of different sizes never match.
            if ((media1 == null) || (media2 == null) || (media1.Count != media2.Count))
            {
                return false;
            }

            // UIDs are compared position by position, so order matters. For example, [A, B]
            // against [B, A] gives false, and two empty media give true.
            for (var i=0; i<media1.Count; i++)
            {
                // A pair whose UIDs are both null counts as equal. If only one of the pair is
                // null, or the != operator reports a difference, the result is false.
                if ((media1[i].Uid != null) || (media2[i].Uid != null))
                {
                    if ((media1[i].Uid == null) || (media2[i].Uid == null) || (media1[i].Uid != media2[i].Uid))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
