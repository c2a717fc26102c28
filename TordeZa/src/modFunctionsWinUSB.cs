/*
 * Holds the shared WinUSB state and wraps it in helpers that return bool: one FslWinusb device
 * object, the interface descriptor, up to four pipe descriptions and global flags. The helpers
 * cover pipe reads and writes and vendor control transfers. fnWinusb_OpenConfig_DeviceB fills
 * sWinusb and the pipe fields, whose PipeIds the pipe helpers then use. The control helpers return
 * false without any transfer unless bJM128_Working is true. With bDebugMode set, each transfer
 * helper returns true at once without touching the device or the buffers (for the control helpers,
 * only once bJM128_Working passes).
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TordeZa
{
	[Microsoft.VisualBasic.CompilerServices.StandardModule()]
	public sealed class modFunctionsWinUSB {
		
		//'''''''''''''''''''''''''' WinUSB '''''''''''''''''''''''''''
		
		[DllImport("kernel32", EntryPoint = "GetLastError", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		private static extern long GetLastError();
		
		
		//Generic variables
		
		public static int icuentams;
		/// <summary>
		/// Checked before debug mode in both control helpers, so while it is false they fail even
		/// in debug mode.
		/// </summary>
		public static bool bJM128_Working;
		public static bool bWrite_Good;
		public static bool bRead_Good;
		/// <summary>
		/// Interface descriptor from the open call; its bNumEndpoints decides which of the ep0..ep3
		/// fields get filled.
		/// </summary>
		public static USB_INTERFACE_DESCRIPTOR sWinusb;
		/// <summary>
		/// Pipe descriptions by index; each write or read helper takes PipeId from its matching
		/// field, so a pipe beyond bNumEndpoints is never queried.
		/// </summary>
		public static FslWinusb.FslWinusb.WINUSB_PIPE_INFORMATION sWinusb_ep0;
		public static FslWinusb.FslWinusb.WINUSB_PIPE_INFORMATION sWinusb_ep1;
		public static FslWinusb.FslWinusb.WINUSB_PIPE_INFORMATION sWinusb_ep2;
		public static FslWinusb.FslWinusb.WINUSB_PIPE_INFORMATION sWinusb_ep3;
		public static bool bPlotRightToLeft = false;
		public static bool bWindowsBussy = false;
		public static bool bridge_working = false;
		public static bool bDebugMode = false;

		public static byte[] baWinusb_buffer_out = new byte[16];
		public static byte[] baWinusb_buffer_out32 = new byte[32];
		public static byte[] baWinusb_buffer_in = new byte[16];
		public static byte[] baWinusb_buffer_in32 = new byte[32];
		public static bool bgADC_started = false;
		public static bool conectado;
		/// <summary>
		/// The single device object behind every pipe, query and control call in this module.
		/// </summary>
		private static FslWinusb.FslWinusb gobjmyDevice = new FslWinusb.FslWinusb();

		/// <summary>
		/// Trims the value's text form, replaces the caller's argument with that string, and
		/// left-pads a one-character result with "0". For example, 5 gives "05", " A " gives "0A",
		/// and "1F" is unchanged.
		/// </summary>
		public static string fnHexa(ref object valor)
		{
			valor = Microsoft.VisualBasic.Strings.Trim(Microsoft.VisualBasic.CompilerServices.Conversions.ToString(valor));
			string functionReturnValue = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(valor);
			if (Microsoft.VisualBasic.Strings.Len(valor) == 1) {
				functionReturnValue = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.CompilerServices.Operators.ConcatenateObject("0", valor));
			}
			return functionReturnValue;
		}
		
		
		/// <summary>
		/// Passes through to the device object; in debug mode it returns true and leaves
		/// PipeInformation untouched.
		/// </summary>
		public static bool fnWinusb_QueryPipe(byte AlternateInterfaceNumber, byte PipeIndex, ref FslWinusb.FslWinusb.WINUSB_PIPE_INFORMATION PipeInformation)
		{
			bool functionReturnValue = false;
			if (bDebugMode) {
				return true;
			}

			functionReturnValue = gobjmyDevice.usb_QueryPipe(AlternateInterfaceNumber, PipeIndex, ref PipeInformation);
			return functionReturnValue;
		}

		
		/// <summary>
		/// Writes BufferLength bytes to pipe 0 and returns true only when the full length is
		/// reported written. The four write helpers differ only in the pipe field they use.
		/// </summary>
		public static bool fnWinusb_Write_Pipe0(byte[] Buffer, int BufferLength)
		{
			bool functionReturnValue = false;
			uint nBytesWriten = 0;

			if (bDebugMode) {
				return true;
			}

			bWrite_Good = false;
			
			// Success is judged by the reported byte count alone, not by the call's own return
			// value.
			gobjmyDevice.usb_WritePipe(sWinusb_ep0.PipeId, ref Buffer, BufferLength, ref nBytesWriten);
			
			if (nBytesWriten == BufferLength) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Write_Pipe1(byte[] Buffer, int BufferLength)
		{
			bool functionReturnValue = false;
			uint nBytesWriten = 0;

			if (bDebugMode) {
				return true;
			}

			bWrite_Good = false;
			
			gobjmyDevice.usb_WritePipe(sWinusb_ep1.PipeId, ref Buffer, BufferLength, ref nBytesWriten);

			if (nBytesWriten == BufferLength) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Write_Pipe2(byte[] Buffer, int BufferLength)
		{
			bool functionReturnValue = false;
			uint nBytesWriten = 0;

			if (bDebugMode) {
				return true;
			}

			bWrite_Good = false;
			
			gobjmyDevice.usb_WritePipe(sWinusb_ep2.PipeId, ref Buffer, BufferLength, ref nBytesWriten);

			if (nBytesWriten == BufferLength) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Write_Pipe3(byte[] Buffer, int BufferLength)
		{
			bool functionReturnValue = false;
			uint nBytesWriten = 0;

			if (bDebugMode) {
				return true;
			}

			bWrite_Good = false;
			
			gobjmyDevice.usb_WritePipe(sWinusb_ep3.PipeId, ref Buffer, BufferLength, ref nBytesWriten);

			if (nBytesWriten == BufferLength) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		/// <summary>
		/// Reads into buffer_in and succeeds only on a full-length read. As with the writes, the
		/// four read helpers differ only in the pipe used, and Read_Pipe3 also resets icuentams.
		/// </summary>
		public static bool fnWinusb_Read_Pipe0(ref byte[] buffer_in, int BufferLenght)
		{
			bool functionReturnValue = false;
			uint nBytesRead = 0;

			if (bDebugMode) {
				return true;
			}

			bRead_Good = false;
			
			gobjmyDevice.usb_ReadPipe(sWinusb_ep0.PipeId, ref buffer_in, BufferLenght, ref nBytesRead);
			
			if (nBytesRead == BufferLenght) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Read_Pipe1(ref byte[] buffer_in, int BufferLenght)
		{
			bool functionReturnValue = false;
			uint nBytesRead = 0;

			if (bDebugMode) {
				return true;
			}

			bRead_Good = false;
			
			gobjmyDevice.usb_ReadPipe(sWinusb_ep1.PipeId, ref buffer_in, BufferLenght, ref nBytesRead);
			
			if (nBytesRead == BufferLenght) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Read_Pipe2(ref byte[] buffer_in, int BufferLenght)
		{
			bool functionReturnValue = false;
			uint nBytesRead = 0;

			if (bDebugMode) {
				return true;
			}

			bRead_Good = false;
			
			gobjmyDevice.usb_ReadPipe(sWinusb_ep2.PipeId, ref buffer_in, BufferLenght, ref nBytesRead);

			if (nBytesRead == BufferLenght) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		public static bool fnWinusb_Read_Pipe3(ref byte[] buffer_in, int BufferLenght)
		{
			bool functionReturnValue = false;
			uint nBytesRead = 0;

			if (bDebugMode) {
				return true;
			}

			bRead_Good = false;
			icuentams = 0;
			
			gobjmyDevice.usb_ReadPipe(sWinusb_ep3.PipeId, ref buffer_in, BufferLenght, ref nBytesRead);

			if (nBytesRead == BufferLenght) {
				functionReturnValue = true;
			} else {
				functionReturnValue = false;
			}
			return functionReturnValue;
		}

		
		/// <summary>
		/// Opens the bootloader's WinUSB interface and reads its interface descriptor and pipes into
		/// sWinusb and sWinusb_ep0..3. The interface GUID is the one the bootloader driver's INF
		/// registers, taken from the appSetting "WinusbDeviceInterfaceGuid".
		/// </summary>
		public static bool fnWinusb_OpenConfig_DeviceB()
		{
			bool functionReturnValue = false;
			Guid guid;

			if (bDebugMode) {
				return true;
			}

			Guid.TryParse(System.Configuration.ConfigurationManager.AppSettings["WinusbDeviceInterfaceGuid"], out guid);
			GUID_APP guidApp = new GUID_APP(guid);

			// && skips the descriptor query when opening the device fails.
			if (Module1.usb_open_device(ref guidApp) && Module1.usb_QueryInterfaceSettings(0, ref sWinusb)) {
				functionReturnValue = true;
				// Only the pipes the interface reports are queried, up to four; &= still runs
				// every query, and any one failure makes the result false.
				if (sWinusb.bNumEndpoints > 0) functionReturnValue &= fnWinusb_QueryPipe(0, 0, ref sWinusb_ep0);
				if (sWinusb.bNumEndpoints > 1) functionReturnValue &= fnWinusb_QueryPipe(0, 1, ref sWinusb_ep1);
				if (sWinusb.bNumEndpoints > 2) functionReturnValue &= fnWinusb_QueryPipe(0, 2, ref sWinusb_ep2);
				if (sWinusb.bNumEndpoints > 3) functionReturnValue &= fnWinusb_QueryPipe(0, 3, ref sWinusb_ep3);
			}
			return functionReturnValue;
		}

		
		//just a check to see if the correct device was opened
		public static bool fnWinusbAlive()
		{
			bool Res;
			byte[] Data;
			uint LengthReceived;
			
			if (bDebugMode) {
				return true;
			}

			Res = false;
			LengthReceived = 1;
			
			Data = new byte[4];
			
			// The test is only whether the query with information type 1 succeeds; the bytes
			// returned in Data are not inspected.
			if (gobjmyDevice.usb_QueryDeviceInformation(1, ref LengthReceived, ref Data)) {
				Res = true;
			}

			return Res;
		}

		
		/// <summary>
		/// Sends a vendor control request: comando goes to bRequest, valor to wValue, indice to
		/// wIndex and longitud to wLength, and datos supplies the data stage. It succeeds only when
		/// the transfer reports success and exactly longitud bytes moved. With longitud 0, as in
		/// EraseMemory, zero bytes moved counts as success.
		/// </summary>
		public static bool fnWinusb_ControlOut(byte comando, ushort valor, ushort indice, ushort longitud, byte[] datos)
		{
			int TransLen = 0;
			bool status;
			FslWinusb.FslWinusb.WINUSB_SETUP_PACKET packet;
			bool functionReturnValue;
			if (!bJM128_Working) {
				return false;
			}

			if (bDebugMode) {
				return true;
			}

			// 0x40 means host-to-device, vendor type, device recipient, per the USB bmRequestType
			// bits.
			packet.RequestType = 0x40;
			packet.Request = comando;
			packet.Index = indice;
			packet.Length = longitud;
			packet.Value = valor;

			uint bytesTransfered = 0;
			status = gobjmyDevice.usb_ControlTransfer(packet, ref datos, longitud, ref bytesTransfered);
			TransLen = System.Convert.ToInt32(bytesTransfered);

			
			functionReturnValue = false;
			if (longitud == TransLen & status) {
				functionReturnValue = true;
			}
			return functionReturnValue;
		}

		
		/// <summary>
		/// Reads longitud bytes of a vendor request into datos, using the same success rule as
		/// fnWinusb_ControlOut. Its parameters take indice before valor, the reverse of
		/// fnWinusb_ControlOut.
		/// </summary>
		public static bool fnWinusb_ControlIn(byte comando, byte indice, byte valor, byte longitud, ref byte[] datos)
		{
			int TransLen = 0;
			bool status;
			FslWinusb.FslWinusb.WINUSB_SETUP_PACKET packet;
			bool functionReturnValue;
			if (!bJM128_Working) {
				return false;
			}

			if (bDebugMode) {
				return true;
			}

			// 0xC0 means device-to-host, vendor type, device recipient.
			packet.RequestType = 0xC0;
			packet.Request = comando;
			packet.Index = indice;
			packet.Length = longitud;
			packet.Value = valor;

			uint bytesTransfered = 0;
			status = gobjmyDevice.usb_ControlTransfer(packet, ref datos, longitud, ref bytesTransfered);
			TransLen = System.Convert.ToInt32(bytesTransfered);

			functionReturnValue = false;
			if (longitud == TransLen & status) {
				functionReturnValue = true;
			}
			return functionReturnValue;
		}

		
	}

}
