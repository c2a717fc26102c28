/*
 * Holds a fingerprint as a byte list; the constructor leaves it null.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO
{
    public class SiteKeyFingerprintAnswer
    {
        public List<byte> FingerPrint { get; set; }
        public SiteKeyFingerprintAnswer()
        {


        }
    }
}
