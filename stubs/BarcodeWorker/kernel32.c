/*
 * Stand-in for the Windows "kernel32.dll" functions that 002_Drarivan's worker loader calls, for Linux,
 * where Mono looks DllImport("kernel32.dll") up as libkernel32.so; also the private-profile (ini file)
 * calls of 060_ImageGearWindowsForms, read and write, in their 8-bit and wide forms; the memory handle calls
 * of 057_ImageGear (TWAIN containers and transferred images). Library loading goes over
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

/* An ini file's path: '\' taken as '/', and a name without a folder looked for in the system's folder
 * (as Windows looks in its own). */
static char *ini_path(const char *fileName)
{
    char *path = unix_path(fileName);
    if (strchr(path, '/') == NULL) {
        char *full = malloc(strlen(path) + 6);
        sprintf(full, "/usr/%s", path);
        free(path);
        path = full;
    }
    return path;
}

/* The value of "key=value" under "[section]" of an ini file (names compared without case), or NULL when
 * the file, section or key is missing. */
static char *ini_lookup(const char *section, const char *key, const char *fileName)
{
    char line[4096], *path, *found = NULL;
    int inSection = 0;
    FILE *f;
    if (fileName == NULL || section == NULL || key == NULL)
        return NULL;
    path = ini_path(fileName);
    f = fopen(path, "r");
    free(path);
    if (f == NULL)
        return NULL;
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
    return found;
}

/* Copies the value, cut to size - 1 characters; returns the length copied. */
static uint32_t copy_value(const char *text, char *value, uint32_t size)
{
    size_t n = strlen(text);
    if (n > size - 1)
        n = size - 1;
    memcpy(value, text, n);
    value[n] = 0;
    return (uint32_t)n;
}

/* Reads "key=value" under "[section]" of an ini file. Copies the default when the file, section or key
 * is missing. */
EXPORT uint32_t GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
                                        char *value, uint32_t size, const char *fileName)
{
    char *found;
    uint32_t n;
    if (size == 0)
        return 0;
    found = ini_lookup(section, key, fileName);
    n = copy_value(found != NULL ? found : defaultValue != NULL ? defaultValue : "", value, size);
    free(found);
    return n;
}

/* The leading decimal number of the value; the default when the key is missing, 0 when the value is
 * negative or no number. */
EXPORT uint32_t GetPrivateProfileInt(const char *section, const char *key, int32_t defaultValue,
                                     const char *fileName)
{
    char *found = ini_lookup(section, key, fileName), *s;
    uint32_t n = 0;
    if (found == NULL)
        return (uint32_t)defaultValue;
    for (s = found; isdigit((unsigned char)*s); s++)
        n = n * 10 + (uint32_t)(*s - '0');
    free(found);
    return n;
}

typedef struct {
    char **lines;
    size_t count, capacity;
} Lines;

static void lines_insert(Lines *l, size_t at, char *line)
{
    if (l->count == l->capacity) {
        l->capacity = l->capacity ? l->capacity * 2 : 16;
        l->lines = realloc(l->lines, l->capacity * sizeof(char *));
    }
    memmove(l->lines + at + 1, l->lines + at, (l->count - at) * sizeof(char *));
    l->lines[at] = line;
    l->count++;
}

static void lines_remove(Lines *l, size_t at)
{
    free(l->lines[at]);
    memmove(l->lines + at, l->lines + at + 1, (l->count - at - 1) * sizeof(char *));
    l->count--;
}

/* The section a line opens ("[name]" gives "name", compared without case), or -1 when it opens none. */
static int opens_section(const char *line, const char *section)
{
    char buffer[4096], *t, *end;
    snprintf(buffer, sizeof(buffer), "%s", line);
    t = trim(buffer);
    if (*t != '[')
        return -1;
    if ((end = strchr(t, ']')) != NULL)
        *end = 0;
    return strcasecmp(trim(t + 1), section) == 0;
}

static int is_key(const char *line, const char *key)
{
    char buffer[4096], *t, *eq;
    snprintf(buffer, sizeof(buffer), "%s", line);
    t = trim(buffer);
    if (*t == ';' || *t == '[' || (eq = strchr(t, '=')) == NULL)
        return 0;
    *eq = 0;
    return strcasecmp(trim(t), key) == 0;
}

static char *make_line(const char *a, const char *b, const char *c)
{
    char *line = malloc(strlen(a) + strlen(b) + strlen(c) + 1);
    sprintf(line, "%s%s%s", a, b, c);
    return line;
}

/* Writes "key=value" under "[section]" of an ini file, making the file and the section when missing and
 * keeping the other lines as they are. A NULL value deletes the key, a NULL key the whole section.
 * The file is written anew beside and then moved into place. */
