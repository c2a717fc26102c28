/*
 * Converts the ACT_USER section of an actuator file between its block form and lists of user
 * media. Each user is a fixed-size record: 13 bytes for a plain user in a MIFARE_USER sub-block,
 * or 61 bytes for a multi-output user in a MULTI_OUTPUT_USER sub-block. A record holds a type
 * byte, the UID, a flags byte and a master-index byte, and a multi-output record adds 48 output
 * bytes. ToObject walks the records with TryDeserialize, ToBlock writes them with Serialize, and
 * GetTypeInfoByte and TryGetTypeInfo translate between UID types and the type byte. When writing,
 * a multi-output list, if present, replaces the plain list entirely.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorUserMediaConverter : IConverter<ActuatorFile>
    {
        #region IConverter<ActuatorFile> -

        /// <summary>
        /// Identifies the related tag of the format configuration.
        /// </summary>
        public String TagIdentifier
        {
            get
            {
                return "ACT_USER";
            }
        }

        public Int32 SequenceIndex
        {
            get
            {
                return 8;
            }
        }

        /// <summary>
        /// Converts a binary block to its corresponding object.
        /// </summary>
        /// <param name="block">A binary block.</param>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
                Logger.Log(MethodInfo.GetCurrentMethod());
            
            ValidationResult.EnsureNotNull(ref validationResult);

            // Only a block carrying this converter's own tag is read; a leaf or a block with
            // another tag leaves the file unchanged.
            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
                return;

            foreach (Block subBlock in block.SubBlocks)
            {
                // Each sub-block is converted in its own try, so an exception is logged as a
                // warning and the loop continues with the next sub-block. Records added before the
                // exception stay in the list.
                try
                {
                    int itemSize;
                    Byte[] data;
                    int byteLength;

                    switch (subBlock.TagIdentifier)
                    {
                        case "MIFARE_USER":

                            itemSize = 13;
                            data = subBlock.Data;
                            // Null data counts as length 0, so the loop below never runs.
                            byteLength = data?.Length ?? 0;

                            // Records are read back to back. The writer pads an odd total to an
                            // even length: one user gives 13 bytes in a 14-byte array, and after
                            // the first record i is 13, so 13 + 12 exceeds 14 and the padding byte
                            // is never read as a record.
                            for (int i = 0; i + (itemSize - 1) <= byteLength; )
                            {
                                ActuatorUserMedia userMedia;

                                // TryDeserialize advances i only on success. On failure the full
                                // 13-byte record is skipped here, so one bad entry does not stop
                                // the rest.
                                if (TryDeserialize(data, ref i, out userMedia))
                                    actuatorFile.UserMedias.Add(userMedia);
                                else
                                    i += itemSize;
                            }

                            break;

                        case "MULTI_OUTPUT_USER":

                            itemSize = 13 + 48;  // Multi output user contains additional 48 bytes for output provilege information
                            data = subBlock.Data;
                            byteLength = data?.Length ?? 0;

                            // The multi-output list is created anew here, discarding any earlier
                            // entries, whereas plain users are appended to the existing UserMedias
                            // collection.
                            actuatorFile.UserMediasMultiOutput = new List<ActuatorUserMediaMultiOutput>();

                            for (int i = 0; i + (itemSize - 1) <= byteLength; )
                            {
                                ActuatorUserMediaMultiOutput userMedia;

                                // Same skip rule as for plain users, but with the 61-byte record
                                // size.
                                if (TryDeserialize(data, ref i, out userMedia))
                                    actuatorFile.UserMediasMultiOutput.Add(userMedia);
                                else
                                    i += itemSize;
                            }

                            break;

                        default:
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    if (Logger.IsOn)
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warning, $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exception}");
                }
            }
        }

        /// <summary>
        /// Converts a object to its corrsponding binary block.
        /// </summary>
        /// <param name="actuatorFile">An instance of the object to be converted.</param>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            // A null plain list is treated as empty, so an empty MIFARE_USER block is still
            // written when no multi-output list exists either.
            ICollection<ActuatorUserMedia> userMedias = actuatorFile.UserMedias ?? new List<ActuatorUserMedia>();

            var symelorFile = block.SymelorFile;

            Int32 itemSize;
            byte[] data;

            // Hauptinstanz

            var instanceBlock = new Block(TagInfo.InstanceActuator, this.TagIdentifier);
            // The ACT_USER block is appended to the file itself, reached through
            // block.SymelorFile, and the user sub-block is placed under it.
            symelorFile.AddSubBlock(instanceBlock);

            // A non-null multi-output list, even an empty one, selects the MULTI_OUTPUT_USER form,
            // and plain users are then not written at all.
            if (actuatorFile.UserMediasMultiOutput != null)
            {
                itemSize = 61; // Multi output user contains additional 48 bytes for additional output privileges -> 13 + 48 = 61
                var byteSize = actuatorFile.UserMediasMultiOutput.Count * itemSize;
                // The length is rounded up to even: three multi-output users give 183 bytes,
                // stored in a 184-byte array whose last byte stays zero.
                data = new byte[byteSize + byteSize % 2];

                int index = 0;

                // Serialize advances index by 61 per user, so records land back to back. The fresh
                // array is all zeros, which leaves the bytes of inactive outputs cleared.
                foreach (var multiOutputUser in actuatorFile.UserMediasMultiOutput)
                    Serialize(multiOutputUser, data, ref index);

                // MULTI_OUTPUT_USER
                var multiOutputUserBlock = new Block(TagInfo.InstanceActuator);
                multiOutputUserBlock.TagValue = TagInfo.InstanceActuator["MULTI_OUTPUT_USER"].TagValue;
                multiOutputUserBlock.Data = data;

                instanceBlock.AddSubBlock(multiOutputUserBlock);
            }
            else
            {
                itemSize = 13;
                var byteSize = userMedias.Count * itemSize;
                // The same even rounding applies here: one user gives 13 bytes in a 14-byte array.
                data = new byte[byteSize + byteSize % 2];

                int index = 0;

                foreach (var user in userMedias)
                    Serialize(user, data, ref index);

                // MIFARE_USER
                var userBlock = new Block(TagInfo.InstanceActuator);
                userBlock.TagValue = TagInfo.InstanceActuator["MIFARE_USER"].TagValue;
                userBlock.Data = data;

                instanceBlock.AddSubBlock(userBlock);
            }
        }


        /// <summary>
        /// Writes one 13-byte plain record at index and advances index past it. TryDeserialize
        /// reads the flags at offset 11 and the master at offset 12, so a round trip relies on
        /// Uid.Serialize filling offsets 1 to 10.
        /// </summary>
        internal static void Serialize(ActuatorUserMedia userMedia, Byte[] byteArray, ref int index)
        {
            if (byteArray == null)
                throw new ArgumentNullException(nameof(byteArray), "The byte array must not be null.");

            // Throws rather than writing a partial record when fewer than 13 bytes remain from
            // index.
            if (byteArray.Length - index < 13)
                throw new ArgumentException("The length of the byte array must be at least 13 and the index must be less than the length - 13.");

            byteArray[index] = GetTypeInfoByte(userMedia.UidType);
            ++index;

            userMedia.Uid.Serialize(byteArray, ref index);

            // The flags byte holds the time profile in the low bits, 0x10 for enhanced
            // authorization, 0x40 for office individual and 0x80 for serial number. Example:
            // profile 3 with office individual and serial number gives 0x03 | 0x40 | 0x80 = 0xC3.
            byteArray[index] = userMedia.TimeProfileIndex;

            if (userMedia.IsEnhancedAuthorizationActive)
                byteArray[index] |= 0x10;

            if (userMedia.IsOfficeIndividualActive)
                byteArray[index] |= 0x40;

            // The 0x80 bit is what tells serial number apart from card number format 1, since both
            // share type byte 0x08.
            if (userMedia.UidType == UidType.SerialNumber)
                byteArray[index] |= 0x80;

            ++index;

            // 0xF0 marks a user without a master media; TryDeserialize maps it back to null.
            if (!userMedia.MasterMediaIndex.HasValue)
                byteArray[index] = 0xF0;
            else
                byteArray[index] = userMedia.MasterMediaIndex.Value;

            ++index;
        }

        /// <summary>
        /// Writes a 61-byte record: the same first 13 bytes as a plain user, then one byte each for
        /// outputs 1 to 48. The user's own time profile and flags are not written; output 0 is
        /// stored in the flags byte instead.
        /// </summary>
        internal static void Serialize(ActuatorUserMediaMultiOutput multiOutputUserMedia, Byte[] byteArray, ref int index)
        {
            if (byteArray == null)
                throw new ArgumentNullException(nameof(byteArray), "The byte array must not be null.");

            if ((byteArray.Length - index) < 61)
                throw new ArgumentException("The length of the byte array must be at least 61 and the index must be less than the length - 61.");

            byteArray[index] = GetTypeInfoByte(multiOutputUserMedia.UidType);
            ++index;

            multiOutputUserMedia.Uid.Serialize(byteArray, ref index);

            // The byte starts with only the serial-number bit; output 0 ORs in its own bits below,
            // after index has moved past this byte.
            byteArray[index] = 0x00;

            if (multiOutputUserMedia.UidType == UidType.SerialNumber)
                byteArray[index] |= 0x80;
                
            ++index;

            if (!multiOutputUserMedia.MasterMediaIndex.HasValue)
                byteArray[index] = 0xF0;
            else
                byteArray[index] = multiOutputUserMedia.MasterMediaIndex.Value;

            ++index;

            // Output privileges
            if (multiOutputUserMedia.Outputs != null)
            {
                foreach (var output in multiOutputUserMedia.Outputs)
                {
                    // Inactive outputs write nothing and keep whatever byte was already there.
                    if (output.IsActive)
                    {
                        // Output 0 goes into the flags byte, which sits two bytes back now that
                        // index points just past the master byte.
                        if (output.OutputNumber == 0)
                        {
                            byteArray[index - 2] |= output.TimeProfileIndex;
                            byteArray[index - 2] |= 0x20;
                            if (output.IsOfficeIndividualActive)
                                byteArray[index - 2] |= 0x40;
                        }
                        else
                        {
                            // Outputs 1 to 48 map to the 48 bytes after the master byte. Example:
                            // for a record starting at r, index is r + 13, so output 5 with time
                            // profile 2 lands at r + 17 as 0x22, where TryDeserialize reads op 5
                            // at r + 12 + 5.
                            int opIndex = index + output.OutputNumber - 1;
                            byteArray[opIndex] = output.TimeProfileIndex;
                            byteArray[opIndex] |= 0x20;
                            if (output.IsOfficeIndividualActive)
                                byteArray[opIndex] |= 0x40;
                        }
                    }
                }
            }

            // Skip next 48 bytes - output privilege
            index += 48;
        }


        /// <summary>
        /// Reads one plain record at index. It returns false when the type byte is unknown, the UID
        /// cannot be read or an exception occurs, leaving index unchanged and userMedia null; on
        /// success index moves 13 bytes on. Too few bytes throws instead of returning false.
        /// </summary>
        internal static bool TryDeserialize(Byte[] byteArray, ref int index, out ActuatorUserMedia userMedia)
        {
            if (byteArray == null)
                throw new ArgumentNullException(nameof(byteArray), "The byte array must not be null.");

            if (byteArray.Length - index < 13)
                throw new ArgumentException("The length of the byte array must be at least 13 and the index must be less than the length - 13.");

            userMedia = null;

            try
            {
                // Byte 11 is read first because its 0x80 bit is needed to resolve the type byte.
                Byte typeInfo = byteArray[index + 11];
                
                UidType uidType;

                if (!TryGetTypeInfo(byteArray[index], (typeInfo & 0x80) != 0, out uidType))
                    return false;

                UID uid; 

                // A separate index is used for the UID, so index keeps the record start for the
                // fixed offsets and stays unchanged on failure.
                var uidIndex = index + 1;
                
                if (!ConversionExtensions.TryDeserialize(byteArray, ref uidIndex, out uid))
                    return false;

                byte master = byteArray[index + 12];

                // A master value outside 1 to 200, other than 0xF0, is only logged here; the
                // record is still accepted with that value.
                if (master != 0xF0) 
                {
                    if (master < 1 || master > 200)
                    {
                        if (Logger.IsOn)
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, $"The master index is out of range. Byte value: {master}");
                    }
                }

                // TimeProfileIndex takes the low four bits of the flags byte. Example: 0xC3 gives
                // profile 3, office individual set and enhanced authorization clear, while its
                // 0x80 bit has already selected the serial number type.
                userMedia = new ActuatorUserMedia
                {
                    Uid = uid,
                    UidType = uidType,
                    MasterMediaIndex = (master != 0xF0) ? (byte?)master : null,
                    TimeProfileIndex = (byte)(typeInfo & 0x0F),
                    IsOfficeIndividualActive = (typeInfo & 0x40) != 0,
                    IsEnhancedAuthorizationActive = (typeInfo & 0x10) != 0,
                };

                index += 13;

                return true;
            }
            catch(Exception exception)
            {
                if (Logger.IsOn)
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), exception);

                return false;
            }
        }
                
        /// <summary>
        /// Reads one 61-byte record with the same failure rules as the plain record. An
        /// out-of-range master index also returns false here, so the caller skips the whole record.
        /// </summary>
        internal static bool TryDeserialize(Byte[] byteArray, ref int index, out ActuatorUserMediaMultiOutput multiOutputUserMedia)
        {
            if (byteArray == null)
                throw new ArgumentNullException(nameof(byteArray), "The byte array must not be null.");

            if (byteArray.Length - index < 61)
                throw new ArgumentException("The length of the byte array must be at least 61 and the index must be less than the length - 61.");

            multiOutputUserMedia = null;

            try
            {
                var typeInfo = byteArray[index + 11];
                
                UidType uidType;

                if (!TryGetTypeInfo(byteArray[index], (typeInfo & 0x80) != 0, out uidType))
                    return false;

                UID uid;

                var uidIndex = index + 1;

                if (!ConversionExtensions.TryDeserialize(byteArray, ref uidIndex, out uid))
                    return false;

                byte master = byteArray[index + 12];

                if (master != 0xF0)
                {
                    if (master < 1 || master > 200)
                    {
                        if (Logger.IsOn)
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Error, $"The master index is out of range. Byte value: {master}");

                        return false;
                    }
                }

                multiOutputUserMedia = new ActuatorUserMediaMultiOutput
                {
                    Uid = uid,
                    UidType = uidType,
                    MasterMediaIndex = (master != 0xF0) ? (byte?)master : null,
                    Outputs = new List<ActuatorUserMediaOutput>(),
                };

                // Always produces 49 outputs numbered 0 to 48, inactive ones included. Output 0 is
                // read from the flags byte at offset 11 and output n from offset 12 + n, matching
                // Serialize.
                for (int op = 0; op < 49; ++op)
                {                    
                    int outputIndex = index + 12 + op;

                    if (op == 0)
                    {
                        outputIndex = index + 11;
                    }

                    multiOutputUserMedia.Outputs.Add(new ActuatorUserMediaOutput
                    {
                        OutputNumber = op,
                        TimeProfileIndex = (byte)(byteArray[outputIndex] & 0x0F),
                        IsActive = (byteArray[outputIndex] & 0x20) != 0,
                        IsOfficeIndividualActive = (byteArray[outputIndex] & 0x40) != 0,
                    });
                }

                index += 61;

                return true;
            }
            catch (Exception exception)
            {
                if (Logger.IsOn)
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), exception);

                return false;
            }
        }
        
        /// <summary>
        /// Maps a UID type to the type byte. Serial number and card number format 1 both give 0x08
        /// and are told apart by the 0x80 bit written in the flags byte; any type without a case
        /// yields 0x00.
        /// </summary>
        internal static Byte GetTypeInfoByte(UidType uidType)
        {
            Byte typeInfo = 0x00;

            switch (uidType)
            {
                case UidType.SerialNumber:
                case UidType.CardNumberFormat1:
                    typeInfo = 0x08;
                    break;

                case UidType.CardNumberFormat2:
                    typeInfo = 0x00;
                    break;

                case UidType.LegicNumberFormat1:
                    typeInfo = 0x01;
                    break;

                case UidType.LegicNumberFormat2:
                    typeInfo = 0x02;
                    break;

                case UidType.LegicNumberFormat3:
                    typeInfo = 0x03;
                    break;

                case UidType.LegicNumberFormat4:
                    typeInfo = 0x04;
                    break;

                case UidType.LegicNumberFormat5:
                    typeInfo = 0x05;
                    break;

                case UidType.LegicNumberFormat6:
                    typeInfo = 0x06;
                    break;

                case UidType.LegicNumberFormat7:
                    typeInfo = 0x07;
                    break;

                case UidType.KTNNumber:
                    typeInfo = 0x0E;
                    break;
            }

            return typeInfo;
        }

        /// <summary>
        /// The inverse of GetTypeInfoByte. Type byte 0x08 is a serial number when the 0x80 flag is
        /// set and card number format 1 otherwise; 0x00 is a Bluetooth UID with the flag and card
        /// number format 2 without it. Unknown type bytes return false.
        /// </summary>
        internal static bool TryGetTypeInfo(Byte typeInfo, bool flag, out UidType uidType)
        {
            switch (typeInfo)
            {
                case 0x08:
                    uidType = flag ? UidType.SerialNumber : UidType.CardNumberFormat1;
                    return true;

                case 0x00:
                    uidType = flag ? UidType.BluetoothUid : UidType.CardNumberFormat2;
                    return true;

                case 0x01:
                    uidType = UidType.LegicNumberFormat1;
                    return true;

                case 0x02:
                    uidType = UidType.LegicNumberFormat2;
                    return true;

                case 0x03:
                    uidType = UidType.LegicNumberFormat3;
                    return true;

                case 0x04:
                    uidType = UidType.LegicNumberFormat4;
                    return true;

                case 0x05:
                    uidType = UidType.LegicNumberFormat5;
                    return true;

                case 0x06:
                    uidType = UidType.LegicNumberFormat6;
                    return true;

                case 0x07:
                    uidType = UidType.LegicNumberFormat7;
                    return true;

                case 0x0E:
                    uidType = UidType.KTNNumber;
                    return true;

                // The out value is set to Unknown so it is assigned even when false is returned.
                default:
                    uidType = UidType.Unknown;
                    return false;
            }
        }
        #endregion  
    }
}
