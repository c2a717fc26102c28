/*
 * Describes one transponder: its UID, technology, media and segment types, an optional CID, and a
 * set of boolean feature flags. The three enum properties reject undefined values in their
 * setters, while all other properties store whatever they are given. The copy constructor writes
 * the backing fields directly, so it bypasses those setter checks.
 */
using Symelor.Garlenor.Common.Enumerations;
using System;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// This class represents a complete transponder.
    /// </summary>
    [Serializable]
    public class Transponder
    {
        #region Fields

        private UID _Uid;
        private MediaTechnology _Technology;
        private MediaType _Type;
        private SegmentType _SegmentType;
        private bool _IsServiceMedia;
        private bool _HasBoxLockServiceBlock;
        private CID _CID;
        private bool _IsTemporaryMaster;
        private bool _HasKca;
        private bool _HasKta2;
        private bool _IsThirdParty;
        private bool _HasUserKeys;
        private bool _HasRandomUid;

        #endregion
        
        #region Properties

        public UID Uid { get => _Uid; set => _Uid = value; }

        public MediaTechnology Technology
        {
            get => _Technology;
            set
            {
                // Enum.IsDefined fails for any integer cast to the enum that matches no named
                // member, e.g. (MediaTechnology)999. The exception carries no parameter name.
                if (!Enum.IsDefined(typeof(MediaTechnology), value))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _Technology = value;
            }
        }

        public MediaType Type
        {
            get => _Type;
            set
            {
                if (!Enum.IsDefined(typeof(MediaType), value))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _Type = value;
            }
        }

        public SegmentType SegmentType
        {
            get => _SegmentType; set
            {
                if (!Enum.IsDefined(typeof(SegmentType), value))
                {
                    throw new ArgumentOutOfRangeException();
                }
                _SegmentType = value;
            }
        }

        public bool IsServiceMedia { get => _IsServiceMedia; set => _IsServiceMedia = value; }
        public bool HasBoxLockServiceBlock { get => _HasBoxLockServiceBlock; set => _HasBoxLockServiceBlock = value; }
        public bool IsThirdParty { get => _IsThirdParty; set => _IsThirdParty = value; }
        public bool IsTemporaryMaster { get => _IsTemporaryMaster; set => _IsTemporaryMaster = value; }
        public bool HasKca { get => _HasKca; set => _HasKca = value; }
        public bool HasKta2 { get => _HasKta2; set => _HasKta2 = value; }
        public CID CID { get => _CID; set => _CID = value; }
        public bool HasUserKeys { get => _HasUserKeys; set => _HasUserKeys = value; }
        public bool HasRandomUid { get => _HasRandomUid; set => _HasRandomUid = value; }

        #endregion

        #region constructors

        /// <summary>
        /// Fields keep their defaults here; the enum fields hold 0 without passing through the
        /// setter checks.
        /// </summary>
        public Transponder()
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="sourceTransponder">The source transponder.</param>
        public Transponder(Transponder sourceTransponder)
        {
            // Shallow copy: Uid and CID are class instances, so both transponders share the same
            // objects afterwards. A null source throws NullReferenceException on this first read.
            this._Uid = sourceTransponder.Uid;
            this._Technology = sourceTransponder.Technology;
            this._Type = sourceTransponder.Type;
            this._SegmentType = sourceTransponder.SegmentType;
            this._IsServiceMedia = sourceTransponder.IsServiceMedia;
            this._HasBoxLockServiceBlock = sourceTransponder.HasBoxLockServiceBlock;
            this._CID = sourceTransponder.CID;
            this._IsTemporaryMaster = sourceTransponder.IsTemporaryMaster;
            this._HasKca = sourceTransponder.HasKca;
            this._HasKta2 = sourceTransponder.HasKta2;
            this._IsThirdParty = sourceTransponder.IsThirdParty;
            this._HasUserKeys = sourceTransponder.HasUserKeys;
            this._HasRandomUid = sourceTransponder.HasRandomUid;
        }
        #endregion
    }
}
