/*
 * Stand-in for FTDI's D2XX vendor driver library (FTD2XX.dll on Windows, libftd2xx.so on Linux).
 *
 * It holds only the FT_* functions that the project calls (001 FtdiPort, 016 FtdiDriverExtension),
 * with D2XX's signatures and status codes. Instead of USB devices it lists the devices named in
 * the environment variable FTD2XX_STUB_DEVICES, read again on every lookup and open:
 *
 *     FTD2XX_STUB_DEVICES="VID,PID,SERIAL,DESCRIPTION,PORT[;VID,PID,...]"
 *
 * VID and PID are hexadecimal, PORT is the TCP port on 127.0.0.1 (or HOST:PORT) where that
 * device's stand-in listens. Opening a device connects to it; the bytes written go to that
 * connection, and the bytes it sends make up the receive queue. A closed connection reads as a
 * device that is gone (FT_IO_ERROR). The location id of a device is its position in the list + 1.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef uint32_t FT_STATUS;
typedef void *FT_HANDLE;

enum {
    FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR,
    FT_INSUFFICIENT_RESOURCES, FT_INVALID_PARAMETER, FT_INVALID_BAUD_RATE
};

#define FT_OPEN_BY_SERIAL_NUMBER 1
#define FT_OPEN_BY_DESCRIPTION 2
#define FT_OPEN_BY_LOCATION 4
#define FT_LIST_NUMBER_ONLY 0x80000000u
#define FT_LIST_BY_INDEX 0x40000000u
#define FT_LIST_ALL 0x20000000u
#define FT_PURGE_RX 1
#define FT_FLAGS_OPENED 1
#define FT_DEVICE_232R 5
#define STUB_VERSION 0x00010000u
#define MAX_DEVICES 32
#define RX_SIZE 65536

typedef struct {
    DWORD Flags, Type, ID, LocId;
    char SerialNumber[16];
    char Description[64];
    FT_HANDLE ftHandle;
} FT_DEVICE_LIST_INFO_NODE;

typedef struct {
    unsigned vid, pid;
    char serial[16], description[64], host[64], port[8];
} device_t;

typedef struct handle {
    struct handle *next;
    int fd;
    char serial[16];
    DWORD baud, read_timeout, write_timeout, event_mask;
    unsigned char word_length, stop_bits, parity;
    size_t rx_count;
    unsigned char rx[RX_SIZE];
} handle_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static handle_t *handles;
static device_t listed[MAX_DEVICES];
static int listed_count;

/* Parses FTD2XX_STUB_DEVICES into devices; returns their number. */
static int read_devices(device_t *devices)
{
    const char *setting = getenv("FTD2XX_STUB_DEVICES");
    int count = 0;
    if (!setting)
        return 0;
    char *copy = strdup(setting), *save = NULL;
    for (char *entry = strtok_r(copy, ";", &save); entry && count < MAX_DEVICES; entry = strtok_r(NULL, ";", &save)) {
        char *fields[5] = { 0 }, *rest = entry;
        int n = 0;
        while (n < 5 && rest) {
            fields[n++] = rest;
            char *comma = n < 5 ? strchr(rest, ',') : NULL;
            if (comma)
                *comma++ = 0;
            rest = comma;
        }
        if (n < 5)
            continue;
        device_t *d = &devices[count++];
        memset(d, 0, sizeof *d);
        d->vid = (unsigned)strtoul(fields[0], NULL, 16);
        d->pid = (unsigned)strtoul(fields[1], NULL, 16);
        snprintf(d->serial, sizeof d->serial, "%s", fields[2]);
        snprintf(d->description, sizeof d->description, "%s", fields[3]);
        char *colon = strrchr(fields[4], ':');
        snprintf(d->host, sizeof d->host, "%.*s", colon ? (int)(colon - fields[4]) : 9, colon ? fields[4] : "127.0.0.1");
        snprintf(d->port, sizeof d->port, "%s", colon ? colon + 1 : fields[4]);
    }
    free(copy);
    return count;
}

