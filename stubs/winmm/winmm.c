/* Stands in for winmm.dll's mciSendStringA, through which AudioForm (Elnevex.SigNETPro.Presentation)
 * records the microphone: "open new type waveaudio alias <a>", "record <a>", "pause <a>",
 * "stop <a>", "save <a> \"<file>\"", "close <a>". There is no microphone here: the device records
 * the time it runs as silence, in a new waveaudio device's format (11025 Hz, 8-bit, mono), and
 * "save" writes what it has recorded as a WAV file. Returns 0 or an MCI error code. Built by
 * ElnevexSigNETProPresentation.csproj as libwinmm.so, which Mono loads for DllImport("winmm.dll")
 * from beside the assembly. */
#define _GNU_SOURCE /* strcasestr */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define RATE 11025
#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_SAVED 286

static char alias[64];            /* "" when no device is open */
static double recorded;           /* seconds recorded before the current run */
static double started = -1;       /* when the current run began, -1 when not recording */

static double now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static void put32(FILE *f, unsigned v) { fwrite(&v, 4, 1, f); }
static void put16(FILE *f, unsigned short v) { fwrite(&v, 2, 1, f); }

static int save(const char *path)
{
    char file[4096];
    unsigned samples = (unsigned)(recorded * RATE), i;
    FILE *f;
    /* Windows paths: a backslash separates folders there too */
    snprintf(file, sizeof file, "%s", path);
    for (i = 0; file[i]; i++)
        if (file[i] == '\\')
            file[i] = '/';
    f = fopen(file, "wb");
    if (f == NULL)
        return MCIERR_FILE_NOT_SAVED;
    fwrite("RIFF", 4, 1, f); put32(f, 36 + samples); fwrite("WAVEfmt ", 8, 1, f);
    put32(f, 16); put16(f, 1); put16(f, 1); put32(f, RATE); put32(f, RATE); put16(f, 1); put16(f, 8);
    fwrite("data", 4, 1, f); put32(f, samples);
    for (i = 0; i < samples; i++)
        fputc(0x80, f);
    return fclose(f) == 0 ? 0 : MCIERR_FILE_NOT_SAVED;
}

int mciSendStringA(const char *command, char *returnString, int returnLength, void *callback)
{
    char verb[16] = "", name[64] = "", path[4096] = "";
    if (sscanf(command, "%15s %63s", verb, name) < 2)
        return MCIERR_UNRECOGNIZED_COMMAND;
    if (strcasecmp(verb, "open") == 0)
    {
        const char *as = strcasestr(command, " alias ");
        if (strcasecmp(name, "new") != 0 || as == NULL || sscanf(as + 7, "%63s", alias) != 1)
            return MCIERR_UNRECOGNIZED_COMMAND;
        recorded = 0;
        started = -1;
        return 0;
    }
    if (alias[0] == '\0' || strcasecmp(name, alias) != 0)
        return MCIERR_INVALID_DEVICE_NAME;
    if (strcasecmp(verb, "record") == 0)
    {
        if (started < 0)
            started = now();
        return 0;
    }
    if (strcasecmp(verb, "pause") == 0 || strcasecmp(verb, "stop") == 0 || strcasecmp(verb, "save") == 0
        || strcasecmp(verb, "close") == 0)
    {
        if (started >= 0)
            recorded += now() - started;
        started = -1;
        if (strcasecmp(verb, "close") == 0)
            alias[0] = '\0';
        if (strcasecmp(verb, "save") != 0)
            return 0;
        if (sscanf(command, "%*s %*s \"%4095[^\"]\"", path) != 1 && sscanf(command, "%*s %*s %4095s", path) != 1)
            return MCIERR_UNRECOGNIZED_COMMAND;
        return save(path);
    }
    return MCIERR_UNRECOGNIZED_COMMAND;
}
