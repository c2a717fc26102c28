// Managed wrapper of the vendor's WinUSB helper FslWinusb_v2.dll. The vendor's own wrapper assembly is
// not in the repo; this one P/Invokes the same native exports that Module1 declares, with only the
// members that modFunctionsWinUSB calls. The native DLL keeps the opened device itself, so the calls
// take no handle. On Linux under Mono the stand-in stubs/fslwinusb takes the native DLL's place.
using System;
using System.Runtime.InteropServices;

namespace FslWinusb
{
	public class FslWinusb {

		public enum USBD_PIPE_TYPE
		{
			UsbdPipeTypeControl = 0,
			UsbdPipeTypeIsochronous = 1,
			UsbdPipeTypeBulk = 2,
			UsbdPipeTypeInterrupt = 3
		}

		/// <summary>
		/// Packed like the native structure the library fills in: 4 + 1 + 2 + 1 = 8 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct WINUSB_PIPE_INFORMATION
		{
			public USBD_PIPE_TYPE PipeType;
			public byte PipeId;
			public ushort MaximumPacketSize;
			public byte Interval;
		}

		/// <summary>
		/// The 8-byte USB setup packet.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct WINUSB_SETUP_PACKET
		{
			public byte RequestType;
			public byte Request;
			public ushort Value;
			public ushort Index;
			public ushort Length;
		}

		[DllImport("FslWinusb_v2.dll", EntryPoint = "usb_QueryPipe", ExactSpelling = true, SetLastError = true)]
		private static extern bool QueryPipe(byte AlternateInterfaceNumber, byte PipeIndex, ref WINUSB_PIPE_INFORMATION PipeInformation);

		[DllImport("FslWinusb_v2.dll", EntryPoint = "usb_WritePipe", ExactSpelling = true, SetLastError = true)]
		private static extern bool WritePipe(byte PipeID, [In, Out] byte[] Buffer, uint BufferLength, ref uint LengthTransferred);

		[DllImport("FslWinusb_v2.dll", EntryPoint = "usb_ReadPipe", ExactSpelling = true, SetLastError = true)]
		private static extern bool ReadPipe(byte PipeID, [In, Out] byte[] Buffer, uint BufferLength, ref uint LengthTransferred);

		[DllImport("FslWinusb_v2.dll", EntryPoint = "usb_QueryDeviceInformation", ExactSpelling = true, SetLastError = true)]
		private static extern bool QueryDeviceInformation(byte InformationType, ref uint BufferLength, [In, Out] byte[] Buffer);

		[DllImport("FslWinusb_v2.dll", EntryPoint = "usb_ControlTransfer", ExactSpelling = true, SetLastError = true)]
		private static extern bool ControlTransfer(ref WINUSB_SETUP_PACKET SetupPacket, [In, Out] byte[] Buffer, uint BufferLength, ref uint LengthTransferred);

		public bool usb_QueryPipe(byte AlternateInterfaceNumber, byte PipeIndex, ref WINUSB_PIPE_INFORMATION PipeInformation)
		{
			return QueryPipe(AlternateInterfaceNumber, PipeIndex, ref PipeInformation);
		}

		public bool usb_WritePipe(byte PipeID, ref byte[] Buffer, int BufferLength, ref uint LengthTransferred)
		{
			return WritePipe(PipeID, Buffer, (uint)BufferLength, ref LengthTransferred);
		}

		public bool usb_ReadPipe(byte PipeID, ref byte[] Buffer, int BufferLength, ref uint LengthTransferred)
		{
			return ReadPipe(PipeID, Buffer, (uint)BufferLength, ref LengthTransferred);
		}

		/// <summary>
		/// BufferLength goes in as the size of Buffer and comes back as the byte count written.
		/// </summary>
		public bool usb_QueryDeviceInformation(byte InformationType, ref uint BufferLength, ref byte[] Buffer)
		{
			return QueryDeviceInformation(InformationType, ref BufferLength, Buffer);
		}

		/// <summary>
		/// The data stage is BufferLength bytes of Buffer: sent for a host-to-device request, filled
		/// for a device-to-host one.
		/// </summary>
		public bool usb_ControlTransfer(WINUSB_SETUP_PACKET SetupPacket, ref byte[] Buffer, int BufferLength, ref uint LengthTransferred)
		{
			return ControlTransfer(ref SetupPacket, Buffer, (uint)BufferLength, ref LengthTransferred);
		}
	}
}
