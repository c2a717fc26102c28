using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordeZa;
using Xunit;

namespace TordeZa.Tests
{
	/// <summary>
	/// Runs TordeZa in the order of the B-web 91 08 update step (Bweb9108UpdateHelper) against the
	/// FslWinusb_v2.dll stand-in in stubs/fslwinusb.
	/// </summary>
	public class FlashTests
	{
		[Fact]
		public void UpdateErasesBlankChecksProgramsAndVerifiesTheS19File()
		{
			Open();
			string path = WriteS19(0x5A);
			extendedFunctions.s19FilePath = path;

			Assert.True(extendedFunctions.EraseMemory());
			Assert.True(extendedFunctions.VerifyBlankCheck());
			Assert.True(extendedFunctions.ProgramDevice());
			extendedFunctions.VerifyDeviceMcu();
			Assert.Equal(1, ReadStatus());

			// Back to standard mode: the bootloader leaves the bus, so a further step fails.
			Assert.True(modFunctionsWinUSB.fnWinusb_ControlOut(0x85, 0x00, 0x00, 0x00, new byte[12]));
			Assert.False(modFunctionsWinUSB.fnWinusbAlive());
			Assert.False(extendedFunctions.EraseMemory());
			Assert.False(extendedFunctions.ProgramDevice());
			modFunctionsWinUSB.bJM128_Working = false;
			File.Delete(path);
		}

		[Fact]
		public void VerifyFailsWhenTheFlashHoldsOtherData()
		{
			Open();
			string path = WriteS19(0x5A);
			extendedFunctions.s19FilePath = path;
			Assert.True(extendedFunctions.EraseMemory());
			Assert.True(extendedFunctions.ProgramDevice());

			// Programmed over without an erase, the flash holds neither file.
			string other = WriteS19(0xA5);
			extendedFunctions.s19FilePath = other;
			Assert.True(extendedFunctions.ProgramDevice());
			extendedFunctions.VerifyDeviceMcu();
			Assert.Equal(255, ReadStatus());
			File.Delete(path);
			File.Delete(other);
		}

		[Fact]
		public void BlankCheckFailsOnProgrammedFlash()
		{
			Open();
			string path = WriteS19(0x5A);
			extendedFunctions.s19FilePath = path;
			Assert.True(extendedFunctions.ProgramDevice());
			Assert.False(extendedFunctions.VerifyBlankCheck());

			// Erased, then one byte programmed past the first block.
			Assert.True(extendedFunctions.EraseMemory());
			Assert.True(modFunctionsWinUSB.fnWinusb_ControlOut(0x81, 0, 0x4010, 1, new byte[] { 0 }));
			Assert.False(extendedFunctions.VerifyBlankCheck());
			File.Delete(path);
		}

		private static void Open()
		{
			modFunctionsWinUSB.bJM128_Working = modFunctionsWinUSB.fnWinusb_OpenConfig_DeviceB();
			Assert.True(modFunctionsWinUSB.bJM128_Working);
			Assert.True(modFunctionsWinUSB.fnWinusbAlive());
		}

		/// <summary>
		/// The bootloader's status byte (request 0x8F): 1 done, 255 the last compare failed.
		/// </summary>
		private static byte ReadStatus()
		{
			byte[] status = new byte[1];
			Assert.True(modFunctionsWinUSB.fnWinusb_ControlIn(0x8F, 0, 0, 1, ref status));
			return status[0];
		}

		/// <summary>
		/// An S19 file with 16-byte S3 records at 0x1000, 0x1010 and 0x10000 (where address bit 16
		/// goes into wValue) holding pattern ^ i, and one at 0x20000, past the range TordeZa flashes.
		/// </summary>
		private static string WriteS19(byte pattern)
		{
			List<string> lines = new List<string> { "S00600004844521B" };
			foreach (uint address in new uint[] { 0x1000, 0x1010, 0x10000, 0x20000 }) {
				List<byte> record = new List<byte> { 21, (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address };
				for (int i = 0; i < 16; i++) {
					record.Add((byte)(pattern ^ i));
				}
				record.Add((byte)~record.Sum(b => b));
				lines.Add("S3" + BitConverter.ToString(record.ToArray()).Replace("-", ""));
			}
			lines.Add("S70500000000FA");
			string path = Path.GetTempFileName();
			File.WriteAllLines(path, lines);
			return path;
		}
	}
}