static handle_t *find_handle(FT_HANDLE h)
{
    for (handle_t *x = handles; x; x = x->next)
        if (x == h)
            return x;
    return NULL;
}

static handle_t *find_open(const char *serial)
{
    for (handle_t *x = handles; x; x = x->next)
        if (strcmp(x->serial, serial) == 0)
            return x;
    return NULL;
}

static FT_STATUS open_device(const device_t *d, FT_HANDLE *out)
{
    struct addrinfo hints = { .ai_family = AF_UNSPEC, .ai_socktype = SOCK_STREAM }, *res = NULL;
    if (find_open(d->serial))
        return FT_DEVICE_NOT_OPENED;
    if (getaddrinfo(d->host, d->port, &hints, &res) != 0)
        return FT_DEVICE_NOT_OPENED;
    int fd = socket(res->ai_family, res->ai_socktype, res->ai_protocol);
    if (fd < 0 || connect(fd, res->ai_addr, res->ai_addrlen) != 0) {
        if (fd >= 0)
            close(fd);
        freeaddrinfo(res);
        return FT_DEVICE_NOT_OPENED;
    }
    freeaddrinfo(res);
    handle_t *h = calloc(1, sizeof *h);
    if (!h) {
        close(fd);
        return FT_INSUFFICIENT_RESOURCES;
    }
    h->fd = fd;
    snprintf(h->serial, sizeof h->serial, "%s", d->serial);
    h->baud = 9600;
    h->word_length = 8;
    h->next = handles;
    handles = h;
    *out = h;
    return FT_OK;
}

/* Moves what the device sent into the receive queue, waiting up to timeout_ms (-1: forever)
 * for the first byte. Returns FT_IO_ERROR once the device's connection is gone. */
static FT_STATUS fill_rx(handle_t *h, int timeout_ms)
{
    if (h->fd < 0)
        return FT_IO_ERROR;
    struct pollfd p = { .fd = h->fd, .events = POLLIN };
    int ready = poll(&p, 1, timeout_ms);
    while (ready > 0 && h->rx_count < RX_SIZE) {
        ssize_t n = recv(h->fd, h->rx + h->rx_count, RX_SIZE - h->rx_count, MSG_DONTWAIT);
        if (n > 0) {
            h->rx_count += (size_t)n;
            continue;
        }
        if (n < 0 && (errno == EAGAIN || errno == EWOULDBLOCK))
            break;
        if (n < 0 && errno == EINTR)
            continue;
        close(h->fd);
        h->fd = -1;
        return h->rx_count ? FT_OK : FT_IO_ERROR;
    }
    return FT_OK;
}

static long now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec * 1000L + tv.tv_usec / 1000;
}

FT_STATUS FT_GetLibraryVersion(DWORD *version)
{
    *version = STUB_VERSION;
    return FT_OK;
}

