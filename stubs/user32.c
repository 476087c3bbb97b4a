/* Stand-in for Windows' user32.dll, so that the Engine's keyboard hook and SendInput run on Linux.
 * Windows is the host and is not rebuilt: this passes key events to the installed hook (from the
 * FIFO named by USER32_STUB_KEYS, or from StubKey) and reports what the program sends, one line
 * each, to the file named by USER32_STUB_LOG (standard output when unset).
 * Build: gcc -shared -fPIC -o stubs/bin/libuser32.so stubs/user32.c -lpthread */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef intptr_t (*HookProc)(int code, uintptr_t wparam, intptr_t lparam);
typedef struct { uint32_t vkCode, scanCode, flags, time; uintptr_t extra; } KBDLLHOOKSTRUCT;
typedef struct {
    uint32_t type;
    union {
        struct { int32_t dx, dy; uint32_t mouseData, flags, time; uintptr_t extra; } mi;
        struct { uint16_t vk, scan; uint32_t flags, time; uintptr_t extra; } ki;
    } u;
} INPUT;

static HookProc hook;
static char window_class[256] = "Notepad";
static int window_pid;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void out(const char *fmt, ...) {
    pthread_mutex_lock(&lock);
    const char *name = getenv("USER32_STUB_LOG");
    FILE *f = name ? fopen(name, "a") : stdout;
    if (f) {
        va_list ap;
        va_start(ap, fmt);
        vfprintf(f, fmt, ap);
        va_end(ap);
        fputc('\n', f);
        if (f == stdout) fflush(f); else fclose(f);
    }
    pthread_mutex_unlock(&lock);
}

int StubKey(unsigned vk, int down) {
    KBDLLHOOKSTRUCT k = { vk, 0, 0, 0, 0 };
    intptr_t r = hook ? hook(0, down ? 0x100 : 0x101, (intptr_t)&k) : 0;
    out("hook 0x%02X %s %s", vk, down ? "down" : "up", r ? "swallowed" : "passed");
    return (int)r;
}

void StubWindow(const char *cls, int pid) {
    snprintf(window_class, sizeof window_class, "%s", cls);
    window_pid = pid;
}

/* The hook runs on a short-lived thread for each key: a thread that has entered the program counts
 * as one of Mono's own, which it waits for at exit, so the long-lived reader never enters it. */
static void *key_thread(void *arg) {
    unsigned *key = arg;
    StubKey(key[0], key[1]);
    return NULL;
}

/* Reads "down VK", "up VK" and "window CLASS PID" lines; a FIFO ends at each writer's close, so
 * the file is opened again. */
static void *reader(void *arg) {
    const char *name = arg;
    char line[512], word[256];
    for (;;) {
        FILE *f = fopen(name, "r");
        if (!f) { sleep(1); continue; }
        while (fgets(line, sizeof line, f)) {
            int pid;
            if (sscanf(line, "window %255s %d", word, &pid) == 2) { StubWindow(word, pid); continue; }
            if (sscanf(line, "%255s", word) != 1) continue;
            char *rest = line + strspn(line, " \t") + strlen(word);
            unsigned vk = (unsigned)strtoul(rest, NULL, 0);
            if (!strcmp(word, "down") || !strcmp(word, "up")) {
                unsigned key[2] = { vk, !strcmp(word, "down") };
                pthread_t t;
                if (!pthread_create(&t, NULL, key_thread, key)) pthread_join(t, NULL);
            }
        }
        fclose(f);
    }
    return NULL;
}

void *SetWindowsHookEx(int id, HookProc proc, void *module, unsigned thread) {
    (void)id; (void)module; (void)thread;
    static int started;
    hook = proc;
    const char *keys = getenv("USER32_STUB_KEYS");
    if (keys && !started) {
        pthread_t t;
        started = 1;
        pthread_create(&t, NULL, reader, strdup(keys));
        pthread_detach(t);
    }
    return (void *)1;
}

int UnhookWindowsHookEx(void *h) { (void)h; hook = NULL; return 1; }

intptr_t CallNextHookEx(void *h, int code, uintptr_t wparam, intptr_t lparam) {
    (void)h; (void)code; (void)wparam; (void)lparam;
    return 0;
}

unsigned SendInput(unsigned n, INPUT *inputs, int size) {
    if (size != (int)sizeof(INPUT)) return 0;
    for (unsigned i = 0; i < n; i++) {
        if (inputs[i].type != 1) continue;
        const char *dir = inputs[i].u.ki.flags & 2 ? "up" : "down";
        if (inputs[i].u.ki.flags & 4)
            out("SendInput unicode U+%04X %s", inputs[i].u.ki.scan, dir);
        else
            out("SendInput vk 0x%02X %s%s", inputs[i].u.ki.vk, dir, inputs[i].u.ki.flags & 1 ? " extended" : "");
    }
    return n;
}

void *GetForegroundWindow(void) { return (void *)2; }

unsigned GetWindowThreadProcessId(void *w, unsigned *pid) {
    (void)w;
    if (pid) *pid = window_pid ? (unsigned)window_pid : (unsigned)getpid();
    return 1;
}

/* The Engine declares GetClassName with CharSet.Unicode: Windows' W entry, UTF-16 text. */
int GetClassNameW(void *w, uint16_t *buf, int max) {
    (void)w;
    int n = 0;
    for (; window_class[n] && n < max - 1; n++) buf[n] = (unsigned char)window_class[n];
    if (max > 0) buf[n] = 0;
    return n;
}
