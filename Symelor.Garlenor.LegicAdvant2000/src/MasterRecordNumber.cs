/*
 * Result of adding master data: the reported state, a record number and the storage location.
 */
namespace Symelor.Garlenor.LegicAdvant2000
{
    public class MasterRecordNumber
    {
        public Enums.AddMasterDataState AddMasterDataState { get; set; }

        public int Number { get; set; }

        public Enums.StorageLocation StorageLocation { get; set; }
    }
}
