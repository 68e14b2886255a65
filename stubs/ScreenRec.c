/* Stand-in for the native screen recorder library (ScreenRec.dll) that IxvoZo imports through
   CDllInvokeAPI. It keeps the recording state and writes the output file, but captures nothing:
   the file holds only an mp4 'ftyp' header. Built by .ci/run as libScreenRec.so. */
#include <stdio.h>

#define E_NO_INIT ((int)0x80000002)
#define E_STATE (-1)

enum { IDLE, RECORDING, PAUSED };

static int inited = 0;
static int state = IDLE;
static FILE *out = NULL;

static void close_file(void)
{
    if (out != NULL)
    {
        fclose(out);
        out = NULL;
    }
    state = IDLE;
}

int InitScreenRec(void)
{
    inited = 1;
    return 0;
}

int UnInitScreenRec(void)
{
    if (!inited)
        return E_NO_INIT;
    close_file();
    inited = 0;
    return 0;
}

int StartScreenRecording(const char *mp4Path)
{
    static const unsigned char ftyp[] = { 0, 0, 0, 20, 'f', 't', 'y', 'p', 'i', 's', 'o', 'm', 0, 0, 2, 0, 'i', 's', 'o', 'm' };
    if (!inited)
        return E_NO_INIT;
    if (state != IDLE || mp4Path == NULL || (out = fopen(mp4Path, "wb")) == NULL)
        return E_STATE;
    fwrite(ftyp, 1, sizeof ftyp, out);
    state = RECORDING;
    return 0;
}

int StopScreenRecording(void)
{
    if (!inited)
        return E_NO_INIT;
    if (state == IDLE)
        return E_STATE;
    close_file();
    return 0;
}

int Pause(void)
{
    if (!inited)
        return E_NO_INIT;
    if (state != RECORDING)
        return E_STATE;
    state = PAUSED;
    return 0;
}

int ResumeRec(void)
{
    if (!inited)
        return E_NO_INIT;
    if (state != PAUSED)
        return E_STATE;
    state = RECORDING;
    return 0;
}

/* Queue lengths, frame and bit rates: nothing is encoded here, so every value is 0. */
int GetScreenRecStatus(int flags)
{
    (void)flags;
    return inited ? 0 : E_NO_INIT;
}
