/*
 * Stand-in for the document reader's native AAMVA parser ("ParserDll"), which can't be had here.
 * A small C library with the entry points Parser.cs declares, really parsing AAMVA text:
 * - a barcode: the header ('@', separators, "ANSI ", IIN, versions, number of entries, subfile
 *   designators) and the DL or ID subfile's data elements, one per line;
 * - a magnetic stripe: the three AAMVA tracks, mapped to the barcode's element IDs.
 * The result is written into the caller's AAMVAData buffer (layout as in AAMVAData, Pack = 1).
 */
#include <ctype.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NONE 0
#define ERROR_NOT_INITIALISED 1
#define ERROR_INVALID_PARAMETER 2
#define ERROR_INVALID_DATA 3

#define AAMVA_DS_BARCODE 0
#define AAMVA_DS_MAGSTRIPE 1

#pragma pack(push, 1)
typedef struct
{
    char ID[4];
    char Value[1024];
} AAMVADataElement;

typedef struct
{
    char FileType[6];
    char IIN[7];
    int AAMVAVersion;
    int JurisdictionVersion;
    int NumberOfEntries;
    char Sex[8];
    int DataElementCount;
    AAMVADataElement DataElements[64];
} AAMVAData;
#pragma pack(pop)

static int gInitialised = 0;

int Parser_Initialise(const char *aConfigDir, void *aSettings)
{
    (void)aConfigDir;
    (void)aSettings;
    gInitialised = 1;
    return ERROR_NONE;
}

int Parser_Shutdown(void)
{
    gInitialised = 0;
    return ERROR_NONE;
}

static void CopyText(char *aDst, size_t aDstSize, const char *aSrc, size_t aLen)
{
    if (aLen >= aDstSize)
        aLen = aDstSize - 1;
    memcpy(aDst, aSrc, aLen);
    aDst[aLen] = '\0';
}

static int Digits(const char *aText, int aCount)
{
    int value = 0;
    for (int i = 0; i < aCount; i++)
    {
        if (!isdigit((unsigned char)aText[i]))
            return -1;
        value = value * 10 + (aText[i] - '0');
    }
    return value;
}

static void AddElement(AAMVAData *aData, const char *aID, const char *aValue, size_t aLen)
{
    while (aLen > 0 && aValue[aLen - 1] == ' ')
        aLen--;
    if (aLen == 0 || aData->DataElementCount >= 64)
        return;
    AAMVADataElement *element = &aData->DataElements[aData->DataElementCount++];
    CopyText(element->ID, sizeof element->ID, aID, 3);
    CopyText(element->Value, sizeof element->Value, aValue, aLen);
}

static void SetSex(AAMVAData *aData, char aCode)
{
    const char *sex = "Unknown";
    if (aCode == '1' || aCode == 'M')
        sex = "Male";
    else if (aCode == '2' || aCode == 'F')
        sex = "Female";
    CopyText(aData->Sex, sizeof aData->Sex, sex, strlen(sex));
}

/* Data elements of one subfile: "DAQ..." lines separated by LF, ended by CR or the end. */
static void ParseSubfile(AAMVAData *aData, const char *aText, const char *aEnd)
{
    while (aText < aEnd && *aText != '\r')
    {
        const char *line = aText;
        while (aText < aEnd && *aText != '\n' && *aText != '\r')
            aText++;
        if (aText - line > 3)
        {
            AddElement(aData, line, line + 3, aText - line - 3);
            if (strncmp(line, "DBC", 3) == 0)
                SetSex(aData, line[3]);
        }
        if (aText < aEnd && *aText == '\n')
            aText++;
    }
}

static int ParseBarcode(const char *aText, int aLen, AAMVAData *aData)
{
    const char *end = aText + aLen;
    const char *ansi;
    if (aLen < 4 || aText[0] != '@' || (ansi = strstr(aText, "ANSI ")) == NULL || end - ansi < 15)
        return ERROR_INVALID_DATA;
    CopyText(aData->FileType, sizeof aData->FileType, ansi, 5);
    CopyText(aData->IIN, sizeof aData->IIN, ansi + 5, 6);
    aData->AAMVAVersion = Digits(ansi + 11, 2);
    /* version 01 has no jurisdiction version before the number of entries */
    const char *p = ansi + 13;
    if (aData->AAMVAVersion > 1)
    {
        aData->JurisdictionVersion = Digits(p, 2);
        p += 2;
    }
    aData->NumberOfEntries = Digits(p, 2);
    p += 2;
    if (aData->AAMVAVersion < 0 || aData->NumberOfEntries <= 0 || end - p < 10 * aData->NumberOfEntries)
        return ERROR_INVALID_DATA;

    const char *afterDesignators = p + 10 * aData->NumberOfEntries;
    for (int i = 0; i < aData->NumberOfEntries; i++, p += 10)
    {
        if (strncmp(p, "DL", 2) != 0 && strncmp(p, "ID", 2) != 0)
            continue;
        /* the designator's offset, or the first subfile when the offset misses it */
        int offset = Digits(p + 2, 4);
        const char *subfile = aText + offset;
        if (offset < 0 || subfile + 2 > end || strncmp(subfile, p, 2) != 0)
            subfile = afterDesignators;
        if (subfile + 2 > end || strncmp(subfile, p, 2) != 0)
            return ERROR_INVALID_DATA;
        ParseSubfile(aData, subfile + 2, end);
        return ERROR_NONE;
    }
    return ERROR_INVALID_DATA;
}

