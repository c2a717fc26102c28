/*
 * Declares USB descriptor codes and sizes, packed structs that mirror native WinUSB layouts, and
 * the entry points of FslWinusb_v2.dll, which the rest of the program calls through Module1.
 * Structs go to native code by ref, and byte arrays are marshalled [In, Out], so native results
 * come back into the managed copies. Each import returns bool for success.
 */
using System;
using System.Runtime.InteropServices;
using FslWinusb;

namespace TordeZa
{
    /// <summary>
    /// bDescriptorType codes; cast one to byte to pass it as usb_GetDescriptor's DescriptorType.
    /// </summary>
    public enum DESCRIPTOR_TYPE
    {
        DEVICE_DESCRIPTOR = 0x01,
        CONFIGURATION_DESCRIPTOR = 0x02,
        STRING_DESCRIPTOR = 0x03,
        INTERFACE_DESCRIPTOR = 0x04,
        ENDPOINT_DESCRIPTOR = 0x05
    }
    /// <summary>
    /// Byte lengths of each descriptor kind; CONFIGURATION and INTERFACE_ share the value 9, so
    /// converting 9 back to a name cannot tell them apart.
    /// </summary>
    public enum DESCRIPTOR_SIZE
    {
        CONFIGURATION = 0x09,
        DEVICE = 0x12,
        INTERFACE_ = 0x09,
        ENDPOINT = 0x07,
        STRING_ = 5
    }
    /// <summary>
    /// Has no StructLayout attribute, but with two bytes first every ushort already falls on an
    /// even offset (2, 4, 6), so the struct spans 8 bytes.
    /// </summary>
    public struct STRING_DESCRIPTOR
    {
        public byte bDescriptorType;
        public byte bLength;
        public ushort wLANGID_0;
        public ushort wLANGID_1;
        public ushort wLANGID_x;
    }

    /// <summary>
    /// WINUSB_PIPE_INFORMATION does not use this enum; its PipeType is the FslWinusb type of the
    /// same name.
    /// </summary>
    public enum USBD_PIPE_TYPE
    {
        UsbdPipeTypeControl = 0,
        UsbdPipeTypeIsochronous = 1,
        UsbdPipeTypeBulk = 2,
        UsbdPipeTypeInterrupt = 3
    }

    /// <summary>
    /// Pack = 1 places MaximumPacketSize directly after PipeId with no alignment gap; the struct's
    /// total size depends on the underlying type of FslWinusb's pipe-type enum.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WINUSB_PIPE_INFORMATION
    {
        public FslWinusb.FslWinusb.USBD_PIPE_TYPE PipeType;
        public byte PipeId;
        public ushort MaximumPacketSize;
        public byte Interval;
    }

    /// <summary>
    /// Pack = 1 gives nine bytes in a row, the same count as DESCRIPTOR_SIZE.INTERFACE_, filled by
    /// usb_QueryInterfaceSettings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct USB_INTERFACE_DESCRIPTOR
    {
        public byte bLength; // 9 for STANDARD_USB_INTERFACE_DESCRIPTOR
        public byte bDescriptorType; // USB desciptor type
        public byte bInterfaceNumber; // WinUsb_SetAlternetInterface index of this interface 
        public byte bAlternateSetting; // alt interface number
        public byte bNumEndpoints; // number of endpoints under this interface
        public byte bInterfaceClass; // A class code assigned by the USB.
        public byte bInterfaceSubClass; // a subclass code assigned by the USB.
        public byte bInterfaceProtocol; // A protocol code assigned by the USB.
        public byte iInterface;
    }
    /// <summary>
    /// Eight packed bytes (1+1+2+2+2), sent by ref to usb_ControlTransfer; Length gives how many
    /// bytes of Buffer belong to the transfer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WINUSB_SETUP_PACKET
    {
        public byte RequestType;
        public byte Request;
        public ushort Value;
        public ushort Index;
        public ushort Length;
    }

