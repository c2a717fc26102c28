/*
 * Builds the two-byte request 0x54 plus a launch-data number and reads the reader's two-byte reply
 * into a bool. The public int constructor narrows the number to a byte and chains to the private
 * one. That constructor stores the number, builds the frame and queues it with AddFrame.
 * AnalyzeFrame then keeps waiting until a matching reply arrives.
 */
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
   public sealed class DeleteLaunchDataCommand : LegicAdvant2000Command<bool>
   {
      public uint LaunchDataNumber
      {
         get;
         private set;
      }

      /// <summary>
      /// Only the low byte survives the cast, so 300 is both sent and stored in LaunchDataNumber as
      /// 44.
      /// </summary>
      public DeleteLaunchDataCommand(int launchDataNumber)
         : this((byte)launchDataNumber)
      {
      }

      private DeleteLaunchDataCommand(byte launchDataNumber)
      {
         this.LaunchDataNumber = launchDataNumber;

         var frame = new Shared.Communication.Framing.Frame();
         frame.FrameData.Add(0x54);
         frame.FrameData.Add(launchDataNumber);

         this.AddFrame(frame);
      }

      protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
      {
         return frame.FrameData.Count == 2 && frame.FrameData[0] == 0x54;
      }

      protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
      {
         base.AnalyzeFrame(receivedFrame);

         if (this.IsFrameForThisCommand(receivedFrame))
         {
            // Any non-zero status byte yields true and zero yields false.
            this.Result = receivedFrame.FrameData[1] > 0;
            return AnalyzeFeedback.Success;
         }

         return AnalyzeFeedback.StillWaiting;
      }
   }
}
