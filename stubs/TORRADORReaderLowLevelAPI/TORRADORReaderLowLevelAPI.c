/*
 * Stand-in for the document reader's native low-level library ("TORRADORReaderLowLevelAPI"): the
 * reader is a device that isn't here. A small C library with the entry points LowLevelAPI declares:
 * - Swipe: keeps the callbacks and a copy of the settings. A swipe is played from the file that
 *   TORRADOR_SWIPE_FILE names at Initialise (a line an item: SwipeItem number, DataFormat number,
 *   payload as hex bytes), on its own thread shortly after Initialise returns, between the events
 *   START_OF_SWIPE_DATA and END_OF_SWIPE_DATA.
 * - RTE commands: accepted when initialised with an RTE670X_FAMILY device; each accepted command is
 *   appended as a line of its protocol characters to the file that TORRADOR_RTE_LOG names.
 * - UHF: the tags in the field come from the file that TORRADOR_UHF_TAGS names (a line a tag: EPC,
 *   TID and user memory, as hex). The wait handle a caller passes is ignored: it can't be signalled
 *   from C under Mono.
 */
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

enum { ERROR_NONE = 0, ERROR_NOT_INITIALISED, ERROR_INVALID_PARAMETER, ERROR_INVALID_DATA, ERROR_UNSUPPORTED_DEVICE };
enum { START_OF_SWIPE_DATA = 21, END_OF_SWIPE_DATA = 22, UHF_READ_TIMEOUT = 28, UHF_READ_COMPLETE = 29, EVENT_CODE_COUNT = 39 };
enum { DF_STRING = 0, DF_BINARY, DF_STRUCT };
enum { MB_RESERVED = 0, MB_EPC, MB_TID, MB_USER };
#define ERROR_CODE_COUNT 208
#define RTE670X_FAMILY 1
/* At least the largest struct the wrapper reads from a swipe item: AAMVAData, 65,829 bytes. */
#define MAX_PAYLOAD 131072

typedef void (*DataCallback)(void *aParam, int aSequenceNum, int aDataType, int aDataLen, void *aDataPtr);
typedef void (*EventCallback)(void *aParam, int aEventType);

#pragma pack(push, 1)
typedef struct
{
    int DeviceType;
    unsigned char RebootOnFailedConnection;
    unsigned int RebootRetryAttempts, RebootWaitTimeout, RecoverWaitTimeout;
    int ConnectionType;
    unsigned char USBAutoDetect;
    unsigned int PortNumber, BaudRate, ByteSize;
    int Parity, StopBits;
    char ProtocolName[260];
    unsigned int CommandTimeout;
    unsigned char UseBCC, AutoSendEnableDevice;
    int SendMagTrackErrors, SendMagStartEndEvents;
    int puAAMVA;
} SwipeSettings;

typedef struct
{
    unsigned char puRawDataBuffer[8];
    unsigned int puRawDataBufferSize;
    unsigned short puManufacturerID;
    unsigned char puSerialNumber[6];
    unsigned short puMaskDesignerID;
    unsigned short puModelNumber;
} UHFTagIDData;

typedef struct
{
    unsigned char puUID[100];
    unsigned int puUIDLen;
    unsigned char puDataBuffer[100];
    unsigned int puDataBufferLen;
    int puMemoryBank;
    unsigned int puBankOffset;
} UHFTagMemoryData;
#pragma pack(pop)

int TORRADORReader_GetErrorCodeCount(void) { return ERROR_CODE_COUNT; }
int TORRADORReader_GetEventCodeCount(void) { return EVENT_CODE_COUNT; }

/* Reads hex byte pairs from aText into aOut (at most aMax); returns the count and moves *aEnd past them. */
static int ParseHex(const char *aText, unsigned char *aOut, int aMax, const char **aEnd)
{
    int n = 0;
    unsigned int byte;
    while (*aText == ' ' || *aText == '\t')
        aText++;
    while (n < aMax && isxdigit((unsigned char)aText[0]) && isxdigit((unsigned char)aText[1]) && sscanf(aText, "%2x", &byte) == 1)
    {
        aOut[n++] = (unsigned char)byte;
        aText += 2;
    }
    if (aEnd)
        *aEnd = aText;
    return n;
}

/* Swipe */

static pthread_mutex_t gSwipeLock = PTHREAD_MUTEX_INITIALIZER;
static int gSwipeInitialised = 0;
static SwipeSettings gSwipeSettings;
static DataCallback gSwipeData = NULL;
static EventCallback gSwipeEvent = NULL;
static void *gSwipeParam = NULL;
static pthread_t gSwipeThread;
static int gSwipeThreadRunning = 0;
static char *gSwipeText = NULL;

