/*
 * Status codes for an add-master-data reply, stored as single bytes so that a reply byte can be
 * cast straight to this type.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums
{
   public enum AddMasterDataState : byte
   {
      Ok = 0x00,
      MasterDataStorageFull = 0x01,
      MasterDataRecordAlreadyExisting = 0x02,
      CommunicationLost = 0x40,
      UnknownSegmentType = 0x50,
      WrongSegmentType = 0x68,
      /// <summary>
      /// OK and MasterDataPresent are aliases that share values with Ok and
      /// MasterDataRecordAlreadyExisting.
      /// </summary>
      OK = Ok,
      MasterDataPresent = MasterDataRecordAlreadyExisting
   }
}
