/*
 * Stands in for AxMRDLLWP.dll, the native messaging client that 009_RaldeNex (RaldeNex.MRWeb) calls.
 * It reaches no service. It keeps one process-wide session, as the caller expects:
 *   login(qrFile, sessionPath)  writes the session file (the QR counts as scanned at once), then a
 *                               small PNG as the QR image; returns 1, or 0 if a file can't be written.
 *   restoreSession(sessionPath) connects when the session file exists: 1, else 0.
 *   sendWP(type, mobile, msg)   while connected, records the message in the outbox folder beside the
 *                               session folder (<sessions>/../outbox): type 0 writes the text to
 *                               <n>-<mobile>.txt, any other type copies the file msg names to
 *                               <n>-<mobile>-<file name>; returns the record's path. "LOGIN" when not
 *                               connected or the session file is gone, "ERROR:..." when it fails.
 *   IsConnected()               1 while connected, else 0.
 *   GetError()                  the last error text.
 *   DisconnectWP()              drops the connection, keeps the session file.
 *   LogoutWP()                  drops the connection and deletes the session file.
 * Strings are NUL-terminated UTF-8 (char*), as the exports take them. Built by build.sh.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <dirent.h>
#include <unistd.h>
#include <sys/stat.h>
#include <pthread.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int connected = 0;
static char session[4096] = "";
static char error[4200] = "";
static char reply[4200] = "";

/* an 8x8 black and white PNG */
static const unsigned char qrPng[] = {
    0x89, 0x50, 0x4e, 0x47, 0x0d, 0x0a, 0x1a, 0x0a, 0x00, 0x00, 0x00, 0x0d, 0x49, 0x48, 0x44, 0x52,
    0x00, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x08, 0x01, 0x00, 0x00, 0x00, 0x00, 0xec, 0x74, 0x83,
    0x26, 0x00, 0x00, 0x00, 0x0e, 0x49, 0x44, 0x41, 0x54, 0x78, 0xda, 0x63, 0x58, 0xc5, 0x10, 0xca,
    0x80, 0x84, 0x01, 0x21, 0x44, 0x03, 0xfd, 0x36, 0x4b, 0x21, 0xa9, 0x00, 0x00, 0x00, 0x00, 0x49,
    0x45, 0x4e, 0x44, 0xae, 0x42, 0x60, 0x82
};

static void setError(const char *what, const char *path)
{
    snprintf(error, sizeof error, "%s %s: %s", what, path, strerror(errno));
}

static int writeFile(const char *path, const void *data, size_t size)
{
    FILE *f = fopen(path, "wb");
    if (!f) { setError("Can't write", path); return 0; }
    int ok = fwrite(data, 1, size, f) == size;
    if (fclose(f) != 0 || !ok) { setError("Can't write", path); return 0; }
    return 1;
}

static int exists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0;
}

int login(const char *qrFile, const char *sessionPath)
{
    char text[4200];
    pthread_mutex_lock(&lock);
    snprintf(text, sizeof text, "session %s\n", sessionPath);
    int ok = writeFile(sessionPath, text, strlen(text)) && writeFile(qrFile, qrPng, sizeof qrPng);
    pthread_mutex_unlock(&lock);
    return ok;
}

int restoreSession(const char *sessionPath)
{
    pthread_mutex_lock(&lock);
    int ok = exists(sessionPath);
    if (ok) {
        snprintf(session, sizeof session, "%s", sessionPath);
        connected = 1;
    } else {
        setError("No session", sessionPath);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* the outbox folder beside the session's folder, made if missing */
static int outboxPath(char *out, size_t size)
{
    char dir[4096];
    snprintf(dir, sizeof dir, "%s", session);
    char *slash = strrchr(dir, '/');
    if (slash) *slash = 0; else strcpy(dir, ".");
    slash = strrchr(dir, '/');
    if (slash) *slash = 0; else strcpy(dir, ".");
    snprintf(out, size, "%s/outbox", dir);
    if (mkdir(out, 0777) != 0 && errno != EEXIST) { setError("Can't make", out); return 0; }
    return 1;
}

/* one more than the highest number the outbox's records start with */
static int nextNumber(const char *outbox)
{
    int n = 0;
    DIR *d = opendir(outbox);
    struct dirent *e;
    while (d && (e = readdir(d)) != NULL) {
        int k = atoi(e->d_name);
        if (k > n) n = k;
    }
    if (d) closedir(d);
    return n + 1;
}

static int copyFile(const char *from, const char *to)
{
    FILE *f = fopen(from, "rb");
    if (!f) { setError("Can't read", from); return 0; }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *data = malloc(size > 0 ? size : 1);
    int ok = data && fread(data, 1, size, f) == (size_t)size;
    fclose(f);
    if (!ok) setError("Can't read", from);
    else ok = writeFile(to, data, size);
    free(data);
    return ok;
}

char *sendWP(int msgType, const char *mobileNo, const char *msg)
{
    char outbox[4200], record[8400];
    pthread_mutex_lock(&lock);
    if (!connected || !exists(session)) {
        snprintf(reply, sizeof reply, "LOGIN:not logged in");
    } else if (outboxPath(outbox, sizeof outbox)) {
        int n = nextNumber(outbox), ok;
        if (msgType == 0) {
            snprintf(record, sizeof record, "%s/%d-%s.txt", outbox, n, mobileNo);
            ok = writeFile(record, msg, strlen(msg));
        } else {
            const char *name = strrchr(msg, '/');
            snprintf(record, sizeof record, "%s/%d-%s-%s", outbox, n, mobileNo, name ? name + 1 : msg);
            ok = copyFile(msg, record);
        }
        if (ok) snprintf(reply, sizeof reply, "%s", record);
        else snprintf(reply, sizeof reply, "ERROR:%s", error);
    } else {
        snprintf(reply, sizeof reply, "ERROR:%s", error);
    }
    pthread_mutex_unlock(&lock);
    return reply;
}

int IsConnected(void)
{
    return connected;
}

char *GetError(void)
{
    return error;
}

void DisconnectWP(void)
{
    pthread_mutex_lock(&lock);
    connected = 0;
    pthread_mutex_unlock(&lock);
}

void LogoutWP(void)
{
    pthread_mutex_lock(&lock);
    if (connected) unlink(session);
    connected = 0;
    pthread_mutex_unlock(&lock);
}
