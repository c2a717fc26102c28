/*
 * Programs, blank-checks, erases and verifies a microcontroller's flash from 0x1000 to 0x1FFFF,
 * using WinUSB vendor control transfers sent through modFunctionsWinUSB. FillS19InString loads the
 * S3 records in that range from s19FilePath into contentOfFile and a backup copy.
 * ProgramDevice(int) then consumes those records one line at a time, sending each record's data
 * with a command byte and polling a one-byte status with command 0x8F until it reads 1. Each
 * transfer carries a bank value (256 when address bit 16 is set) and the low 16 address bits with
 * their two bytes swapped. ProgramDevice() must run before VerifyDeviceMcu, which replays the same
 * records with command 135.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TordeZa
{
	[Microsoft.VisualBasic.CompilerServices.StandardModule()]
	public sealed class extendedFunctions {

		private struct CommParaType
		{
			public string LoginName;
			public string Password;
			public bool ExpertMode;
			public string DeviceType;
			public string System;
			public CriteriaType[] CriteriaType;
			public long CriteriaStep;
			public string SerialNumber;
			public string PortName;
			public string BDM_Prog_No;
		}

		

		private struct CriteriaType
		{
			public string[] ItemNo;
			public string[] ItemKey;
			public string[] ItemDesc;
			public string[] ItemAttr;
		}

		
		//''''''''''''''''''''''''''  WinUSB  ''''''''''''''''''''''''''
		
		private static string contentOfFile;
		/// <summary>
		/// Full record list left by FillS19InString, so each ProgramDevice(int) call can restart
		/// from the first record after the previous call consumed contentOfFile.
		/// </summary>
		private static string backupContentOfFile;
		/// <summary>
		/// Incremented once per kept record in FillS19InString; VerifyBlankCheck sets it to 1984,
		/// the number of 64-byte blocks it checks.
		/// </summary>
		private static int lineag = 0;
		/// <summary>
		/// While true, ProgramDevice(int) sends all-0xFF blocks instead of copying record data into
		/// Buffer.
		/// </summary>
		private static bool bBlankCheck_Enabled1 = false;
		/// <summary>
		/// Path of the S-record file read by FillS19InString; it must be set before ProgramDevice()
		/// is called.
		/// </summary>
		public static string s19FilePath;
		
		
		/// <summary>
		/// Walks the string from its last character to its first and stores each digit in
		/// iaBytes_Late from index 1 upward, so index 1 holds the least significant digit. Val
		/// yields the digits 0–9, and the comparisons map A–F in either case. Any other character
		/// counts as 0, and a '-' anywhere makes the result negative. Empty or blank input, and any
		/// exception, yield 0.
		/// </summary>
		private static long ConvertHexToLong(string sHex)
		{
			Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			bool bIsNegative_Late;
			long functionReturnValue = 0;
			try {
				int iPos_Late = 0;
				int[] iaBytes_Late = new int[1];
				if (Microsoft.VisualBasic.Strings.Len(Microsoft.VisualBasic.Strings.Trim(sHex)) == 0) {
					functionReturnValue = 0;
					return functionReturnValue;
				}

				bIsNegative_Late = false;

				for (iPos_Late = Microsoft.VisualBasic.Strings.Len(sHex); iPos_Late >= 1; iPos_Late += -1) {
					int iCurrentByte_Late = System.Convert.ToInt32(System.Math.Round(Microsoft.VisualBasic.Conversion.Val(Microsoft.VisualBasic.Strings.Mid(sHex, iPos_Late, 1))));
					if (iCurrentByte_Late == 0) {
						string sCurrentByte_Late = Microsoft.VisualBasic.Strings.UCase(Microsoft.VisualBasic.Strings.Mid(sHex, iPos_Late, 1));
						if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "A", false) == 0) {
							iCurrentByte_Late = 10;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "B", false) == 0) {
							iCurrentByte_Late = 11;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "C", false) == 0) {
							iCurrentByte_Late = 12;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "D", false) == 0) {
							iCurrentByte_Late = 13;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "E", false) == 0) {
							iCurrentByte_Late = 14;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "F", false) == 0) {
							iCurrentByte_Late = 15;
						} else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCurrentByte_Late, "-", false) == 0) {
							bIsNegative_Late = true;
						} else {
							iCurrentByte_Late = 0;
						}
					}
					// Grows the array by one slot per character; index 0 stays 0 and is never
					// read.
					iaBytes_Late = (int[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(iaBytes_Late, new int[Microsoft.VisualBasic.Information.UBound(iaBytes_Late, 1) + 1 + 1]);
					iaBytes_Late[Microsoft.VisualBasic.Information.UBound(iaBytes_Late, 1)] = iCurrentByte_Late;
				}

				functionReturnValue = iaBytes_Late[1];
				{
					var withBlock = Microsoft.VisualBasic.Information.UBound(iaBytes_Late, 1);
					for (iPos_Late = 2; iPos_Late <= withBlock; iPos_Late++) {
						// Digit k is weighted 4^(2k-2) = 16^(k-1). For "1A" the array is {0, 10,
						// 1}, so the result is 10 + 1·16 = 26.
						functionReturnValue = System.Convert.ToInt64(System.Math.Round(functionReturnValue + iaBytes_Late[iPos_Late] * System.Math.Pow(4, (iPos_Late * 2 - 2))));
					}
				}

				if (bIsNegative_Late) {
					// x − 2x negates the value, so 26 becomes −26.
					functionReturnValue = System.Convert.ToInt64(functionReturnValue - (functionReturnValue * 2));
				}
			} catch (Exception ex) {
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				functionReturnValue = 0;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
			return functionReturnValue;
		}

		
		/// <summary>
		/// Walks 1984 blocks of 64 bytes from 0x1000 through 0x1FFFF. Each block is sent as command
		/// 135 with an all-0xFF buffer, then one status byte is read with command 0x8F. The method
		/// returns false as soon as a status byte of 0xFF is read and true otherwise. Each block
		/// gets exactly one send and one status read, and a failed or other-valued status does not
		/// stop the walk.
		/// </summary>
		public static bool VerifyBlankCheck()
		{
			int usDataServerAddress_Prog = default;
			double bTimeOut_Blank_Late = default;
			int i = default;
			bool bJM128Done = false;
			bool TestVerificacion;
			byte[] Buffer = new byte[64];
			int iDir_3FFF;
			int verifyCommand;
			int iCntW;
			bool bVerifiedDone;
			byte iTries;
			bVerifiedDone = true;

			if (bBlankCheck_Enabled1) {
				iDir_3FFF = 4096;
				lineag = 1984;
			}
			
			iCntW = 0;
			
			for (int CntW = 0; CntW <= 1983; CntW++) {
				short iNumBytesTX;
				// An all-0xFF block is what the device is asked to compare with. The fill is
				// repeated for every block because the status read below overwrites Buffer[0].
				for (int jj = 0; jj <= 63; jj++) {
					Buffer[jj] = 255;
				}
				// Block 0 starts at 0x1000 and block 1983 at 0x1FFC0; from block 960 (0x10000) on,
				// the bank value becomes 256 and stays there.
				iDir_3FFF = 4096 + CntW * 64;
				if (iDir_3FFF >= 65536) {
					usDataServerAddress_Prog = 256;
				}
				iDir_3FFF = (iDir_3FFF & 65535);

				bJM128Done = false;
				iTries = 0;
				verifyCommand = 135;
				while (!bJM128Done & iTries < 1) {
					// Swaps the two bytes of the low 16 bits for the wIndex field: 0x1240 becomes
					// "1240", then 0x40·256 + 0x12 = 0x4012. iDir_3FFF is recomputed from CntW for
					// every block, so the swap never compounds.
					string DireccionFin_Prog_Hx = Microsoft.VisualBasic.Strings.Right("0000" + Microsoft.VisualBasic.Conversion.Hex(iDir_3FFF & 65535), 4);
					string FinLow_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 3, 2);
					string Finalhigh_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 1, 2);
					DireccionFin_Prog_Hx = FinLow_Prog + Finalhigh_Prog;
					iDir_3FFF = System.Convert.ToInt32(System.Math.Round(Microsoft.VisualBasic.Conversion.Val("&H" + FinLow_Prog) * 256 + Microsoft.VisualBasic.Conversion.Val("&H" + Finalhigh_Prog)));
					iNumBytesTX = 64;
					if (modFunctionsWinUSB.fnWinusb_ControlOut(System.Convert.ToByte(verifyCommand), System.Convert.ToUInt16(usDataServerAddress_Prog), System.Convert.ToUInt16(iDir_3FFF), System.Convert.ToUInt16(iNumBytesTX), Buffer)) {
						for (i = 0; i < 1 & !bJM128Done; i++) {
							TestVerificacion = modFunctionsWinUSB.fnWinusb_ControlIn(143, 0, 0, 1, ref Buffer);
							if (modFunctionsWinUSB.bDebugMode) {
								// Debug mode forces the status to 1, so every block counts as done
								// without a device.
								Buffer[0] = 1;
							}

							
							if (TestVerificacion == true & Buffer[0] == 1) {
								bJM128Done = true;
								i = 0;
							} else {
								System.Threading.Thread.Sleep(1);
								bJM128Done = false;
							}

							// A 0xFF status ends the whole check with false, and the remaining
							// blocks are not sent.
							if (Buffer[0] == 255) {
								bVerifiedDone = false;
								return bVerifiedDone;
							}
						}
					} else {
						TestVerificacion = false;
					}
					iTries += 1;
					if (iTries >= 2) {
						TestVerificacion = true;
					}
				}

				if (iTries < 3) {
					bTimeOut_Blank_Late = bTimeOut_Blank_Late + 1;
					if (modFunctionsWinUSB.bDebugMode) {
						System.Threading.Thread.Sleep(50);
					}
				}

				if (bTimeOut_Blank_Late >= 7251 & bBlankCheck_Enabled1) {
					contentOfFile = "";
					bJM128Done = true;
				}
			}

			if (Microsoft.VisualBasic.Strings.Len(contentOfFile) < 2 & bJM128Done) {
				bVerifiedDone = true;
			}
			return bVerifiedDone;
		}

		
		/// <summary>
		/// Erases from 0x1000 up to 0x1FFFF in 124 steps of 1024 bytes, sending command 0x82 with
		/// no data for each step and polling status with 0x8F. Each step gets up to three sends,
		/// each followed by up to three status reads. If all three sends fail, erasing stops at
		/// that step. The result is true when the last step tried was acknowledged, and always true
		/// in debug mode.
		/// </summary>
		public static bool EraseMemory()
		{
			bool TestVerificacion, EraseOkLate = default;
			int k = default;
			long eraseAddress = 4096;
			long i;
			string auxresp;
			ushort forDataNVMAdress_Late;
			byte Newcommand;
			byte forCommandNVM_Late;
			bool DoneLate;
			int usCurrentDataIndex_Late;
			byte iTries;
			byte[] Buffer;
			int iDir_ok = default;
			do {
				i = eraseAddress;
				forDataNVMAdress_Late = 0;
				// Bit 16 of the address selects bank value 256, as in the other transfers, which
				// covers 0x10000 and above.
				if ((eraseAddress & 65536) / 65536 == 1) {
					forDataNVMAdress_Late = 256;
				}

				forCommandNVM_Late = 143;
				Newcommand = 130; //x82 Cmd Bulk erase

				DoneLate = false;

				iTries = 0;
				// The erase request has zero length, so nothing from this buffer is sent; the
				// status read puts its one byte in Buffer[0].
				Buffer = new byte[8];
				usCurrentDataIndex_Late = 0;
				while (!DoneLate & iTries < 3) {
					auxresp = "S:" + Microsoft.VisualBasic.Conversion.Str(usCurrentDataIndex_Late) + "  Dir ini: " + Microsoft.VisualBasic.Conversion.Hex(i) + "  Dir Fin: " + Microsoft.VisualBasic.Conversion.Hex(iDir_ok);

					// The same byte swap, read here as one four-digit hex number: 0x1400 gives
					// "1400", swapped to "0014", so i = 0x14.
					string DireccionFin_Prog_Hx = Microsoft.VisualBasic.Strings.Right("0000" + Microsoft.VisualBasic.Conversion.Hex(eraseAddress & 65535), 4);
					string FinLow_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 3, 2);
					string Finalhigh_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 1, 2);
					DireccionFin_Prog_Hx = FinLow_Prog + Finalhigh_Prog;
					i =  System.Convert.ToInt64(System.Math.Round(Microsoft.VisualBasic.Conversion.Val("&H" + DireccionFin_Prog_Hx)));
					
					if (modFunctionsWinUSB.fnWinusb_ControlOut(Newcommand, forDataNVMAdress_Late, System.Convert.ToUInt16(i), 0, Buffer)) {
						for (k = 0; k < 3 & !DoneLate; k++) {
							TestVerificacion = modFunctionsWinUSB.fnWinusb_ControlIn(forCommandNVM_Late, 0, 0, 1, ref Buffer);
							if (modFunctionsWinUSB.bDebugMode) {
								Buffer[0] = 1;
							}
							if (TestVerificacion == true & Buffer[0] == 1) {
								DoneLate = true;
								k = 0;
								usCurrentDataIndex_Late += 1;
							} else {
								TestVerificacion = true;
							}
						}
					}
					iTries += 1;
				}

				// All three tries failed; setting 131071 makes the += 1024 below exceed the limit
				// and break, which skips every later step.
				if (iTries >= 3) {
					contentOfFile = "";
					eraseAddress = 131071;
				} else {
					if (modFunctionsWinUSB.bDebugMode) {
						System.Threading.Thread.Sleep(50);
					}
				}

				eraseAddress += 1024;
				if (eraseAddress > 131071) {
					break;
				}
			} while (true);

			if (DoneLate) {
				EraseOkLate = true;
			}

			if (modFunctionsWinUSB.bDebugMode) {
				EraseOkLate = true;
			}
			return EraseOkLate;
		}

		
		/// <summary>
		/// Loads the S-record file and writes every kept record with command 129; the backup copy
		/// this leaves is what VerifyDeviceMcu replays later.
		/// </summary>
		public static bool ProgramDevice()
		{
			bool bProgramDeviceRes;
			FillS19InString();
			bProgramDeviceRes = ProgramDevice(129);
			return bProgramDeviceRes;
		}

		
		/// <summary>
		/// Sends every stored record to the device with intCommand, one control transfer per
		/// record, then polls the 0x8F status until it reads 1. Each record gets up to three sends,
		/// each followed by up to three status reads 1 ms apart. A record that is never
		/// acknowledged makes the result false, but the remaining records are still sent. True
		/// therefore means every record was acknowledged.
		/// </summary>
		private static bool ProgramDevice(int intCommand)
		{
			bool TestVerificacion;
			byte[] Buffer = new byte[64];
			bool bJM128Done;
			byte iTries;
			int iTimeOutSend3;
			ushort usDataNVNAdress_Late;
			int iCntRead_Late = 0;
			bool bListo = false;
			bool bAllDone_Late = true;

			iTimeOutSend3 = 0;
			iTries = 0;
			usDataNVNAdress_Late = 0;
			
			if (bBlankCheck_Enabled1) {
				contentOfFile = "     ";
			}

			// Restarts from the full record list, so the method can run again after an earlier run
			// emptied contentOfFile.
			contentOfFile = backupContentOfFile;

			while (Microsoft.VisualBasic.Strings.Len(contentOfFile) > 2) {
				// Stored lines end in "\r\n", so splitting at "\n" leaves a trailing "\r" in
				// sEditLine_Late, past every field read below. After the last record,
				// contentOfFile is empty and the loop ends.
				int iCurrentDataIndex_Late = Microsoft.VisualBasic.Strings.InStr(contentOfFile, "\n", Microsoft.VisualBasic.CompareMethod.Binary);
				string sEditLine_Late = "";
				if (iCurrentDataIndex_Late != 0) {
					sEditLine_Late = Microsoft.VisualBasic.Strings.Mid(contentOfFile, 1, iCurrentDataIndex_Late - 1);
					contentOfFile = Microsoft.VisualBasic.Strings.Mid(contentOfFile, iCurrentDataIndex_Late + 1, Microsoft.VisualBasic.Strings.Len(contentOfFile));
				}

				// A stored record holds the S3 byte count in chars 1–2, the 32-bit address in
				// chars 3–10, then the data, then one checksum byte. The count covers 4 address
				// bytes, the data and the checksum, so the data has count − 5 bytes.
				ushort usBytesInBuffer_Late = System.Convert.ToUInt16(System.Math.Round(Microsoft.VisualBasic.Conversion.Val("&h" + Microsoft.VisualBasic.Strings.Mid(sEditLine_Late, 1, 2))));
				long iDir = ConvertHexToLong(Microsoft.VisualBasic.Strings.Mid(sEditLine_Late, 3, 8));
				
				// Bytes past the record's data stay 0xFF, and this also clears the status byte
				// left in Buffer[0] by the previous record.
				for (int jj = 0; jj <= 63; jj++) {
					Buffer[jj] = 255;
				}
				
				if (!bBlankCheck_Enabled1) {
					string res = "";
					// Record byte n sits at char 2n+1, so data starts at n = 5 (char 11) and stops
					// before the checksum at byte count. For example, count 0x15 fills
					// Buffer[0..15] with 16 bytes. Buffer holds 64 bytes, so a record may carry at
					// most 64 data bytes (count ≤ 0x45).
					for (int CntWrite_Late = 5; CntWrite_Late <= usBytesInBuffer_Late - 1; CntWrite_Late++) {
						Buffer[CntWrite_Late - 5] = System.Convert.ToByte(System.Math.Round(Microsoft.VisualBasic.Conversion.Val("&h" + Microsoft.VisualBasic.Strings.Mid(sEditLine_Late, CntWrite_Late * 2 + 1, 2))));
						res = res + Microsoft.VisualBasic.Strings.Right("00" + Microsoft.VisualBasic.Conversion.Hex(Buffer[CntWrite_Late - 5]), 2) + " ";
					}
				}
				
				byte forCommandNVM_Late = 143; // &H8F
				bJM128Done = false;
				iTries = 0;
				while (!bJM128Done & iTries < 3) {
					if (usBytesInBuffer_Late < 8) {
						TestVerificacion = true;
					}

					// The address is parsed again on every try because the previous try overwrote
					// iDir with its byte-swapped form.
					iDir = ConvertHexToLong(Microsoft.VisualBasic.Strings.Mid(sEditLine_Late, 3, 8));
					usDataNVNAdress_Late = 0;
					if ((iDir & 65536) / 65536 == 1) {
						usDataNVNAdress_Late = 256;
					}
					string DireccionFin_Prog_Hx = Microsoft.VisualBasic.Strings.Right("0000" + Microsoft.VisualBasic.Conversion.Hex(iDir & 65535), 4);
					string FinLow_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 3, 2);
					string Finalhigh_Prog = Microsoft.VisualBasic.Strings.Mid(DireccionFin_Prog_Hx, 1, 2);
					DireccionFin_Prog_Hx = FinLow_Prog + Finalhigh_Prog;
					iDir =  System.Convert.ToInt64(System.Math.Round(Microsoft.VisualBasic.Conversion.Val("&H" + FinLow_Prog) * 256 + Microsoft.VisualBasic.Conversion.Val("&H" + Finalhigh_Prog)));
					int iNumBytesTX_Late = 0;
					// The transfer length is the data byte count only; the address and checksum
					// are not sent as data.
					iNumBytesTX_Late = usBytesInBuffer_Late - 5;
					if (modFunctionsWinUSB.fnWinusb_ControlOut(System.Convert.ToByte(intCommand), usDataNVNAdress_Late, System.Convert.ToUInt16(iDir), System.Convert.ToUInt16(iNumBytesTX_Late), Buffer)) {
						for (iCntRead_Late = 0; iCntRead_Late < 3 & !bJM128Done; iCntRead_Late++) {
							System.Threading.Thread.Sleep(1);
							TestVerificacion = modFunctionsWinUSB.fnWinusb_ControlIn(forCommandNVM_Late,
							0, 0, 1, ref Buffer);
							if (modFunctionsWinUSB.bDebugMode) {
								Buffer[0] = 1;
							}
							
							if (TestVerificacion == true & Buffer[0] == 1) {
								bJM128Done = true;
								iCntRead_Late = 0;
							} else {
								System.Threading.Thread.Sleep(1);
								bJM128Done = false;
							}
						}
					} else {
						TestVerificacion = false;
					}
					iTries += 1;
					if (iTries >= 2) {
						TestVerificacion = true;
					}
				}
				
				// The failure is remembered, but the loop goes on with the next record.
				if (!bJM128Done) {
					bAllDone_Late = false;
				}
				if (iTries < 3) {
					iTimeOutSend3 = iTimeOutSend3 + 1;
					if (modFunctionsWinUSB.bDebugMode) {
						System.Threading.Thread.Sleep(50);
					}
				}

				if (iTimeOutSend3 >= 7251 & bBlankCheck_Enabled1) {
					contentOfFile = "";
					bJM128Done = true;
				}
			}

			bListo = bAllDone_Late;
			return bListo;
		}

		
		/// <summary>
		/// Reads s19FilePath line by line and keeps only S3 records whose address (chars 5–12) lies
		/// within 0x1000–0x1FFFF. Each kept record is stored in contentOfFile without its "S3"
		/// prefix and followed by "\r\n"; every other non-empty line is counted and dropped. The
		/// result is copied into backupContentOfFile, which ProgramDevice(int) restores from. The
		/// reader uses a byte-order mark if one is present, otherwise the system default encoding.
		/// </summary>
		private static void FillS19InString()
		{
			long iCountLinesS1;
			long iCountLinesRest;
			System.IO.StreamReader SR = new System.IO.StreamReader(s19FilePath, System.Text.Encoding.Default, true);
			byte iTries = 0;
			contentOfFile = "";
			iCountLinesS1 = 0;
			iCountLinesRest = 0;
			
			while (SR.Peek() != -1) {
				string text_line = SR.ReadLine();
				if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(text_line, "", false) != 0) {
					if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Microsoft.VisualBasic.Strings.Mid(text_line, 1, 2), "S3", false) == 0 & ConvertHexToLong(Microsoft.VisualBasic.Strings.Mid(text_line, 5, 8)) <= ConvertHexToLong("1FFFF") & ConvertHexToLong(Microsoft.VisualBasic.Strings.Mid(text_line, 5, 8)) >= ConvertHexToLong("1000")) {
						iCountLinesS1 += 1;
						contentOfFile = contentOfFile + Microsoft.VisualBasic.Strings.Mid(text_line, 3, Microsoft.VisualBasic.Strings.Len(text_line)) + "\r\n";
						lineag = lineag + 1;
					} else {
						iCountLinesRest += 1;
						iTries = 0;
					}
				}
			}

			SR.Close();
			backupContentOfFile = contentOfFile;
		}

		
		/// <summary>
		/// Replays the records from the last FillS19InString with command 135 instead of 129; the
		/// pass/fail result is discarded.
		/// </summary>
		public static void VerifyDeviceMcu()
		{
			ProgramDevice(135);
		}
	}
}
