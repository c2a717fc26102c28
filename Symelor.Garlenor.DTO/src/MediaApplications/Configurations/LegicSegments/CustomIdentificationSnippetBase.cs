/*
 * Describes a range by Start and Length as unsigned 32-bit values. CustomIdentificationSegment
 * uses it bare for index lists and through CustomIdentificationSnippet for data snippets. Nothing
 * here relates the two values.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments
{
    [Serializable]
    public class CustomIdentificationSnippetBase
    {
        private UInt32 _Start;
        public UInt32 Start
        {
            get
            {
                return _Start;
            }
            set
            {
                _Start = value;
            }
        }
        
        
        private UInt32 _Length;
        public UInt32 Length
        {
            get
            {
                return _Length;
            }
            set
            {
                _Length = value;
            }
        }
        
    }
}
