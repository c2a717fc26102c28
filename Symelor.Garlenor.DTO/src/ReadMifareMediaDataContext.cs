/*
 * Read context adding a key index and a nullable DESFire file id to ContextBase; a null file id
 * means none was set.
 */
using Symelor.Garlenor.DTO.Enumerations;
using System;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class ReadMifareMediaDataContext:ContextBase
    {

        #region Fields

        private UInt16? _DesFireFileId;
        private ApplyingKeyType _SiteKeyIndex;
        #endregion


        #region Properties

        public ApplyingKeyType SiteKeyIndex { get => _SiteKeyIndex; set => _SiteKeyIndex = value; }
        public UInt16? DesFireFileId { get =>_DesFireFileId; set => _DesFireFileId=value; }

        #endregion

    }
}
