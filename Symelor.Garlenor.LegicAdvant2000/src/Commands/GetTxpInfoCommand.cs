/*
 * Asks the reader for transponder, file-system or segment information with request 0x9A plus an
 * InfoType byte. It decodes the reply into the matching ITxpInfo object inside a TxpInfoAnswer.
 * The private constructor builds and queues the frame and records InfoType, which AnalyzeFrame
 * later uses to choose the decoder; the optional UID is only stored. A reply carries a state byte,
 * a payload length and the payload, and an empty payload ends the command as Timeout.
 */
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Enumerations = Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.Common.Timing;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
   public sealed class GetTxpInfoCommand : LegicAdvant2000Command<TxpInfoAnswer<ITxpInfo>>
   {
      public UID UID { get; private set; }

      public GetTxpInfoCommand(InfoType infoType, UID uid)
         : this((byte)infoType)
      {
         this.UID = uid;
      }

      public GetTxpInfoCommand(InfoType infoType)
         : this((byte)infoType)
      {
      }

      private GetTxpInfoCommand(byte infoType)
      {
         var frame = new Shared.Communication.Framing.Frame();
         frame.FrameData.Add(0x9A);
         frame.FrameData.Add(infoType);
         // InfoType is public and settable, so changing it after construction changes how the
         // reply is decoded but not the byte already queued.
         this.InfoType = (Enums.InfoType)infoType;
         this.AddFrame(frame);
      }

      public InfoType InfoType
      {
         get;
         set;
      }

      protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
      {
         return frame.FrameData.Count > 2 && frame.FrameData[0] == 0x9A;
      }

      protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
      {
         base.AnalyzeFrame(receivedFrame);

         if (this.IsFrameForThisCommand(receivedFrame))
         {
            GetTxpInfoState state = (GetTxpInfoState)receivedFrame.FrameData[1];
            // The reply layout is [0x9A, state, length, payload...], so [0x9A, 0, 3, a, b, c]
            // gives data = [a, b, c]. GetRange throws if the length byte claims more bytes than
            // the frame holds.
            List<byte> data = receivedFrame.FrameData.GetRange(3, receivedFrame.FrameData[2]);
            if (data.Count > 0)
            {
               if (this.InfoType == InfoType.TxpInfo)
               {
                  TxpInfo txpInfo = null;
                  

                  // A page-size byte of 1 together with a UID size of 4 selects the
                  // LegicPrimeMimTxpInfo subtype, which also takes payload byte 8 as Crc. Every
                  // other combination gets a plain TxpInfo.
                  if (data[2] == 1 && data[3] == 4)
                  {
                     txpInfo = new LegicPrimeMimTxpInfo();
                     (txpInfo as LegicPrimeMimTxpInfo).Crc = data[8];
                  }
                  else
                  {
                     txpInfo = new TxpInfo();
                  }

                  // The UID starts at payload offset 4 and its length is payload byte 3, so a UID
                  // size of 4 takes bytes 4 to 7.
                  var uidList = data.GetRange(4, data[3]);
                  txpInfo.UID = new UID(uidList.ToArray());
                  txpInfo.TxpRfStandard = (Enums.TxpRfStandard)data[0];
                  txpInfo.TxpType = (Enumerations.TxpType)data[1];
                  txpInfo.TxpPageSize = data[2];
                  txpInfo.UidSize = data[3];

                  this.Result = new TxpInfoAnswer<ITxpInfo>();
                  this.Result.GetTxpInfoState = state;
                  this.Result.TxpInfo = txpInfo;

                  return AnalyzeFeedback.Success;
               }
               else if (this.InfoType == InfoType.FsInfo)
               {
                  // Byte 0 picks the layout: zero means byte 1 is a manufacturer code, and
                  // anything else means bytes 0 and 1 together form the issuer.
                  if (data[0] == 0) //determined to be the MiM principle
                  {
                     LegicPrimeMimFsInfo fsInfo = new LegicPrimeMimFsInfo();
                     fsInfo.ManufacturerCode = data[1];
                     fsInfo.Version = data[2];
                     fsInfo.PageSize = data[3];
                     // Bytes 4 and 5 are combined into one ushort by ToUInt16BigEndian, with byte
                     // 4 passed first.
                     fsInfo.ApplicationStorageSize = new byte[] { data[4], data[5] }.ToUInt16BigEndian();
                     fsInfo.Encryption = data[6];

                     this.Result = new TxpInfoAnswer<ITxpInfo>();
                     this.Result.GetTxpInfoState = state;
                     this.Result.TxpInfo = fsInfo;
                     return AnalyzeFeedback.Success;
                  }
                  else//determined to be the atc/afs principle
                  {
                     AtcAfsFsInfo fsInfo = new AtcAfsFsInfo();
                     fsInfo.Issuer = new byte[] { data[0], data[1] };
                     fsInfo.Version = data[2];
                     fsInfo.PageSize = data[3];
                     fsInfo.ApplicationStorageSize = new byte[] { data[4], data[5] }.ToUInt16BigEndian();
                     fsInfo.Encryption = data[6];
                     // Byte 7 is passed as the week, and byte 8 is added to 2000 to give the year.
                     fsInfo.CreationDate = new WeekYear((int)data[7], data[8] + 2000);

                     this.Result = new TxpInfoAnswer<ITxpInfo>();
                     this.Result.GetTxpInfoState = state;
                     this.Result.TxpInfo = fsInfo;
                     return AnalyzeFeedback.Success;
                  }
               }
               else if (this.InfoType == InfoType.SInfo)
               {
                  SegmentInfo segmentInfo = new SegmentInfo();

                  // Bytes 0 to 3 fill length and flags, and type and encryption come from bytes 5
                  // and 6, so byte 4 is not read.
                  segmentInfo.SegmentLength = new byte[] { data[0], data[1] }.ToUInt16BigEndian();
                  segmentInfo.IsSegmentOccupied = data[2] != 0;
                  segmentInfo.IsLastSegment = data[3] != 0;
                  segmentInfo.SegmentType = (Enumerations.LegicSegmentType)data[5];
                  segmentInfo.SegmentEncryption = (SegmentEncryption)data[6];

                  // The extended fields from byte 7 onward are read only when the payload is
                  // longer than seven bytes. Shorter payloads leave them at their defaults.
                  if (data.Count > 7)
                  { 
                     segmentInfo.IsOrganisationLevelEnabled = data[7] != 0;
                     segmentInfo.FunctionLevel = data[8];
                     segmentInfo.DataLength = new byte[] { data[9], data[10] }.ToUInt16BigEndian();
                     segmentInfo.ReadOnlyDataLength = new byte[] { data[11], data[12] }.ToUInt16BigEndian();
                     segmentInfo.ReadWriteProtectionKeyLength = data[13];
                     segmentInfo.IsSegmentProtected = data[14] != 0;
                     segmentInfo.OrganisationLevel = data[15];

                     // The stamp starts at offset 16, and its length is the OrganisationLevel byte
                     // just read, so a value of 3 copies bytes 16 to 18.
                     segmentInfo.StampData = new List<byte>(data.GetRange(16, segmentInfo.OrganisationLevel).ToArray());
                  }

                  this.Result = new TxpInfoAnswer<ITxpInfo>();
                  this.Result.GetTxpInfoState = state;
                  this.Result.TxpInfo = segmentInfo;
                  return AnalyzeFeedback.Success;
               }
            }
            else
            {
               // An empty payload with the right command byte is reported as Timeout rather than
               // Success.
               return AnalyzeFeedback.Timeout;
            }

         }

         // A non-empty payload with an InfoType other than the three handled also falls through to
         // here and keeps the command waiting.
         return AnalyzeFeedback.StillWaiting;
      }
   }
}