FT_STATUS FT_CreateDeviceInfoList(DWORD *count)
{
    pthread_mutex_lock(&lock);
    listed_count = read_devices(listed);
    *count = (DWORD)listed_count;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_GetDeviceInfoList(FT_DEVICE_LIST_INFO_NODE *nodes, DWORD *count)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < listed_count; i++) {
        const device_t *d = &listed[i];
        handle_t *h = find_open(d->serial);
        memset(&nodes[i], 0, sizeof nodes[i]);
        nodes[i].Flags = h ? FT_FLAGS_OPENED : 0;
        nodes[i].Type = FT_DEVICE_232R;
        nodes[i].ID = (d->vid << 16) | d->pid;
        nodes[i].LocId = (DWORD)(i + 1);
        memcpy(nodes[i].SerialNumber, d->serial, sizeof d->serial);
        memcpy(nodes[i].Description, d->description, sizeof d->description);
        nodes[i].ftHandle = h;
    }
    *count = (DWORD)listed_count;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_ListDevices(void *arg1, void *arg2, DWORD flags)
{
    device_t devices[MAX_DEVICES];
    int count = read_devices(devices);
    DWORD what = flags & 0x0F;
    if (flags & FT_LIST_NUMBER_ONLY) {
        *(DWORD *)arg1 = (DWORD)count;
        return FT_OK;
    }
    if (flags & FT_LIST_BY_INDEX) {
        int index = (int)(uintptr_t)arg1;
        if (index < 0 || index >= count)
            return FT_DEVICE_NOT_FOUND;
        if (what == FT_OPEN_BY_LOCATION)
            *(DWORD *)arg2 = (DWORD)(index + 1);
        else
            strcpy((char *)arg2, what == FT_OPEN_BY_DESCRIPTION ? devices[index].description : devices[index].serial);
        return FT_OK;
    }
    if (flags & FT_LIST_ALL) {
        for (int i = 0; i < count; i++) {
            if (what == FT_OPEN_BY_LOCATION)
                ((DWORD *)arg1)[i] = (DWORD)(i + 1);
            else
                strcpy(((char **)arg1)[i], what == FT_OPEN_BY_DESCRIPTION ? devices[i].description : devices[i].serial);
        }
        *(DWORD *)arg2 = (DWORD)count;
        return FT_OK;
    }
    return FT_INVALID_PARAMETER;
}

