/*
 * Serializable description of an application directory: whether it is present, its version, a
 * card-type flag, an observable list of ApplicationEntry items and a key-access flag.
 */
using System;
using System.Collections.ObjectModel;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Directory
{
    [Serializable]
    public class MifareApplicationDirectory
    {
        public bool IsMadAvailable { get; set; }
        public bool IsMultiApplicationCard { get; set; }
        public int MadVersion { get; set; }

        public ObservableCollection<ApplicationEntry> Applications { get; set; }

        public bool AccessWithFabricKey { get; set; }

        public MifareApplicationDirectory()
        {
        }
    }
}
