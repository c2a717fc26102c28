/*
 * Converts the ACT_MACROS block of an actuator file to and from an ActuatorSpecialTags object,
 * which holds application blocks, fabrication blocks and single application bytes. ToObject reads
 * each known sub-block at fixed byte positions. Multi-byte fields are little-endian, and a zero
 * alignment byte follows each single-byte field. Unknown tags go to ExtensionTagsConverter.
 * ToBlock writes the same layouts back and pads each payload to an even length.
 */
using System;
using System.Reflection;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.FileHandler.Conversion
{
	internal class ActuatorSpecialTagsConverter : IConverter<ActuatorFile>
	{
		public string TagIdentifier => "ACT_MACROS";

		public int SequenceIndex => 90;

		public void ToObject(Block block, ActuatorFile actuatorFile, ref ValidationResult validationResult)
		{
			if (Logger.IsOn)
				Logger.Log(MethodBase.GetCurrentMethod());

			// Makes sure a result object exists before the default branch passes it to
			// ExtensionTagsConverter.
			ValidationResult.EnsureNotNull(ref validationResult);

			// For a leaf block or any other tag, the method returns here and SpecialTags is left
			// unchanged.
			if (block.IsLeaf || block.TagIdentifier != TagIdentifier)
				return;

			var actuatorSpecial = new ActuatorSpecialTags();

			foreach (var subBlock in block.SubBlocks)
			{
				// Each sub-block is decoded on its own, so a short or malformed one is only
				// logged. Its entry is never added, and the remaining sub-blocks are still read.
				try
				{
					var byteIndex = 0;

					switch (subBlock.TagIdentifier)
					{
						case "MACRO_SET_APP_BLOCK":
							{
								var applicationBlock = new ActuatorApplicationBlock();
								// The layout is id, pad, 4-byte offset, 2-byte length, then data.
								// A length of 3 reads data bytes 8 to 10.
								applicationBlock.DatabaseId = subBlock.Data[byteIndex++];
								byteIndex++;
								applicationBlock.Offset = subBlock.Data.ToUInt32LittleEndian(ref byteIndex);
								var bytes = subBlock.Data.ToUInt16LittleEndian(ref byteIndex);
								applicationBlock.Data = subBlock.Data.ToByteArray(ref byteIndex, bytes);

								actuatorSpecial.ApplicationData.Add(applicationBlock);
								break;
							}
						case "MACRO_SET_FAB_BLOCK":
							{
								var fabricationBlock = new ActuatorFabricationBlock();
								// The layout is offset, pad, length, pad, so the data starts at
								// index 4.
								fabricationBlock.Offset = subBlock.Data[byteIndex++];
								byteIndex++;
								var bytes = subBlock.Data[byteIndex++];
								byteIndex++;
								fabricationBlock.Data = subBlock.Data.ToByteArray(ref byteIndex, bytes);

								actuatorSpecial.FabricationData.Add(fabricationBlock);
								break;
							}
						case "MACRO_SET_BIT":
							{
								var applicationByte = new ActuatorApplicationByte();
								applicationByte.DatabaseId = subBlock.Data[byteIndex++];
								byteIndex++;
								applicationByte.Offset = subBlock.Data.ToUInt32LittleEndian(ref byteIndex);
								// The mask sits at byte 6 and the value at byte 8. Each is
								// followed by a pad, which gives the same 10 bytes that ToBlock
								// writes.
								applicationByte.BitMask = subBlock.Data[byteIndex++];
								byteIndex++;
								applicationByte.Data = subBlock.Data[byteIndex++];
								byteIndex++;

								actuatorSpecial.ApplicationBytes.Add(applicationByte);
								break;
							}
						default:
							ExtensionTagsConverter.Convert(subBlock, actuatorFile, ref validationResult);
							break;
					}
				}
				catch (Exception exception)
				{
					if (Logger.IsOn)
						Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, $"A tag could not be deserialized. Tag: {subBlock.TagIdentifier}; Exception: {exception}");
				}
			}

			// Replaces any earlier SpecialTags, even when no sub-block could be decoded.
			actuatorFile.SpecialTags = actuatorSpecial;
		}

		public void ToBlock(ActuatorFile actuatorFile, Block block)
		{
			var actuatorSpecial = actuatorFile.SpecialTags;

			if (actuatorSpecial == null)
				return;

			// The ACT_MACROS block is attached to the owning file, not as a child of the block
			// passed in.
			var file = block.SymelorFile;
			var specialBlock = new Block(TagInfo.InstanceActuator, TagIdentifier);
			file.AddSubBlock(specialBlock);

			var applicationData = actuatorSpecial.ApplicationData;
			if (applicationData != null)
			{
				foreach (var applicationBlock in applicationData)
				{
					var data = applicationBlock.Data;
					// Convert.ToUInt16 throws OverflowException for data longer than 65535 bytes.
					var dataLength = Convert.ToUInt16(data.Length);
					// An 8-byte header plus data, rounded up to an even size. For 3 data bytes
					// this is 8 + 3 + 1 = 12.
					var blockData = new byte[8 + dataLength + (8 + dataLength) % 2];

					var byteIndex = 0;
					blockData[byteIndex++] = Convert.ToByte(applicationBlock.DatabaseId);
					blockData[byteIndex++] = 0; // Alignment byte
					Convert.ToUInt32(applicationBlock.Offset).ToByteArrayLittleEndian(blockData, ref byteIndex);
					Convert.ToUInt16(dataLength).ToByteArrayLittleEndian(blockData, ref byteIndex);
					data.ToByteArrayPadded(blockData, ref byteIndex, 2);

					specialBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MACRO_SET_APP_BLOCK", blockData));
				}
			}

			var fabricationData = actuatorSpecial.FabricationData;
			if (fabricationData != null)
			{
				foreach (var fabricationBlock in fabricationData)
				{
					var data = fabricationBlock.Data;
					// Convert.ToByte throws for data longer than 255 bytes, which is the limit of
					// the one-byte length field.
					var dataLength = Convert.ToByte(data.Length);
					// A 4-byte header plus data, rounded up to even. For 5 data bytes this is 4 +
					// 5 + 1 = 10.
					var blockData = new byte[4 + dataLength + (4 + dataLength) % 2];

					var byteIndex = 0;
					blockData[byteIndex++] = Convert.ToByte(fabricationBlock.Offset);
					blockData[byteIndex++] = 0; // Alignment byte
					blockData[byteIndex++] = Convert.ToByte(dataLength);
					blockData[byteIndex++] = 0; // Alignment byte
					data.ToByteArrayPadded(blockData, ref byteIndex, 2);

					specialBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MACRO_SET_FAB_BLOCK", blockData));
				}
			}

			var applicationBytes = actuatorSpecial.ApplicationBytes;
			if (applicationBytes != null)
			{
				foreach (var applicationByte in applicationBytes)
				{
					// The size is fixed: id, pad, 4-byte offset, mask, pad, value, pad.
					var blockData = new byte[10];

					var byteIndex = 0;
					blockData[byteIndex++] = Convert.ToByte(applicationByte.DatabaseId);
					blockData[byteIndex++] = 0; // Alignment byte
					Convert.ToUInt32(applicationByte.Offset).ToByteArrayLittleEndian(blockData, ref byteIndex);
					blockData[byteIndex++] = applicationByte.BitMask;
					blockData[byteIndex++] = 0; // Alignment byte
					blockData[byteIndex++] = Convert.ToByte(applicationByte.Data);
					blockData[byteIndex++] = 0; // Alignment byte

					specialBlock.AddSubBlock(new Block(TagInfo.InstanceActuator, "MACRO_SET_BIT", blockData));
				}
			}
		}
	}
}
