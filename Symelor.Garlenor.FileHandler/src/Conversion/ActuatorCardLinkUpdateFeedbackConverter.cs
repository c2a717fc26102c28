using System;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using System.Diagnostics.CodeAnalysis;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// Represents the class that converts the data into a garlenor tag of type ActuatorCardLinkUpdateFeedback.
    /// </summary>
    internal class ActuatorCardLinkUpdateFeedbackConverter : IConverter<ActuatorFeedback>
    {
        /// <summary>
        /// Gets the GARLENOR tag identifier of the block that is converted into an object of type ActuatorCardLinkUpdateFeedback.
        /// </summary>
        public string TagIdentifier
        {
            get
            {
                return @"ACT_CARD_LINK_UPDATE_FEEDBACK";
            }
        }


        /// <summary>
        /// Gets the sequence index of the converted object in a GARLENOR hierarchy. 
        /// Much of its importance lies in the fact that when converting an object into a block, 
        /// it forces an ordering among sub blocks when added to their corresponding parent blocks.
        /// </summary>
        public int SequenceIndex
        {
            get
            {
                return 26;
            }
        }


        /// <summary>
        /// Converts a garlenor block into a DTO object including any nested sub blocks.
        /// </summary>
        /// <param name="block">The garlenor block that should be converted. This can be a composite block as well.</param>
        /// <param name="actuatorFeedback">The DTO that represents the garlenor block after conversion.</param>
        /// <param name="validationResult">Contains the validation results.</param>
        public void ToObject(Block block, ActuatorFeedback actuatorFeedback, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != this.TagIdentifier)
            {
                return;
            }
            
            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "FEEDBACK_DATA":
                            const int cardLinkUpdateFeedbackSize = 20;
                            byte[] byteArray = subBlock.Data;
                            int byteArrayLength = byteArray?.Length ?? 0;
                            int start = 0;

                            // Each feedback record is 20 bytes: type byte, 10-byte UID, 4-byte
                            // big-endian hash, status byte and 4-byte little-endian timestamp. The
                            // loop test admits a start one byte short of a full record, so a
                            // trailing 19-byte fragment is still read and then fails inside the
                            // try, ending this sub block.
                            while (start + (cardLinkUpdateFeedbackSize - 1) <= byteArrayLength)
                            {
                                ActuatorCardLinkUpdateFeedback feedback = new ActuatorCardLinkUpdateFeedback();

                                // When the type byte is not recognised, only a log line is written
                                // and the record is still added with whatever type the lookup
                                // returned.
                                UidType uidType;
                                if (!ActuatorUserMediaConverter.TryGetTypeInfo(byteArray[start], true, out uidType))
                                {
                                    if (Logger.IsOn)
                                    {
                                        Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Critical, $"The UidType value is undefined. Value: {byteArray[start]}");
                                    }
                                }

                                feedback.UidType = uidType;
                                start += 1;

                                // The UID bytes are read here in the same 10-byte layout that
                                // Uid.Serialize writes in ToBlock, so both sides must change
                                // together.
                                var uidBytes = byteArray.ToByteArray(ref start, 10);
                                feedback.Uid = new UID(uidBytes, true);
                                // The hash is big-endian in this record but little-endian in
                                // ADD_MODIFY_ENTRY, so the two must not be unified.
                                feedback.Hash = byteArray.ToUInt32BigEndian(ref start);
                                feedback.Status = (CardLinkUpdateStatus)byteArray[start];
                                start += 1;

                                // The timestamp is seconds stored little-endian and wrapped in a
                                // TimeStamp, matching TotalSeconds as written in ToBlock.
                                var timeStamp = byteArray.ToUInt32LittleEndian(ref start);
                                feedback.DateTime = new TimeStamp(timeStamp);

                                actuatorFeedback.CardLinkUpdateFeedbacks.Add(feedback);
                            }

                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), Shared.Diagnostics.LogLevel.Error, string.Format("A tag could not be deserialized. Tag: {0}; Exception: {1}", subBlock.TagIdentifier, ex));
                    }
                }
            }
        }


        /// <summary>
        /// Converts a DTO object into a garlenor block including any nested sub blocks.
        /// </summary>
        /// <param name="actuatorFeedback">The DTO that should be converted.</param>
        /// <param name="block">Parent Block for Result</param>
        public void ToBlock(ActuatorFeedback actuatorFeedback, Block block)
        {
            // A null list writes no block at all, while an empty list still writes the parent
            // block with a zero-length FEEDBACK_DATA.
            if (actuatorFeedback.CardLinkUpdateFeedbacks == null)
            {
                return;
            }

            var symelorFile = block.SymelorFile;

            // create parent block
            Block subBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
            symelorFile.AddSubBlock(subBlock);

            const int cardLinkUpdateFeedbackSize = 20;
            // The buffer is sized at exactly 20 bytes per record, for example 3 feedbacks give 60
            // bytes, so each record must write exactly 20 bytes or the next one overlaps or
            // overruns.
            int totalLength = actuatorFeedback.CardLinkUpdateFeedbacks.Count * cardLinkUpdateFeedbackSize;
            byte[] data = new byte[totalLength];
            int start = 0;

            foreach (ActuatorCardLinkUpdateFeedback feedback in actuatorFeedback.CardLinkUpdateFeedbacks)
            {
                // Record field order here must match the read order in ToObject byte for byte.
                data[start] = ActuatorUserMediaConverter.GetTypeInfoByte((UidType)feedback.UidType);
                start += 1;
                feedback.Uid.Serialize(data, ref start);
                feedback.Hash.ToByteArrayBigEndian(data, ref start);
                data[start] = (byte)feedback.Status;
                start += 1;
                feedback.DateTime.TotalSeconds.ToByteArrayLittleEndian(data, ref start);
            }

            Block block1 = new Block(TagInfo.InstanceActuator)
            {
                TagValue = TagInfo.InstanceActuator["FEEDBACK_DATA"].TagValue,
                Data = data
            };
            subBlock.AddSubBlock(block1);
        }
    }
}
