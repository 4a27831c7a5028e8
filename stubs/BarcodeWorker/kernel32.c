/*
 * Stand-in for the Windows "kernel32.dll" functions that 002_Drarivan's worker loader calls, for Linux,
 * where Mono looks DllImport("kernel32.dll") up as libkernel32.so. Library loading goes over
 * dlopen/dlsym/dlclose; paths, ini files and the system information are this machine's. Strings are the
 * 8-bit (UTF-8) char* Mono passes for CharSet.Auto and CharSet.Ansi on Linux; '\' in a path is taken as
 * a separator, as Windows does.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

/* Handles handed out by LoadLibrary, with their counts, so FreeLibrary fails on a handle that is no
 * longer loaded (as on Windows) instead of closing it again. */
typedef struct Loaded {
    void *handle;
    int count;
    struct Loaded *next;
} Loaded;

static Loaded *loaded = NULL;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

/* Windows convention: the length copied without the terminator, or the size needed when it does not fit. */
static uint32_t copy_out(const char *text, char *buffer, uint32_t size)
{
    size_t n = strlen(text);
    if (buffer == NULL || n + 1 > size)
        return (uint32_t)(n + 1);
    memcpy(buffer, text, n + 1);
    return (uint32_t)n;
}

static Loaded *find(void *handle)
{
    Loaded *l;
    for (l = loaded; l != NULL; l = l->next)
        if (l->handle == handle && l->count > 0)
            return l;
    return NULL;
}

EXPORT void *LoadLibrary(const char *fileName)
{
    char *path;
    void *handle;
    Loaded *l;
    if (fileName == NULL)
        return NULL;
    path = unix_path(fileName);
    handle = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    free(path);
    if (handle == NULL)
        return NULL;
    pthread_mutex_lock(&lock);
    l = find(handle);
    if (l == NULL) {
        l = calloc(1, sizeof(Loaded));
        l->handle = handle;
        l->next = loaded;
        loaded = l;
    }
    l->count++;
    pthread_mutex_unlock(&lock);
    return handle;
}

EXPORT int FreeLibrary(void *module)
{
    Loaded *l;
    pthread_mutex_lock(&lock);
    l = find(module);
    if (l != NULL) {
        l->count--;
        dlclose(module);
    }
    pthread_mutex_unlock(&lock);
    return l != NULL;
}

EXPORT void *GetProcAddress(void *module, const char *procName)
{
    Loaded *l;
    pthread_mutex_lock(&lock);
    l = find(module);
    pthread_mutex_unlock(&lock);
    if (l == NULL || procName == NULL)
        return NULL;
    return dlsym(module, procName);
}

/* NULL: the program's own file; otherwise the file of a library loaded with LoadLibrary. */
EXPORT uint32_t GetModuleFileName(void *module, char *fileName, uint32_t size)
{
    char path[4096];
    if (module == NULL) {
        ssize_t n = readlink("/proc/self/exe", path, sizeof(path) - 1);
        if (n < 0)
            return 0;
        path[n] = 0;
    } else {
        struct link_map *map = NULL;
        if (find(module) == NULL || dlinfo(module, RTLD_DI_LINKMAP, &map) != 0 || map == NULL)
            return 0;
        snprintf(path, sizeof(path), "%s", map->l_name);
    }
    if (size == 0)
        return 0;
    if (strlen(path) + 1 > size) {
        memcpy(fileName, path, size - 1);
        fileName[size - 1] = 0;
        return size;
    }
    return copy_out(path, fileName, size);
}

/* The folder of the system libraries. */
EXPORT uint32_t GetSystemDirectory(char *buffer, uint32_t size)
{
    return copy_out("/usr/lib", buffer, size);
}

/* The folder the system is installed in. */
EXPORT uint32_t GetWindowsDirectory(char *buffer, uint32_t size)
{
    return copy_out("/usr", buffer, size);
}

