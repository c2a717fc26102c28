/*
 * Holds the outcome of comparing two security cards: the result for the site key and for the site
 * configuration, plus each card's read-only key and configuration name.
 */
using System;
using Symelor.Garlenor.Common.Enumerations;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class SecurityCardCompareResult
    {
        public SecurityCardCompareResult()
        {
        }

        public CompareResult SiteKeyCompare { get; set; }
        public CompareResult SiteConfigurationCompare { get; set; }
        public string ReadOnlyKey1 { get; set; }
        public string ReadOnlyKey2 { get; set; }
        public string SiteConfigurationName1 { get; set; }
        public string SiteConfigurationName2 { get; set; }
    }
}
