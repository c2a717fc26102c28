/*
 * Stand-in for the vendor's WinUSB helper FslWinusb_v2.dll (a native Windows DLL), so that TordeZa
 * (part 004) runs under Mono on Linux. It exports only the functions TordeZa calls, with the
 * signatures TordeZa's P/Invoke declarations give (Module1 and FslWinusb.FslWinusb), and models a
 * JM128 terminal in USB bootloader mode behind them: 128 KiB of flash and the vendor control
 * requests TordeZa sends.
 *   OUT 0x82  erase the 1 KiB page at the address          (no data stage)
 *   OUT 0x81  program the data stage at the address        (flash bits only go from 1 to 0)
 *   OUT 0x87  compare the data stage with the flash at the address
 *   IN  0x8F  status of the last request: 1 done, 255 compare failed
 *   OUT 0x85  leave the bootloader (the device drops off until it is opened again)
 *   IN  0x86  bootloader version, 12 ASCII bytes
 * Address: bits 16-23 in the high byte of wValue; the low 16 bits byte-swapped in wIndex.
 * Any other request, or one in the wrong direction, stalls (the call returns FALSE).
 * Built by build.sh into bin/libFslWinusb_v2.so. Mono needs no dll map for it: for
 * DllImport("FslWinusb_v2.dll") Mono 6.8 also probes "lib" + name without ".dll" + ".so", first in
 * the folder of the assembly that P/Invokes (TordeZa.dll), so the file only has to sit beside it.
 */
#include <stdint.h>
#include <string.h>

typedef int32_t BOOL;
typedef uint32_t ULONG;
typedef uint8_t UCHAR;

#pragma pack(push, 1)
typedef struct { uint32_t Data1; uint16_t Data2, Data3; UCHAR Data4[8]; } GUID_APP;
typedef struct {
	UCHAR bLength, bDescriptorType, bInterfaceNumber, bAlternateSetting, bNumEndpoints;
	UCHAR bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol, iInterface;
} USB_INTERFACE_DESCRIPTOR;
typedef struct { int32_t PipeType; UCHAR PipeId; uint16_t MaximumPacketSize; UCHAR Interval; } WINUSB_PIPE_INFORMATION;
typedef struct { UCHAR RequestType, Request; uint16_t Value, Index, Length; } WINUSB_SETUP_PACKET;
#pragma pack(pop)

#define FLASH_SIZE 0x20000
#define PAGE_SIZE 0x400

/* Zero at load: a terminal whose flash still holds its old firmware, not blank. */
static UCHAR flash[FLASH_SIZE];
static UCHAR status;
static volatile int opened;
/* One bulk OUT and one bulk IN endpoint of 64 bytes. */
static const WINUSB_PIPE_INFORMATION pipes[] = { { 2, 0x01, 64, 0 }, { 2, 0x82, 64, 0 } };
static const char version[12] = "JM128 BL 1.0";

BOOL usb_open_device(GUID_APP *guid)
{
	(void)guid;
	opened = 1;
	return 1;
}

BOOL usb_QueryInterfaceSettings(UCHAR alternate, USB_INTERFACE_DESCRIPTOR *desc)
{
	if (!opened || alternate != 0)
		return 0;
	memset(desc, 0, sizeof *desc);
	desc->bLength = sizeof *desc;
	desc->bDescriptorType = 0x04;
	desc->bNumEndpoints = sizeof pipes / sizeof pipes[0];
	desc->bInterfaceClass = 0xFF;
	return 1;
}

BOOL usb_QueryPipe(UCHAR alternate, UCHAR index, WINUSB_PIPE_INFORMATION *info)
{
	if (!opened || alternate != 0 || index >= sizeof pipes / sizeof pipes[0])
		return 0;
	*info = pipes[index];
	return 1;
}

/* Information type 1 is the device speed: one byte, 2 = full speed. */
BOOL usb_QueryDeviceInformation(UCHAR type, ULONG *length, UCHAR *buffer)
{
	if (!opened || type != 1 || *length < 1)
		return 0;
	buffer[0] = 2;
	*length = 1;
	return 1;
}

BOOL usb_ControlTransfer(const WINUSB_SETUP_PACKET *setup, UCHAR *buffer, ULONG length, ULONG *transferred)
{
	uint32_t address = ((uint32_t)(setup->Value >> 8) << 16) | ((setup->Index & 0xFF) << 8) | (setup->Index >> 8);
	uint32_t n = setup->Length;
	uint32_t i;

	*transferred = 0;
	if (!opened || length < n)
		return 0;
	if (setup->RequestType == 0x40) {
		switch (setup->Request) {
		case 0x82:
			if (address >= FLASH_SIZE)
				return 0;
			memset(flash + (address & ~(uint32_t)(PAGE_SIZE - 1)), 0xFF, PAGE_SIZE);
			status = 1;
			break;
		case 0x81:
			if (address + n > FLASH_SIZE)
				return 0;
			for (i = 0; i < n; i++)
				flash[address + i] &= buffer[i];
			status = 1;
			break;
		case 0x87:
			if (address + n > FLASH_SIZE)
				return 0;
			status = memcmp(flash + address, buffer, n) == 0 ? 1 : 255;
			break;
		case 0x85:
			opened = 0;
			break;
		default:
			return 0;
		}
		*transferred = n;
		return 1;
	}
	if (setup->RequestType == 0xC0) {
		switch (setup->Request) {
		case 0x8F:
			if (n > 1)
				n = 1;
			if (n > 0)
				buffer[0] = status;
			break;
		case 0x86:
			if (n > sizeof version)
				n = sizeof version;
			memcpy(buffer, version, n);
			break;
		default:
			return 0;
		}
		*transferred = n;
		return 1;
	}
	return 0;
}