/* The callbacks as they are now; NULL once Shutdown has run. */
static int SwipeCallbacks(DataCallback *aData, EventCallback *aEvent, void **aParam)
{
    pthread_mutex_lock(&gSwipeLock);
    *aData = gSwipeData;
    *aEvent = gSwipeEvent;
    *aParam = gSwipeParam;
    int initialised = gSwipeInitialised;
    pthread_mutex_unlock(&gSwipeLock);
    return initialised;
}

static void SwipeEvent(int aEvent)
{
    DataCallback data;
    EventCallback event;
    void *param;
    if (SwipeCallbacks(&data, &event, &param) && event)
        event(param, aEvent);
}

static void *SwipeDelivery(void *aText)
{
    usleep(100 * 1000);
    SwipeEvent(START_OF_SWIPE_DATA);
    unsigned char *payload = malloc(MAX_PAYLOAD);
    for (char *line = strtok((char *)aText, "\n"); line != NULL; line = strtok(NULL, "\n"))
    {
        int item, format, consumed;
        if (sscanf(line, "%d %d%n", &item, &format, &consumed) != 2)
            continue;
        memset(payload, 0, MAX_PAYLOAD);
        int len = ParseHex(line + consumed, payload, MAX_PAYLOAD, NULL);
        DataCallback data;
        EventCallback event;
        void *param;
        if (SwipeCallbacks(&data, &event, &param) && data)
            data(param, item, format, len, payload);
    }
    free(payload);
    SwipeEvent(END_OF_SWIPE_DATA);
    return NULL;
}

static char *ReadFile(const char *aPath)
{
    FILE *file = aPath ? fopen(aPath, "rb") : NULL;
    if (file == NULL)
        return NULL;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    char *text = calloc(1, size + 1);
    if (fread(text, 1, size, file) != (size_t)size)
        text[0] = '\0';
    fclose(file);
    return text;
}

static void SwipeJoin(void)
{
    if (gSwipeThreadRunning)
    {
        pthread_join(gSwipeThread, NULL);
        gSwipeThreadRunning = 0;
    }
    free(gSwipeText);
    gSwipeText = NULL;
}

int TORRADORReader_SwipeInitialise(SwipeSettings *aSettings, DataCallback aData, EventCallback aEvent, void *aParam)
{
    if (aSettings == NULL)
        return ERROR_INVALID_PARAMETER;
    SwipeJoin();
    pthread_mutex_lock(&gSwipeLock);
    gSwipeSettings = *aSettings;
    gSwipeData = aData;
    gSwipeEvent = aEvent;
    gSwipeParam = aParam;
    gSwipeInitialised = 1;
    pthread_mutex_unlock(&gSwipeLock);
    gSwipeText = ReadFile(getenv("TORRADOR_SWIPE_FILE"));
    if (gSwipeText != NULL)
        gSwipeThreadRunning = pthread_create(&gSwipeThread, NULL, SwipeDelivery, gSwipeText) == 0;
    return ERROR_NONE;
}

int TORRADORReader_SwipeShutdown(void)
{
    pthread_mutex_lock(&gSwipeLock);
    int initialised = gSwipeInitialised;
    gSwipeInitialised = 0;
    gSwipeData = NULL;
    gSwipeEvent = NULL;
    gSwipeParam = NULL;
    pthread_mutex_unlock(&gSwipeLock);
    SwipeJoin();
    return initialised ? ERROR_NONE : ERROR_NOT_INITIALISED;
}

unsigned char TORRADORReader_IsSwipeInitialised(void)
{
    pthread_mutex_lock(&gSwipeLock);
    int initialised = gSwipeInitialised;
    pthread_mutex_unlock(&gSwipeLock);
    return initialised != 0;
}

int TORRADORReader_SwipeUpdateSettings(SwipeSettings *aSettings)
{
    if (aSettings == NULL)
        return ERROR_INVALID_PARAMETER;
    pthread_mutex_lock(&gSwipeLock);
    int err = gSwipeInitialised ? ERROR_NONE : ERROR_NOT_INITIALISED;
    if (err == ERROR_NONE)
        gSwipeSettings = *aSettings;
    pthread_mutex_unlock(&gSwipeLock);
    return err;
}

/* Sends an RTE command: its protocol characters, the null ones left out, then aTime when given. */
static int RTECommand(const char *aCommand, int aArg1, int aArg2, int aArg3, long aTime)
{
    pthread_mutex_lock(&gSwipeLock);
    int err = !gSwipeInitialised ? ERROR_NOT_INITIALISED : gSwipeSettings.DeviceType != RTE670X_FAMILY ? ERROR_UNSUPPORTED_DEVICE : ERROR_NONE;
    pthread_mutex_unlock(&gSwipeLock);
    const char *path = getenv("TORRADOR_RTE_LOG");
    FILE *log = (err == ERROR_NONE && path != NULL) ? fopen(path, "a") : NULL;
    if (log != NULL)
    {
        int args[] = { aArg1, aArg2, aArg3 };
        fputs(aCommand, log);
        for (int i = 0; i < 3; i++)
            if (args[i] != 0)
                fprintf(log, " %c", args[i]);
        if (aTime >= 0)
            fprintf(log, " %ld", aTime);
        fputc('\n', log);
        fclose(log);
    }
    return err;
}