/* Returns the text between the start sentinel aStart and the end sentinel '?', and moves *aText past it. */
static const char *Track(const char **aText, const char *aEnd, const char *aStarts, size_t *aLen)
{
    const char *p = *aText;
    while (p < aEnd && (isspace((unsigned char)*p)))
        p++;
    if (p >= aEnd || strchr(aStarts, *p) == NULL)
        return NULL;
    const char *stop = memchr(p, '?', aEnd - p);
    if (stop == NULL)
        return NULL;
    *aLen = stop - p - 1;
    *aText = stop + 1;
    return p + 1;
}

/* Adds the field of aText up to aSep (or aMax characters), and returns what follows it. */
static const char *Field(AAMVAData *aData, const char *aID, const char *aText, const char *aEnd, char aSep, size_t aMax)
{
    const char *p = aText;
    while (p < aEnd && *p != aSep && (size_t)(p - aText) < aMax)
        p++;
    AddElement(aData, aID, aText, p - aText);
    return (p < aEnd && *p == aSep) ? p + 1 : p;
}

static int ParseMagStripe(const char *aText, int aLen, AAMVAData *aData)
{
    const char *end = aText + aLen;
    const char *cursor = aText;
    size_t len1, len2, len3;
    const char *t1 = Track(&cursor, end, "%", &len1);
    const char *t2 = Track(&cursor, end, ";", &len2);
    const char *t3 = Track(&cursor, end, "%#!", &len3);
    if (t1 == NULL || t2 == NULL || len1 < 3 || len2 < 19)
        return ERROR_INVALID_DATA;

    /* track 1: state, city ^ last $ first $ middle ^ address ^ */
    const char *e1 = t1 + len1;
    AddElement(aData, "DAJ", t1, 2);
    const char *p = Field(aData, "DAI", t1 + 2, e1, '^', 13);
    const char *nameEnd = memchr(p, '^', e1 - p);
    if (nameEnd == NULL)
        nameEnd = e1;
    p = Field(aData, "DCS", p, nameEnd, '$', 35);
    p = Field(aData, "DAC", p, nameEnd, '$', 35);
    Field(aData, "DAD", p, nameEnd, '$', 35);
    p = nameEnd < e1 ? nameEnd + 1 : e1;
    Field(aData, "DAG", p, e1, '^', 29);

    /* track 2: IIN, licence number = expiry YYMM, birth date CCYYMMDD, licence number overflow */
    const char *e2 = t2 + len2;
    CopyText(aData->IIN, sizeof aData->IIN, t2, 6);
    const char *sep = memchr(t2 + 6, '=', e2 - t2 - 6);
    if (sep == NULL || e2 - sep < 13)
        return ERROR_INVALID_DATA;
    char number[32];
    size_t n = sep - t2 - 6;
    CopyText(number, sizeof number, t2 + 6, n);
    size_t overflow = e2 - sep - 13;
    if (overflow > 0 && n + overflow < sizeof number && sep[13] != '=')
        CopyText(number + n, sizeof number - n, sep + 13, overflow);
    AddElement(aData, "DAQ", number, strlen(number));
    AddElement(aData, "DBA", sep + 1, 4);
    AddElement(aData, "DBB", sep + 5, 8);

    /* track 3: versions, postal code, class, restrictions, endorsements, sex, height, weight, hair, eyes */
    static const struct { const char *id; size_t len; } fields3[] = {
        { "DAK", 11 }, { "DCA", 2 }, { "DCB", 10 }, { "DCD", 4 }, { "DBC", 1 },
        { "DAU", 3 }, { "DAW", 3 }, { "DAZ", 3 }, { "DAY", 3 } };
    if (t3 != NULL && len3 > 2)
    {
        const char *q = t3 + 2, *e3 = t3 + len3;
        for (size_t i = 0; i < sizeof fields3 / sizeof fields3[0] && q < e3; i++)
        {
            size_t flen = (size_t)(e3 - q) < fields3[i].len ? (size_t)(e3 - q) : fields3[i].len;
            AddElement(aData, fields3[i].id, q, flen);
            if (i == 4)
                SetSex(aData, *q);
            q += flen;
        }
    }
    return ERROR_NONE;
}

int Parser_ParseAAMVA(const char *aDataStr, int aDataLength, AAMVAData *aData, int aDataSource)
{
    if (!gInitialised)
        return ERROR_NOT_INITIALISED;
    if (aDataStr == NULL || aData == NULL || aDataLength < 0)
        return ERROR_INVALID_PARAMETER;
    memset(aData, 0, sizeof *aData);
    int err = ERROR_INVALID_PARAMETER;
    if (aDataSource == AAMVA_DS_BARCODE)
        err = ParseBarcode(aDataStr, aDataLength, aData);
    else if (aDataSource == AAMVA_DS_MAGSTRIPE)
        err = ParseMagStripe(aDataStr, aDataLength, aData);
    if (err != ERROR_NONE)
        memset(aData, 0, sizeof *aData);
    return err;
}