EXPORT int WritePrivateProfileString(const char *section, const char *key, const char *value,
                                     const char *fileName)
{
    Lines l = {0};
    char line[4096], *path, *temp;
    size_t i, start = 0, end = 0;
    int found = 0, ok;
    FILE *f;
    if (section == NULL || fileName == NULL)
        return 0;
    path = ini_path(fileName);
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof(line), f) != NULL) {
            line[strcspn(line, "\r\n")] = 0;
            lines_insert(&l, l.count, strdup(line));
        }
        fclose(f);
    }
    /* the section's lines: start (its header) up to end (the next header) */
    for (i = 0; i < l.count && !found; i++)
        if (opens_section(l.lines[i], section) == 1) {
            found = 1;
            start = i;
            for (end = i + 1; end < l.count && opens_section(l.lines[end], section) == -1; end++)
                ;
        }
    if (key == NULL) {
        if (found)
            for (i = start; i < end; i++)
                lines_remove(&l, start);
    } else if (!found) {
        if (value != NULL) {
            if (l.count > 0 && *l.lines[l.count - 1] != 0)
                lines_insert(&l, l.count, strdup(""));
            lines_insert(&l, l.count, make_line("[", section, "]"));
            lines_insert(&l, l.count, make_line(key, "=", value));
        }
    } else {
        size_t at = end;
        for (i = start + 1; i < end; i++)
            if (is_key(l.lines[i], key))
                break;
        if (i < end) {
            lines_remove(&l, i);
            if (value != NULL)
                lines_insert(&l, i, make_line(key, "=", value));
        } else if (value != NULL) {
            /* after the section's last line that is not blank */
            while (at > start + 1 && *trim(strcpy(line, l.lines[at - 1])) == 0)
                at--;
            lines_insert(&l, at, make_line(key, "=", value));
        }
    }
    temp = make_line(path, ".", "new");
    ok = (f = fopen(temp, "w")) != NULL;
    for (i = 0; ok && i < l.count; i++)
        ok = fprintf(f, "%s\r\n", l.lines[i]) >= 0;
    if (f != NULL)
        ok = fclose(f) == 0 && ok;
    ok = ok && rename(temp, path) == 0;
    if (!ok)
        unlink(temp);
    for (i = 0; i < l.count; i++)
        free(l.lines[i]);
    free(l.lines);
    free(temp);
    free(path);
    return ok;
}

/* The wide (UTF-16) forms, which CharSet.Unicode imports find first: they hand the managed string's own
 * characters over, so a value copied into a string passed as the buffer reaches the caller. */
static char *from_wide(const uint16_t *w)
{
    size_t n = 0, i;
    char *s, *p;
    if (w == NULL)
        return NULL;
    while (w[n])
        n++;
    s = p = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = (char)c;
        else if (c < 0x800) {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return s;
}

/* Copies UTF-8 text into a UTF-16 buffer of size units, cut to size - 1; returns the units copied. */
static uint32_t copy_wide(const char *text, uint16_t *value, uint32_t size)
{
    const unsigned char *s = (const unsigned char *)text;
    uint32_t n = 0;
    while (*s) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*s & 0xC0) == 0x80)
            c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000) {
            if (n + 2 > size - 1)
                break;
            c -= 0x10000;
            value[n++] = (uint16_t)(0xD800 + (c >> 10));
            value[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else {
            if (n + 1 > size - 1)
                break;
            value[n++] = (uint16_t)c;
        }
    }
    value[n] = 0;
    return n;
}

EXPORT uint32_t GetPrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *defaultValue,
                                         uint16_t *value, uint32_t size, const uint16_t *fileName)
{
    char *s = from_wide(section), *k = from_wide(key), *d = from_wide(defaultValue), *f = from_wide(fileName);
    char *found;
    uint32_t n = 0;
    if (size > 0) {
        found = ini_lookup(s, k, f);
        n = copy_wide(found != NULL ? found : d != NULL ? d : "", value, size);
        free(found);
    }
    free(s);
    free(k);
    free(d);
    free(f);
    return n;
}

EXPORT uint32_t GetPrivateProfileIntW(const uint16_t *section, const uint16_t *key, int32_t defaultValue,
                                      const uint16_t *fileName)
{
    char *s = from_wide(section), *k = from_wide(key), *f = from_wide(fileName);
    uint32_t n = GetPrivateProfileInt(s, k, defaultValue, f);
    free(s);
    free(k);
    free(f);
    return n;
}

EXPORT int WritePrivateProfileStringW(const uint16_t *section, const uint16_t *key, const uint16_t *value,
                                      const uint16_t *fileName)
{
    char *s = from_wide(section), *k = from_wide(key), *v = from_wide(value), *f = from_wide(fileName);
    int ok = WritePrivateProfileString(s, k, v, f);
    free(s);
    free(k);
    free(v);
    free(f);
    return ok;
}

/* 052's worker loader passes the extracted library's path as a wide string. */
EXPORT void *LoadLibraryW(const uint16_t *fileName)
{
    char *f = from_wide(fileName);
    void *handle = LoadLibrary(f);
    free(f);
    return handle;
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

/* Memory handles: here a handle is the block itself (as for fixed memory on Windows), allocated with malloc
 * (Mono's Marshal.AllocHGlobal, the TWAIN stand-in); locking answers its address, unlocking leaves no lock. */
EXPORT void *GlobalLock(void *mem)
{
    return mem;
}

EXPORT int GlobalUnlock(void *mem)
{
    (void)mem;
    return 0;
}

/* NULL when freed, as on Windows. */
EXPORT void *GlobalFree(void *mem)
{
    free(mem);
    return NULL;
}