    /// <summary>
    /// A GUID in the native Windows layout, for usb_open_device: the device interface GUID that the
    /// bootloader's WinUSB driver registers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GUID_APP
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        /// <summary>
        /// Marshalled inline as exactly 8 bytes; a default GUID_APP leaves Data4 null, so build it
        /// through the constructor, which allocates the array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;

        /// <summary>
        /// Guid.ToByteArray stores the first three fields little-endian, and BitConverter reads in
        /// machine order, so on little-endian hosts the fields match the Guid. Example:
        /// 00112233-4455-6677-8899-aabbccddeeff gives bytes 33 22 11 00 55 44 77 66 and then 88 99
        /// aa bb cc dd ee ff, so Data1 = 0x00112233, Data2 = 0x4455, Data3 = 0x6677, and Data4
        /// holds the last eight bytes as they are.
        /// </summary>
        public GUID_APP(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            Data1 = BitConverter.ToUInt32(bytes, 0);
            Data2 = BitConverter.ToUInt16(bytes, 4);
            Data3 = BitConverter.ToUInt16(bytes, 6);
            Data4 = new byte[8];
            Array.Copy(bytes, 8, Data4, 0, 8);
        }
    }

    /// <summary>
    /// Numbering starts at 1, so UsbFullSpeed is 2 and UsbHighSpeed is 3.
    /// </summary>
    public enum USB_DEVICE_SPEED
    {
        UsbLowSpeed = 0x1,
        UsbFullSpeed,
        UsbHighSpeed
    }

    static class Module1
    {
        public const int PIPE_TRANSFER_TIMEOUT = 3;

        /// <summary>
        /// ExactSpelling means the DLL export must have exactly this name; SetLastError lets
        /// Marshal.GetLastWin32Error be read after a false return.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_open_device(ref GUID_APP my_guid);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_Free();

        /// <summary>
        /// LengthTransferred receives how many of the BufferLength bytes the native side wrote into
        /// Buffer.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_GetDescriptor(byte DescriptorType, byte Index, int LanguageID, [In, Out] byte[] Buffer, int BufferLength, ref int LengthTransferred);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_QueryInterfaceSettings(byte AlternateInterfaceNumber, ref USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor);

        /// <summary>
        /// BufferLength is passed by ref, so the native side can report a length back through it.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_QueryDeviceInformation(byte InformationType, ref ulong BufferLength, [In, Out] byte[] Buffer);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_SetCurrentAlternateSetting(byte SettingNumber);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_GetCurrentAlternateSetting(ref byte SettingNumber);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_QueryPipe(byte AlternateInterfaceNumber, byte PipeIndex, ref WINUSB_PIPE_INFORMATION PipeInformation);

        /// <summary>
        /// Value is passed by reference and ValueLength gives its size in bytes; the Get form below
        /// takes ValueLength by ref as well.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_SetPipePolicy(byte PipeID, int PolicyType, int ValueLength, ref int Value);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_GetPipePolicy(byte PipeID, int PolicyType, ref int ValueLength, ref int Value);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_ReadPipe(byte PipeID, [In, Out] byte[] Buffer, int BufferLength, ref int LengthTransferred);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_WritePipe(byte PipeID, [In, Out] byte[] Buffer, int BufferLength, ref int LengthTransferred);

        /// <summary>
        /// The setup packet goes by ref, and Buffer is copied both in and out, so it works for
        /// transfers in either direction.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_ControlTransfer(ref WINUSB_SETUP_PACKET SetupPacket, [In, Out] byte[] Buffer, int BufferLength, ref int LengthTransferred);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_ResetPipe(byte PipeID);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_AbortPipe(byte PipeID);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_FlushPipe(byte PipeID);
        
        /// <summary>
        /// Value is a single byte passed by ref, so ValueLength describes that one-byte value.
        /// </summary>
        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_SetPowerPolicy(int PolicyType, int ValueLength, ref byte Value);

        [DllImport("FslWinusb_v2.dll", ExactSpelling=true, CharSet=CharSet.Ansi, SetLastError=true)]
        public static extern bool usb_GetPowerPolicy(int PolicyType, ref int ValueLength, ref byte Value);
        
    }
}