FT_STATUS FT_Open(int index, FT_HANDLE *handle)
{
    device_t devices[MAX_DEVICES];
    pthread_mutex_lock(&lock);
    int count = read_devices(devices);
    FT_STATUS status = (index >= 0 && index < count) ? open_device(&devices[index], handle) : FT_DEVICE_NOT_FOUND;
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_OpenEx(void *arg, DWORD flags, FT_HANDLE *handle)
{
    device_t devices[MAX_DEVICES];
    FT_STATUS status = FT_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    int count = read_devices(devices);
    for (int i = 0; i < count; i++) {
        int match = flags == FT_OPEN_BY_LOCATION ? (uintptr_t)arg == (uintptr_t)(i + 1)
                  : flags == FT_OPEN_BY_DESCRIPTION ? strcmp((const char *)arg, devices[i].description) == 0
                  : strcmp((const char *)arg, devices[i].serial) == 0;
        if (match) {
            status = open_device(&devices[i], handle);
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_Close(FT_HANDLE handle)
{
    pthread_mutex_lock(&lock);
    handle_t *h = find_handle(handle);
    if (h) {
        for (handle_t **x = &handles; *x; x = &(*x)->next)
            if (*x == h) {
                *x = h->next;
                break;
            }
        if (h->fd >= 0)
            close(h->fd);
        free(h);
    }
    pthread_mutex_unlock(&lock);
    return h ? FT_OK : FT_INVALID_HANDLE;
}

/* Looks the handle up under the lock; every caller below unlocks again. */
#define WITH_HANDLE(handle, h)                        \
    pthread_mutex_lock(&lock);                        \
    handle_t *h = find_handle(handle);                \
    if (!h) {                                         \
        pthread_mutex_unlock(&lock);                  \
        return FT_INVALID_HANDLE;                     \
    }

FT_STATUS FT_SetBaudRate(FT_HANDLE handle, DWORD baud)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = baud == 0 || baud > 3000000 ? FT_INVALID_BAUD_RATE : FT_OK;
    if (status == FT_OK)
        h->baud = baud;
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_SetDataCharacteristics(FT_HANDLE handle, unsigned char word_length, unsigned char stop_bits, unsigned char parity)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = (word_length == 7 || word_length == 8) && stop_bits <= 2 && parity <= 4 ? FT_OK : FT_INVALID_PARAMETER;
    if (status == FT_OK) {
        h->word_length = word_length;
        h->stop_bits = stop_bits;
        h->parity = parity;
    }
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_SetTimeouts(FT_HANDLE handle, DWORD read_timeout, DWORD write_timeout)
{
    WITH_HANDLE(handle, h);
    h->read_timeout = read_timeout;
    h->write_timeout = write_timeout;
    if (h->fd >= 0) {
        struct timeval tv = { .tv_sec = write_timeout / 1000, .tv_usec = (write_timeout % 1000) * 1000 };
        setsockopt(h->fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);
    }
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_SetUSBParameters(FT_HANDLE handle, DWORD in_size, DWORD out_size)
{
    WITH_HANDLE(handle, h);
    (void)out_size;
    FT_STATUS status = in_size >= 64 && in_size <= 65536 && in_size % 64 == 0 ? FT_OK : FT_INVALID_PARAMETER;
    pthread_mutex_unlock(&lock);
    return status;
}

/* Records the mask only: the stand-in has no platform event object to signal. */
FT_STATUS FT_SetEventNotification(FT_HANDLE handle, DWORD mask, void *arg)
{
    WITH_HANDLE(handle, h);
    (void)arg;
    h->event_mask = mask;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_GetQueueStatus(FT_HANDLE handle, DWORD *rx_bytes)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = fill_rx(h, 0);
    *rx_bytes = (DWORD)h->rx_count;
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_GetStatus(FT_HANDLE handle, DWORD *rx_bytes, DWORD *tx_bytes, DWORD *event_status)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = fill_rx(h, 0);
    *rx_bytes = (DWORD)h->rx_count;
    *tx_bytes = 0;
    *event_status = 0;
    pthread_mutex_unlock(&lock);
    return status;
}

/* Returns when the requested bytes are there or the read timeout (0: none) has passed. */
FT_STATUS FT_Read(FT_HANDLE handle, void *buffer, DWORD to_read, DWORD *returned)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = FT_OK;
    long end = now_ms() + h->read_timeout;
    while (h->rx_count < to_read) {
        long left = h->read_timeout ? end - now_ms() : -1;
        if (h->read_timeout && left <= 0)
            break;
        size_t before = h->rx_count;
        status = fill_rx(h, (int)left);
        if (status != FT_OK || (h->fd < 0 && h->rx_count == before))
            break;
    }
    DWORD n = h->rx_count < to_read ? (DWORD)h->rx_count : to_read;
    memcpy(buffer, h->rx, n);
    memmove(h->rx, h->rx + n, h->rx_count - n);
    h->rx_count -= n;
    *returned = n;
    pthread_mutex_unlock(&lock);
    return n ? FT_OK : status;
}

FT_STATUS FT_Write(FT_HANDLE handle, void *buffer, DWORD to_write, DWORD *written)
{
    WITH_HANDLE(handle, h);
    FT_STATUS status = FT_OK;
    DWORD done = 0;
    while (done < to_write) {
        ssize_t n = h->fd < 0 ? -1 : send(h->fd, (char *)buffer + done, to_write - done, MSG_NOSIGNAL);
        if (n < 0 && h->fd >= 0 && errno == EINTR)
            continue;
        if (n <= 0) {
            /* A write timeout (SO_SNDTIMEO) returns what was written so far, as D2XX does. */
            status = h->fd >= 0 && (errno == EAGAIN || errno == EWOULDBLOCK) ? FT_OK : FT_IO_ERROR;
            break;
        }
        done += (DWORD)n;
    }
    *written = done;
    pthread_mutex_unlock(&lock);
    return status;
}

FT_STATUS FT_Purge(FT_HANDLE handle, DWORD mask)
{
    WITH_HANDLE(handle, h);
    if (mask & FT_PURGE_RX) {
        fill_rx(h, 0);
        h->rx_count = 0;
    }
    /* Written bytes leave at once, so there is no transmit queue to purge. */
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

FT_STATUS FT_ResetDevice(FT_HANDLE handle)
{
    WITH_HANDLE(handle, h);
    h->rx_count = 0;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}

/* The device re-enumerates: its connection drops, and it can be opened again afterwards. */
FT_STATUS FT_CyclePort(FT_HANDLE handle)
{
    WITH_HANDLE(handle, h);
    if (h->fd >= 0)
        close(h->fd);
    h->fd = -1;
    h->serial[0] = 0;
    pthread_mutex_unlock(&lock);
    return FT_OK;
}
