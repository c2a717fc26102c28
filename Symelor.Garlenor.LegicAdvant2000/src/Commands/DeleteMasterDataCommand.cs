/*
 * Sends 0xC4 with a master number and turns the second byte of the matching two-byte reply into a
 * DeleteMasterDataState. The int constructor narrows the number to a byte before the private one
 * stores it, builds the frame and queues it. Replies that are not two bytes long, or that begin
 * with another code, leave the command waiting.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
   public sealed class DeleteMasterDataCommand : LegicAdvant2000Command<DeleteMasterDataState>
   {
      public uint MasterNumber
      {
         get;
         private set;
      }

      /// <summary>
      /// Only the low byte of masterNumber is kept, so 257 is sent and stored as 1.
      /// </summary>
      public DeleteMasterDataCommand(int masterNumber)
         : this((byte)masterNumber)
      {
      }

      private DeleteMasterDataCommand(byte masterNumber)
      {
         this.MasterNumber = masterNumber;

         var frame = new Shared.Communication.Framing.Frame();
         frame.FrameData.Add(0xC4);
         frame.FrameData.Add(masterNumber);

         this.AddFrame(frame);
      }

      protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
      {
         return frame.FrameData.Count == 2 && frame.FrameData[0] == 0xC4;
      }

      protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
      {
         base.AnalyzeFrame(receivedFrame);

         if (this.IsFrameForThisCommand(receivedFrame))
         {
            // The byte is cast unchecked, so a value with no named member still becomes the
            // result.
            this.Result = (DeleteMasterDataState)receivedFrame.FrameData[1];
            return AnalyzeFeedback.Success;
         }

         return AnalyzeFeedback.StillWaiting;
      }
   }
}