/* There are no short (8.3) names here: the long name is the path itself, if it exists. */
EXPORT uint32_t GetLongPathName(const char *shortPath, char *longPath, uint32_t size)
{
    char *path;
    uint32_t r = 0;
    if (shortPath == NULL)
        return 0;
    path = unix_path(shortPath);
    if (access(path, F_OK) == 0)
        r = copy_out(path, longPath, size);
    free(path);
    return r;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* Reads "key=value" under "[section]" of an ini file; a name without a folder is looked for in the
 * system's folder. Copies the default when the file, section or key is missing. */
EXPORT uint32_t GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
                                        char *value, uint32_t size, const char *fileName)
{
    char line[4096], *path, *found = NULL;
    const char *result = defaultValue != NULL ? defaultValue : "";
    int inSection = 0;
    FILE *f;
    size_t n;
    if (size == 0)
        return 0;
    if (fileName != NULL && section != NULL && key != NULL) {
        path = unix_path(fileName);
        if (strchr(path, '/') == NULL) {
            char *full = malloc(strlen(path) + 6);
            sprintf(full, "/usr/%s", path);
            free(path);
            path = full;
        }
        f = fopen(path, "r");
        free(path);
        if (f != NULL) {
            while (found == NULL && fgets(line, sizeof(line), f) != NULL) {
                char *t = trim(line), *eq;
                if (*t == '[') {
                    char *end = strchr(t, ']');
                    if (end != NULL)
                        *end = 0;
                    inSection = strcasecmp(trim(t + 1), section) == 0;
                } else if (inSection && *t != ';' && (eq = strchr(t, '=')) != NULL) {
                    *eq = 0;
                    if (strcasecmp(trim(t), key) == 0)
                        found = strdup(trim(eq + 1));
                }
            }
            fclose(f);
        }
    }
    if (found != NULL)
        result = found;
    n = strlen(result);
    if (n > size - 1)
        n = size - 1;
    memcpy(value, result, n);
    value[n] = 0;
    free(found);
    return (uint32_t)n;
}

typedef struct {
    uint16_t processorArchitecture;
    uint16_t reserved;
    uint32_t pageSize;
    void *minimumApplicationAddress;
    void *maximumApplicationAddress;
    uintptr_t activeProcessorMask;
    uint32_t numberOfProcessors;
    uint32_t processorType;
    uint32_t allocationGranularity;
    uint16_t processorLevel;
    uint16_t processorRevision;
} SYSTEM_INFO;

/* This machine's processor, under the Windows architecture numbers. */
EXPORT void GetNativeSystemInfo(SYSTEM_INFO *info)
{
    long cpus = sysconf(_SC_NPROCESSORS_ONLN);
    memset(info, 0, sizeof(*info));
#if defined(__x86_64__)
    info->processorArchitecture = 9;      /* AMD64 */
    info->processorType = 8664;
#elif defined(__i386__)
    info->processorArchitecture = 0;      /* INTEL */
    info->processorType = 586;
#elif defined(__aarch64__)
    info->processorArchitecture = 12;     /* ARM64 */
#elif defined(__arm__)
    info->processorArchitecture = 5;      /* ARM */
#else
    info->processorArchitecture = 0xFFFF; /* unknown */
#endif
    info->pageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->allocationGranularity = info->pageSize;
    info->minimumApplicationAddress = (void *)(uintptr_t)info->pageSize;
    info->maximumApplicationAddress = (void *)(uintptr_t)(sizeof(void *) == 8 ? 0x7FFFFFFFFFFFull : 0xBFFFFFFFul);
    info->numberOfProcessors = cpus > 0 ? (uint32_t)cpus : 1;
    info->activeProcessorMask = info->numberOfProcessors >= sizeof(uintptr_t) * 8
        ? ~(uintptr_t)0 : (((uintptr_t)1 << info->numberOfProcessors) - 1);
}