int TORRADORReader_SwipeRTE_EnableDevice(int aDevice) { return RTECommand("ENABLE", aDevice, 0, 0, -1); }
int TORRADORReader_SwipeRTE_DisableDevice(int aDevice) { return RTECommand("DISABLE", aDevice, 0, 0, -1); }
int TORRADORReader_SwipeRTE_Inquire(int aDevice, int aTracks) { return RTECommand("INQUIRE", aDevice, aTracks, 0, -1); }
int TORRADORReader_SwipeRTE_OperateLED(int aDevice, int aStatus, int aOperation) { return RTECommand("LED", aDevice, aStatus, aOperation, -1); }
int TORRADORReader_SwipeRTE_OperateBuzzer(int aTone, unsigned int aTime) { return RTECommand("BUZZER", aTone, 0, 0, aTime); }
int TORRADORReader_SwipeRTE_ResetDevice(int aDevice) { return RTECommand("RESET", aDevice, 0, 0, -1); }



/* UHF */

static int gUHFInitialised = 0;

typedef struct
{
    unsigned char Bank[4][256]; /* by MemoryBank: reserved (none in the file), EPC, TID, user */
    int Len[4];
} Tag;

/* A UHF read: what was asked, kept so that a non-blocking read can run on its own thread. */
typedef struct
{
    int Kind;
    DataCallback Data;
    EventCallback Event;
    void *Param;
    int Sequence;
    unsigned char UID[256];
    int UIDLen;
    int Bank;
    unsigned int Offset, Count;
} UHFRead;

enum { READ_EPC, READ_TAG_ID, READ_MEMORY_BANK, READ_MEMORY_MAP };

static int ReadTags(Tag **aTags)
{
    char *text = ReadFile(getenv("TORRADOR_UHF_TAGS"));
    int count = 0;
    *aTags = NULL;
    for (char *line = text ? strtok(text, "\n") : NULL; line != NULL; line = strtok(NULL, "\n"))
    {
        Tag tag = { 0 };
        const char *p = line;
        for (int bank = MB_EPC; bank <= MB_USER; bank++)
            tag.Len[bank] = ParseHex(p, tag.Bank[bank], 256, &p);
        if (tag.Len[MB_EPC] == 0)
            continue;
        *aTags = realloc(*aTags, (count + 1) * sizeof(Tag));
        (*aTags)[count++] = tag;
    }
    free(text);
    return count;
}

static void RunRead(UHFRead *aRead)
{
    Tag *tags;
    int count = ReadTags(&tags), found = 0;
    for (int i = 0; i < count; i++)
    {
        Tag *tag = &tags[i];
        if (aRead->Kind == READ_EPC)
        {
            found++;
            if (aRead->Data)
                aRead->Data(aRead->Param, aRead->Sequence, DF_BINARY, tag->Len[MB_EPC], tag->Bank[MB_EPC]);
            continue;
        }
        if (tag->Len[MB_EPC] != aRead->UIDLen || memcmp(tag->Bank[MB_EPC], aRead->UID, aRead->UIDLen) != 0)
            continue;
        found++;
        if (aRead->Kind == READ_TAG_ID)
        {
            /* TID: class byte, then 12-bit mask designer ID and 12-bit model number; serial at bytes 6 to 11 */
            const unsigned char *tid = tag->Bank[MB_TID];
            UHFTagIDData id = { { 0 } };
            id.puRawDataBufferSize = tag->Len[MB_TID] < 8 ? tag->Len[MB_TID] : 8;
            memcpy(id.puRawDataBuffer, tid, id.puRawDataBufferSize);
            id.puManufacturerID = tid[0];
            id.puMaskDesignerID = (unsigned short)(((tid[1] << 4) | (tid[2] >> 4)) & 0xFFF);
            id.puModelNumber = (unsigned short)(((tid[2] & 0x0F) << 8) | tid[3]);
            memcpy(id.puSerialNumber, tid + 6, 6);
            if (aRead->Data)
                aRead->Data(aRead->Param, aRead->Sequence, DF_STRUCT, sizeof id, &id);
            continue;
        }
        /* a memory bank from a word offset, or the whole user memory from the map */
        int bank = aRead->Kind == READ_MEMORY_BANK ? aRead->Bank : MB_USER;
        unsigned int start = aRead->Kind == READ_MEMORY_BANK ? aRead->Offset * 2 : 0;
        unsigned int count2 = aRead->Kind == READ_MEMORY_BANK ? aRead->Count : (unsigned int)tag->Len[MB_USER];
        UHFTagMemoryData memory = { { 0 } };
        memcpy(memory.puUID, aRead->UID, aRead->UIDLen < 100 ? aRead->UIDLen : 100);
        memory.puUIDLen = aRead->UIDLen;
        memory.puMemoryBank = bank;
        memory.puBankOffset = aRead->Kind == READ_MEMORY_BANK ? aRead->Offset : 0;
        for (unsigned int b = start; bank >= 0 && bank <= MB_USER && b < (unsigned int)tag->Len[bank] && memory.puDataBufferLen < count2 && memory.puDataBufferLen < 100; b++)
            memory.puDataBuffer[memory.puDataBufferLen++] = tag->Bank[bank][b];
        if (aRead->Data)
            aRead->Data(aRead->Param, aRead->Sequence, DF_STRUCT, sizeof memory, &memory);
    }
    free(tags);
    if (aRead->Event)
        aRead->Event(aRead->Param, found ? UHF_READ_COMPLETE : UHF_READ_TIMEOUT);
}

