/*
 * Adds a content source to a start/length range: a DataSource selection plus a list of manually
 * entered bytes, both plain stored values.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class CustomIdentificationSnippet : CustomIdentificationSnippetBase
    {
        private DataSource _DataSource;
        public DataSource DataSource
        {
            get
            {
                return _DataSource;
            }
            set
            {
                _DataSource = value;
            }
        }
        
        /// <summary>
        /// Null until assigned; nothing ties its count to the inherited Length.
        /// </summary>
        private List<Byte> _ManualData;
        public List<Byte> ManualData
        {
            get
            {
                return _ManualData;
            }
            set
            {
                _ManualData = value;
            }
        }
        
    }
}
