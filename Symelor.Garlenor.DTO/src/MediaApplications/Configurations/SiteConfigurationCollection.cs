/*
 * Wraps a private list of site configurations that callers can count, index and enumerate.
 * Construction and replacing an entry are internal, while adding and removing are public.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    [Serializable]
    [XmlInclude(typeof(SiteConfiguration))]
    public class SiteConfigurationCollection : IEnumerable<SiteConfiguration>
    {
        private List<SiteConfiguration> _SiteConfigurations;

        private List<SiteConfiguration> SiteConfigurations { get => _SiteConfigurations; }

        public int Count { get => SiteConfigurations.Count; }

        public SiteConfiguration this[int index]
        {
            get => SiteConfigurations[index];
            internal set => SiteConfigurations[index] = value;
        }

        internal SiteConfigurationCollection()
        {
            _SiteConfigurations = new List<SiteConfiguration>();
        }

        public IEnumerator<SiteConfiguration> GetEnumerator()
        {
            return SiteConfigurations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SiteConfigurations.GetEnumerator();
        }

        /// <summary>
        /// Items that are not a SiteConfiguration, including null, are ignored without error.
        /// </summary>
        public void Add(object item)
        {
            if (item is SiteConfiguration convertedItem)
            {
                Add(convertedItem);
            }
        }

        public void Add(SiteConfiguration item)
        {
            SiteConfigurations.Add(item);
        }

        /// <summary>
        /// Removes only the first entry whose Guid equals the item's. Returning right after Remove
        /// ends the loop before the enumerator can see the changed list. A null item throws once
        /// the list has an entry.
        /// </summary>
        public void Remove(SiteConfiguration item)
        {
            foreach (SiteConfiguration element in SiteConfigurations)
            {
                if (element.Guid == item.Guid)
                {
                    SiteConfigurations.Remove(element);
                    return;
                }
            }
        }

        public override string ToString() => $"Count = {SiteConfigurations.Count}";
    }
}