static void *ReadThread(void *aRead)
{
    RunRead(aRead);
    free(aRead);
    return NULL;
}

static int StartRead(unsigned char aBlocking, UHFRead *aRead, const unsigned char *aUID, unsigned int aUIDLen)
{
    if (!gUHFInitialised)
        return ERROR_NOT_INITIALISED;
    if (aRead->Kind != READ_EPC && (aUID == NULL || aUIDLen == 0 || aUIDLen > sizeof aRead->UID))
        return ERROR_INVALID_PARAMETER;
    if (aUID != NULL)
        memcpy(aRead->UID, aUID, aUIDLen);
    aRead->UIDLen = aUIDLen;
    if (aBlocking)
    {
        RunRead(aRead);
        return ERROR_NONE;
    }
    UHFRead *copy = malloc(sizeof *copy);
    *copy = *aRead;
    pthread_t thread;
    if (pthread_create(&thread, NULL, ReadThread, copy) != 0)
    {
        free(copy);
        return ERROR_INVALID_PARAMETER;
    }
    pthread_detach(thread);
    return ERROR_NONE;
}

int TORRADORReader_UHFInitialise(void *aSettings)
{
    (void)aSettings;
    gUHFInitialised = 1;
    return ERROR_NONE;
}

int TORRADORReader_UHFShutdown(void)
{
    int err = gUHFInitialised ? ERROR_NONE : ERROR_NOT_INITIALISED;
    gUHFInitialised = 0;
    return err;
}

unsigned char TORRADORReader_UHFIsInitialised(void) { return gUHFInitialised != 0; }

int TORRADORReader_UHFGetEPC(unsigned char aBlocking, DataCallback aData, void *aParam, int aSequence, void *aEvent, EventCallback aEventCallback)
{
    UHFRead read = { READ_EPC, aData, aEventCallback, aParam, aSequence };
    (void)aEvent;
    return StartRead(aBlocking, &read, NULL, 0);
}

int TORRADORReader_UHFGetTagsInField(unsigned char aBlocking, DataCallback aData, void *aParam, int aSequence, void *aEvent, EventCallback aEventCallback)
{
    return TORRADORReader_UHFGetEPC(aBlocking, aData, aParam, aSequence, aEvent, aEventCallback);
}

int TORRADORReader_UHFGetTagID(unsigned char aBlocking, DataCallback aData, void *aParam, int aSequence, void *aEvent, EventCallback aEventCallback, const unsigned char *aUID, unsigned int aUIDLen)
{
    UHFRead read = { READ_TAG_ID, aData, aEventCallback, aParam, aSequence };
    (void)aEvent;
    return StartRead(aBlocking, &read, aUID, aUIDLen);
}

int TORRADORReader_UHFGetMemoryBankData(unsigned char aBlocking, int aBank, unsigned int aOffset, unsigned int aCount, DataCallback aData, void *aParam, int aSequence, void *aEvent, EventCallback aEventCallback, const unsigned char *aUID, unsigned int aUIDLen)
{
    UHFRead read = { READ_MEMORY_BANK, aData, aEventCallback, aParam, aSequence };
    (void)aEvent;
    read.Bank = aBank;
    read.Offset = aOffset;
    read.Count = aCount;
    return StartRead(aBlocking, &read, aUID, aUIDLen);
}

int TORRADORReader_UHFGetMemoryFromMap(unsigned char aBlocking, const unsigned char *aUID, unsigned int aUIDLen, DataCallback aData, void *aParam, int aSequence, void *aEvent, EventCallback aEventCallback)
{
    UHFRead read = { READ_MEMORY_MAP, aData, aEventCallback, aParam, aSequence };
    (void)aEvent;
    return StartRead(aBlocking, &read, aUID, aUIDLen);
}


