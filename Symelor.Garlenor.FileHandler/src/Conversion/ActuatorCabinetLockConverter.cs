/*
 * Converts an actuator's cabinet lock settings between an ACT_CABINETLOCK block and an
 * ActuatorCabinetLock. On the wire, the operation mode is one 16-bit CabinetlockOperationMode
 * value (Open, Closed or Smart). The object splits this into an OperationMode and a LockBehaviour:
 * ToObject expands the value and ToBlock folds it back. ToObject merges into any existing
 * CabinetLock rather than replacing it. ToBlock always writes the locker number, using four zero
 * bytes when it has no usable value.
 */
using System;
using System.Reflection;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    internal class ActuatorCabinetLockConverter : IConverter<ActuatorFile>
    {
        public string TagIdentifier => "ACT_CABINETLOCK";
        public int SequenceIndex => 8;

        /// <summary>
        /// Reads one ACT_CABINETLOCK block. Sub-tags set fields in the order they appear, and a
        /// later duplicate overwrites an earlier one.
        /// </summary>
        public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
        {
            if (Logger.IsOn)
            {
                Logger.Log(MethodBase.GetCurrentMethod());
            }

            ValidationResult.EnsureNotNull(ref validationResult);

            if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
            {
                return;
            }

            // Reusing the existing object keeps fields from an earlier read that this block does
            // not set. It is assigned back only after the loop, so a handled block always leaves a
            // non-null CabinetLock.
            ActuatorCabinetLock cabinetLock = actuatorFile.CabinetLock ?? new ActuatorCabinetLock();
            foreach (Block subBlock in block.SubBlocks)
            {
                try
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "CABINETLOCK_NUMBER":
                            {
                                uint number = subBlock.Data.ToUInt32LittleEndian();
                                // Only values from 1 to 0xFFFFFFFD are accepted. A value of 0,
                                // 0xFFFFFFFE or 0xFFFFFFFF leaves LockerNumber as it was, so the
                                // four zero bytes that ToBlock writes for "no number" change
                                // nothing.
                                if (number > 0 && number < 0xFFFFFFFE)
                                {
                                    cabinetLock.LockerNumber = number;
                                }
                            }
                            break;
                        case "CABINETLOCK_OPERATION_MODE":
                            {
                                // Open_Mode maps to Single_Lock with Allow_Open, Closed_Mode to
                                // Single_Lock with Force_Closed, and Smart_Mode to Multi_Lock with
                                // Force_Closed. Any other value is logged and leaves both fields
                                // unchanged.
                                CabinetlockOperationMode operationMode = (CabinetlockOperationMode)subBlock.Data.ToUInt16LittleEndian();
                                switch (operationMode)
                                {
                                    case CabinetlockOperationMode.Open_Mode:
                                        cabinetLock.OperationMode = CabinetLockOperationMode.Single_Lock;
                                        cabinetLock.LockBehaviour = CabinetLockLockBehaviour.Allow_Open;
                                        break;
                                    case CabinetlockOperationMode.Closed_Mode:
                                        cabinetLock.OperationMode = CabinetLockOperationMode.Single_Lock;
                                        cabinetLock.LockBehaviour = CabinetLockLockBehaviour.Force_Closed;
                                        break;
                                    case CabinetlockOperationMode.Smart_Mode:
                                        cabinetLock.OperationMode = CabinetLockOperationMode.Multi_Lock;
                                        cabinetLock.LockBehaviour = CabinetLockLockBehaviour.Force_Closed;
                                        break;
                                    default:
                                        if (Logger.IsOn)
                                        {
                                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                                                $"CabinetlockOperationMode enum value not supported! Value: {operationMode}"
                                            );
                                        }
                                        break;
                                }
                            }
                            break;
                        case "CABINETLOCK_SETTINGS":
                            // Only the first byte is used, matching the one-byte-plus-pad layout
                            // that ToBlock writes.
                            cabinetLock.Settings = (CabinetlockSettings)subBlock.Data[0];
                            break;
                        default:
                            // Unknown sub-tags are passed on with the whole actuatorFile.
                            ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                            $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exception}"
                        );
                    }
                }
            }
            actuatorFile.CabinetLock = cabinetLock;
        }

        /// <summary>
        /// Does nothing when CabinetLock is null. Otherwise it adds the block to block.SymelorFile
        /// and writes operation mode, number and settings, in that order.
        /// </summary>
        public void ToBlock(ActuatorFile actuatorFile, Block block)
        {
            ActuatorCabinetLock? cabinetLock = actuatorFile.CabinetLock;

            if (cabinetLock is null)
            { return; }

            SymelorFile symelorFile = block.SymelorFile;

            Block actuatorTag = new Block(TagInfo.InstanceActuator, TagIdentifier);
            symelorFile.AddSubBlock(actuatorTag);

            // Depending on the operation mode and lock behaviour the value must be different
            if (cabinetLock.OperationMode == CabinetLockOperationMode.Single_Lock)
            {
                // For Single_Lock, Allow_Open becomes Open_Mode and Force_Closed becomes
                // Closed_Mode. Any other behaviour writes no operation mode sub-block at all, and
                // only a warning is logged.
                switch (cabinetLock.LockBehaviour)
                {
                    case CabinetLockLockBehaviour.Allow_Open:
                        {
                            // Convert.ToUInt16 takes the enum's numeric value, which is then
                            // written as two little-endian bytes, the width ToObject reads.
                            ushort operationMode = Convert.ToUInt16(CabinetlockOperationMode.Open_Mode);
                            actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator,
                                "CABINETLOCK_OPERATION_MODE", operationMode.ToByteArrayLittleEndian()));
                            break;
                        }
                    case CabinetLockLockBehaviour.Force_Closed:
                        {
                            ushort operationMode = Convert.ToUInt16(CabinetlockOperationMode.Closed_Mode);
                            actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator,
                                "CABINETLOCK_OPERATION_MODE", operationMode.ToByteArrayLittleEndian()));
                            break;
                        }
                    default:
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning,
                                $"CabinetLockLockBehaviour enum value not supported! Value: {cabinetLock.LockBehaviour}"
                            );
                        }
                        break;
                }
            }
            else
            {
                // Every mode other than Single_Lock is written as Smart_Mode, and LockBehaviour is
                // not encoded. Read back, it becomes Multi_Lock with Force_Closed.
                ushort operationMode = Convert.ToUInt16(CabinetlockOperationMode.Smart_Mode);
                actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator,
                    "CABINETLOCK_OPERATION_MODE", operationMode.ToByteArrayLittleEndian()));
            }

            // A null, 0 or 0xFFFFFFFF number falls through to the zero-filled branch, so
            // CABINETLOCK_NUMBER is written in every case.
            if (cabinetLock.LockerNumber is not null && cabinetLock.LockerNumber != 0 &&
                cabinetLock.LockerNumber != 0xFFFFFFFF)
            {
                actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator,
                    "CABINETLOCK_NUMBER", Convert.ToUInt32(cabinetLock.LockerNumber.Value).ToByteArrayLittleEndian()));
            }
            else
            {
                actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator,
                    "CABINETLOCK_NUMBER", new byte[4]));
            }

            // Settings are written only when set, as one byte followed by a zero pad byte.
            if (cabinetLock.Settings is not null)
            {
                byte[] bytes = new byte[] { (byte)cabinetLock.Settings, 0 };
                actuatorTag.AddSubBlock(new Block(TagInfo.InstanceActuator, "CABINETLOCK_SETTINGS", bytes));
            }
        }
    }
}
