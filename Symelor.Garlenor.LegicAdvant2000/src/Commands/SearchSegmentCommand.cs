/*
 * Builds the 0xB2 search-segment request and decodes the reader's answer into a Segment. The
 * Segment holds state, number and type and, for a plain Ok, function and organisation levels.
 * Every constructor ends in SearchSegment, which writes the command byte, search number, segment
 * type, data length and data bytes, then queues the frame. For non-System types the public
 * constructor packs stamp length, search-string length and search-string bytes from
 * StandardSegmentData; for System it sends no data and a length of zero. The UID given to one
 * constructor is only stored.
 */
using System.Collections.Generic;
using Symelor.Shared.Communication.BatchProcessing;
using MediaApplicationsEnumerations = Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
   public sealed class SearchSegmentCommand : LegicAdvant2000Command<Segment>
    {
      public UID UID { get; private set; }

      public SearchSegmentCommand(int searchNumber, MediaApplicationsEnumerations.LegicSegmentType segmentType, StandardSegmentData standardSegmentData, UID uid)
         :this(searchNumber, segmentType, standardSegmentData)
      {
         this.UID = uid;
      }

      public SearchSegmentCommand(int searchNumber, MediaApplicationsEnumerations.LegicSegmentType segmentType, StandardSegmentData standardSegmentData )
      {
         var stdSegmentData = new List<byte>();

         // System searches skip standardSegmentData entirely, so it is not read for that type.
         if (segmentType != LegicSegmentType.System)
         {
            stdSegmentData.Add((byte)standardSegmentData.StampLengthPrime);
            // The length byte comes from SearchStringLength, not from the list, so both must agree
            // for the data to line up.
            stdSegmentData.Add((byte)standardSegmentData.SearchStringLength);

            foreach (var s in standardSegmentData.SearchStringList)
            {
               stdSegmentData.Add(s);
            }
         }

         // Only the low byte of the data count is sent as the length.
         SearchSegment(searchNumber, (byte)segmentType, (byte)stdSegmentData.Count, stdSegmentData.ToArray());
      }

      private SearchSegmentCommand(int searchNumber, MediaApplicationsEnumerations.LegicSegmentType segmentType, byte[] standardSegmentData)
         : this(searchNumber, (byte)segmentType, (byte)standardSegmentData.Length, standardSegmentData)
      {
      }

      private SearchSegmentCommand(int searchNumber, byte segmentType, byte[] standardSegmentData)
         : this (searchNumber, segmentType, (byte)standardSegmentData.Length, standardSegmentData)
      {
      }

      private SearchSegmentCommand(int searchNumber, byte segmentType, byte dataLength, byte[] standardSegmentData)
      {
         SearchSegment(searchNumber, segmentType, dataLength, standardSegmentData);
      }

      protected override bool IsFrameForThisCommand(Shared.Communication.Framing.IFrame frame)
      {
         // A reply must hold at least six bytes so that bytes 1 to 5 can be read.
         return frame.FrameData.Count > 5 && frame.FrameData[0] == 0xB2;
      }

      protected override AnalyzeFeedback AnalyzeFrame(Shared.Communication.Framing.IFrame receivedFrame)
      {
         base.AnalyzeFrame(receivedFrame);

         if (this.IsFrameForThisCommand(receivedFrame))
         {
            this.Result = new Segment();
            this.Result.SegmentState = (Enums.SegmentState)receivedFrame.FrameData[1];

            // Ok and OkReadOnly both carry the segment number and type. Other states set
            // SegmentType to System and leave SegmentNumber unset.
            if (this.Result.SegmentState == Enums.SegmentState.Ok || this.Result.SegmentState == Enums.SegmentState.OkReadOnly)
            {
               this.Result.SegmentNumber = receivedFrame.FrameData[2];
               this.Result.SegmentType = (LegicSegmentType)receivedFrame.FrameData[3];
            }
            else
            {
               this.Result.SegmentType = LegicSegmentType.System;
            }
            // Function and organisation levels are parsed only for Ok, not for OkReadOnly.
            if (this.Result.SegmentState == Enums.SegmentState.Ok)
            {
               this.Result.FunctionLevel = new DTO.Enumerations.FunctionLevel();

               this.Result.FunctionLevel.Number = receivedFrame.FrameData[4];

               // 16 is tested before the 1 to 64 range, so it maps to ProtectedTagGeneral rather
               // than UserTagGeneral. Values above 64 leave the function-level SegmentType unset.
               if (this.Result.FunctionLevel.Number == 16)
               {
                  this.Result.FunctionLevel.SegmentType = LegicSegmentType.ProtectedTagGeneral;
               }
               else if (this.Result.FunctionLevel.Number >= 1 && this.Result.FunctionLevel.Number <= 64)
               {
                  this.Result.FunctionLevel.SegmentType = LegicSegmentType.UserTagGeneral;
               }
               else if (this.Result.FunctionLevel.Number == 0)
               {
                  this.Result.FunctionLevel.SegmentType = LegicSegmentType.Terminal;
               }

               

               this.Result.OrganisationLevel = new DTO.OrganisationLevel();

               this.Result.OrganisationLevel.Number = receivedFrame.FrameData[5];

               // Levels 1 to 12 start as Private, and the checks below may replace that depending
               // on the function-level type: Public, VehicleToTerminal for level 5, or AiM for
               // level 12. Other levels keep OrganisationType at its default.
               if (this.Result.OrganisationLevel.Number >= 1 && this.Result.OrganisationLevel.Number <= 12)
               {
                  this.Result.OrganisationLevel.OrganisationType = OrganisationType.Private;

                  if (this.Result.FunctionLevel.SegmentType == LegicSegmentType.GeneralServices)
                  {
                     this.Result.OrganisationLevel.OrganisationType = OrganisationType.Public;
                  }
                  else if (this.Result.FunctionLevel.SegmentType == LegicSegmentType.AccessTerminal && this.Result.OrganisationLevel.Number == 5)
                  {
                     this.Result.OrganisationLevel.OrganisationType = OrganisationType.VehicleToTerminal;
                  }
                  else if (this.Result.FunctionLevel.SegmentType == LegicSegmentType.AccessTerminal && this.Result.OrganisationLevel.Number == 12)
                  {
                     this.Result.OrganisationLevel.OrganisationType = OrganisationType.AiM;
                  }
               }
            }
            // Any matching frame ends as Success, including one with an error state.
            return AnalyzeFeedback.Success;
         }

         return AnalyzeFeedback.StillWaiting;
      }

      private void SearchSegment(int searchNumber, byte segmentType, byte dataLength, byte[] standardSegmentData)
      {
         var frame = new Shared.Communication.Framing.Frame();
         frame.FrameData.Add(0xB2);
         // searchNumber is narrowed to a byte.
         frame.FrameData.Add((byte)searchNumber);
         frame.FrameData.Add(segmentType);
         frame.FrameData.Add(dataLength);

         foreach (var s in standardSegmentData)
         {
            frame.FrameData.Add(s);
         }

         this.AddFrame(frame);
      }
    }
}
