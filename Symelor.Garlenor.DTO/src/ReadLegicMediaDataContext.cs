/*
 * Read context adding an optional stamp and a nullable offset to the connection and compatibility
 * data from ContextBase.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class ReadLegicMediaDataContext: ContextBase
    {
       #region Fields

        private List<byte> _Stamp;
        private UInt32? _Offset;

        #endregion

        #region Properties

        public List<byte> Stamp { get=>_Stamp; set=>_Stamp=value; }
        public UInt32? Offset { get=>_Offset; set=>_Offset=value; }
        
        #endregion

        #region Constructor

        #endregion
    }
}
