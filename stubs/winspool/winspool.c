/*
 * Stand-in for the Windows print spooler's winspool.drv (not on this machine), built into
 * libwinspool.so; each exe's App.config maps winspool.drv to it with a Mono dllmap line.
 * Only the entry points the parts call. The printers and their data are plain files under the
 * folder named by WINSPOOL_DIR (default /tmp/winspool):
 *   <dir>/<queue>/printer   lines  driver=<driver name>  port=<port name>  attributes=<number>
 *   <dir>/<queue>/data      lines  <key> TAB <value name> TAB <REG_SZ|REG_DWORD|REG_BINARY> TAB <value>
 *   <dir>/<queue>/jobs/     one file per waiting job
 * Errors are returned (data calls) or left in errno, which Mono hands to GetLastWin32Error.
 * PRINTER_INFO_2 strings are UTF-8, as Mono marshals CharSet.Auto and LPStr on Linux.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;
typedef int BOOL;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_INVALID_LEVEL 124
#define ERROR_MORE_DATA 234
#define ERROR_INVALID_PRINTER_NAME 1801
#define ERROR_PRINTER_ALREADY_EXISTS 1802
#define PRINTER_ACCESS_ADMINISTER 4
#define REG_SZ 1
#define REG_BINARY 3
#define REG_DWORD 4
#define MAXLINE 4096

typedef struct { WCHAR *datatype; void *devmode; DWORD access; } PRINTER_DEFAULTSW;

typedef struct {
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    void *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    DWORD Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct { char name[1024]; DWORD access; } HANDLE_DATA;

typedef struct { char driver[512], port[512]; DWORD attributes, jobs; } PRINTER;

typedef struct { char key[512], name[512]; DWORD type; unsigned char *data; DWORD size; } VALUE;

static const char *root(void)
{
    const char *d = getenv("WINSPOOL_DIR");
    return d && *d ? d : "/tmp/winspool";
}

/* UTF-16 to UTF-8; n is the UTF-16 length, or -1 for a null-terminated string. */
static void to_utf8(const WCHAR *s, long n, char *out, size_t max)
{
    size_t o = 0;
    for (long i = 0; s && (n < 0 ? s[i] != 0 : i < n) && o + 4 < max; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && (n < 0 || i + 1 < n) && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
        else { out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | (c >> 12 & 0x3F); out[o++] = 0x80 | (c >> 6 & 0x3F); out[o++] = 0x80 | (c & 0x3F); }
    }
    out[o] = 0;
}

/* UTF-8 to null-terminated UTF-16; returns the number of WCHARs written, terminator included. */
static DWORD to_utf16(const char *s, WCHAR *out)
{
    DWORD o = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = (c & 7) << 18 | (p[0] & 0x3F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0) { c = (c & 0xF) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) { c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF); }
        else out[o++] = (WCHAR)c;
    }
    out[o++] = 0;
    return o;
}

static void path_of(const char *queue, const char *file, char *out, size_t max)
{
    snprintf(out, max, "%s/%s/%s", root(), queue, file);
}

static void chomp(char *s)
{
    size_t n = strlen(s);
    while (n && (s[n - 1] == '\n' || s[n - 1] == '\r')) s[--n] = 0;
}

static BOOL read_printer(const char *queue, PRINTER *p)
{
    char path[2048], line[MAXLINE];
    path_of(queue, "printer", path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    memset(p, 0, sizeof *p);
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        if (!strncmp(line, "driver=", 7)) snprintf(p->driver, sizeof p->driver, "%s", line + 7);
        else if (!strncmp(line, "port=", 5)) snprintf(p->port, sizeof p->port, "%s", line + 5);
        else if (!strncmp(line, "attributes=", 11)) p->attributes = (DWORD)strtoul(line + 11, NULL, 0);
    }
    fclose(f);
    path_of(queue, "jobs", path, sizeof path);
    DIR *d = opendir(path);
    struct dirent *e;
    while (d && (e = readdir(d)))
        if (e->d_name[0] != '.') p->jobs++;
    if (d) closedir(d);
    return 1;
}

static int load_values(const char *queue, VALUE **vals)
{
    char path[2048], line[MAXLINE];
    int n = 0;
    *vals = NULL;
    path_of(queue, "data", path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        chomp(line);
        char *name = strchr(line, '\t'), *type = name ? strchr(name + 1, '\t') : NULL, *text = type ? strchr(type + 1, '\t') : NULL;
        if (!text) continue;
        *name++ = 0; *type++ = 0; *text++ = 0;
        *vals = realloc(*vals, (n + 1) * sizeof(VALUE));
        VALUE *v = &(*vals)[n++];
        snprintf(v->key, sizeof v->key, "%s", line);
        snprintf(v->name, sizeof v->name, "%s", name);
        if (!strcmp(type, "REG_DWORD")) {
            DWORD d = (DWORD)strtoul(text, NULL, 0);
            v->type = REG_DWORD; v->size = 4; v->data = malloc(4); memcpy(v->data, &d, 4);
        } else if (!strcmp(type, "REG_SZ")) {
            v->type = REG_SZ; v->data = malloc((strlen(text) + 1) * 4);
            v->size = to_utf16(text, (WCHAR *)v->data) * 2;
        } else {
            v->type = REG_BINARY; v->size = (DWORD)strlen(text) / 2; v->data = malloc(v->size + 1);
            for (DWORD i = 0; i < v->size; i++) sscanf(text + 2 * i, "%2hhx", &v->data[i]);
        }
    }
    fclose(f);
    return n;
}

static BOOL save_values(const char *queue, VALUE *vals, int n)
{
    char path[2048], text[MAXLINE];
    path_of(queue, "data", path, sizeof path);
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    for (int i = 0; i < n; i++) {
        VALUE *v = &vals[i];
        if (v->type == REG_DWORD && v->size == 4)
            fprintf(f, "%s\t%s\tREG_DWORD\t%u\n", v->key, v->name, *(DWORD *)v->data);
        else if (v->type == REG_SZ) {
            to_utf8((WCHAR *)v->data, v->size / 2, text, sizeof text);
            fprintf(f, "%s\t%s\tREG_SZ\t%s\n", v->key, v->name, text);
        } else {
            fprintf(f, "%s\t%s\tREG_BINARY\t", v->key, v->name);
            for (DWORD j = 0; j < v->size; j++) fprintf(f, "%02x", v->data[j]);
            fputc('\n', f);
        }
    }
    return fclose(f) == 0;
}

static void free_values(VALUE *vals, int n)
{
    for (int i = 0; i < n; i++) free(vals[i].data);
    free(vals);
}

BOOL OpenPrinterW(const WCHAR *name, void **handle, const PRINTER_DEFAULTSW *defaults)
{
    PRINTER p;
    HANDLE_DATA *h = calloc(1, sizeof *h);
    to_utf8(name, -1, h->name, sizeof h->name);
    if (!name || !read_printer(h->name, &p)) {
        free(h);
        *handle = NULL;
        errno = ERROR_INVALID_PRINTER_NAME;
        return 0;
    }
    h->access = defaults ? defaults->access : 8;
    if ((h->access & PRINTER_ACCESS_ADMINISTER) && geteuid() != 0) {
        /* As on Windows: only an administrator (root here) may administer a printer. */
        free(h);
        *handle = NULL;
        errno = ERROR_ACCESS_DENIED;
        return 0;
    }
    *handle = h;
    return 1;
}

BOOL ClosePrinter(void *handle)
{
    if (!handle) { errno = ERROR_INVALID_HANDLE; return 0; }
    free(handle);
    return 1;
}

/* Strings of one PRINTER_INFO_2, in field order: printer, share, port, driver, comment, location,
   separator file, print processor, data type, parameters. */
static size_t info2_strings(const char *queue, const PRINTER *p, const char *s[10])
{
    const char *v[10] = { queue, "", p->port, p->driver, "", "", "", "winprint", "RAW", "" };
    size_t n = 0;
    for (int i = 0; i < 10; i++) { s[i] = v[i]; n += strlen(v[i]) + 1; }
    return n;
}

static void fill_info2(PRINTER_INFO_2 *info, const char *queue, const PRINTER *p, char **strings)
{
    const char *s[10];
    char **fields[10] = { &info->pPrinterName, &info->pShareName, &info->pPortName, &info->pDriverName, &info->pComment,
                          &info->pLocation, &info->pSepFile, &info->pPrintProcessor, &info->pDatatype, &info->pParameters };
    info2_strings(queue, p, s);
    memset(info, 0, sizeof *info);
    for (int i = 0; i < 10; i++) {
        *fields[i] = strcpy(*strings, s[i]);
        *strings += strlen(s[i]) + 1;
    }
    info->Attributes = p->attributes;
    info->Priority = 1;
    info->cJobs = p->jobs;
}

BOOL GetPrinterW(void *handle, DWORD level, unsigned char *buf, DWORD size, DWORD *needed)
{
    HANDLE_DATA *h = handle;
    PRINTER p;
    const char *s[10];
    if (!h || !read_printer(h->name, &p)) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (level != 2) { errno = ERROR_INVALID_LEVEL; return 0; }
    *needed = (DWORD)(sizeof(PRINTER_INFO_2) + info2_strings(h->name, &p, s));
    if (!buf || size < *needed) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    char *strings = (char *)buf + sizeof(PRINTER_INFO_2);
    fill_info2((PRINTER_INFO_2 *)buf, h->name, &p, &strings);
    return 1;
}

/* Level 2 only; a changed pPrinterName renames the queue's folder. Other fields are not kept. */
BOOL SetPrinterW(void *handle, DWORD level, const unsigned char *buf, DWORD command)
{
    HANDLE_DATA *h = handle;
    const PRINTER_INFO_2 *info = (const PRINTER_INFO_2 *)buf;
    char from[2048], to[2048];
    struct stat st;
    if (!h) { errno = ERROR_INVALID_HANDLE; return 0; }
    if (!(h->access & PRINTER_ACCESS_ADMINISTER)) { errno = ERROR_ACCESS_DENIED; return 0; }
    if (level != 2 || !info) { errno = ERROR_INVALID_LEVEL; return 0; }
    if (!info->pPrinterName || !strcmp(info->pPrinterName, h->name)) return 1;
    snprintf(from, sizeof from, "%s/%s", root(), h->name);
    snprintf(to, sizeof to, "%s/%s", root(), info->pPrinterName);
    if (stat(to, &st) == 0) { errno = ERROR_PRINTER_ALREADY_EXISTS; return 0; }
    if (rename(from, to) != 0) { errno = ERROR_INVALID_PRINTER_NAME; return 0; }
    snprintf(h->name, sizeof h->name, "%s", info->pPrinterName);
    return 1;
}

static int compare_names(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* Local printers, level 2 only; name and flags select nothing else here. */
BOOL EnumPrintersA(DWORD flags, const char *name, DWORD level, unsigned char *buf, DWORD size, DWORD *needed, DWORD *returned)
{
    DIR *d = opendir(root());
    struct dirent *e;
    char **names = NULL;
    int n = 0;
    PRINTER p;
    const char *s[10];
    *needed = 0;
    *returned = 0;
    if (level != 2) { if (d) closedir(d); errno = ERROR_INVALID_LEVEL; return 0; }
    while (d && (e = readdir(d)))
        if (e->d_name[0] != '.' && read_printer(e->d_name, &p)) {
            names = realloc(names, (n + 1) * sizeof(char *));
            names[n++] = strdup(e->d_name);
        }
    if (d) closedir(d);
    qsort(names, n, sizeof(char *), compare_names);
    size_t total = n * sizeof(PRINTER_INFO_2);
    for (int i = 0; i < n; i++) { read_printer(names[i], &p); total += info2_strings(names[i], &p, s); }
    *needed = (DWORD)total;
    BOOL ok = buf && size >= total;
    char *strings = (char *)buf + n * sizeof(PRINTER_INFO_2);
    for (int i = 0; i < n; i++) {
        if (ok) { read_printer(names[i], &p); fill_info2((PRINTER_INFO_2 *)buf + i, names[i], &p, &strings); }
        free(names[i]);
    }
    free(names);
    if (!ok) { errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    *returned = (DWORD)n;
    return 1;
}

BOOL EnumPrinters(DWORD flags, const char *name, DWORD level, unsigned char *buf, DWORD size, DWORD *needed, DWORD *returned)
{
    return EnumPrintersA(flags, name, level, buf, size, needed, returned);
}

DWORD GetPrinterDataExW(void *handle, const WCHAR *key, const WCHAR *value, DWORD *type, unsigned char *data, DWORD size, DWORD *needed)
{
    HANDLE_DATA *h = handle;
    char k[512], name[512];
    VALUE *vals;
    DWORD rc = ERROR_FILE_NOT_FOUND;
    if (!h) return errno = ERROR_INVALID_HANDLE;
    to_utf8(key, -1, k, sizeof k);
    to_utf8(value, -1, name, sizeof name);
    int n = load_values(h->name, &vals);
    for (int i = 0; i < n; i++)
        if (!strcasecmp(vals[i].key, k) && !strcasecmp(vals[i].name, name)) {
            if (type) *type = vals[i].type;
            *needed = vals[i].size;
            if (!data || size < vals[i].size) rc = ERROR_MORE_DATA;
            else { memcpy(data, vals[i].data, vals[i].size); rc = 0; }
            break;
        }
    free_values(vals, n);
    return errno = rc;
}

DWORD SetPrinterDataExW(void *handle, const WCHAR *key, const WCHAR *value, DWORD type, const unsigned char *data, DWORD size)
{
    HANDLE_DATA *h = handle;
    VALUE *vals, *v = NULL;
    char k[512], name[512];
    if (!h) return errno = ERROR_INVALID_HANDLE;
    if (!(h->access & PRINTER_ACCESS_ADMINISTER)) return errno = ERROR_ACCESS_DENIED;
    to_utf8(key, -1, k, sizeof k);
    to_utf8(value, -1, name, sizeof name);
    int n = load_values(h->name, &vals);
    for (int i = 0; i < n && !v; i++)
        if (!strcasecmp(vals[i].key, k) && !strcasecmp(vals[i].name, name)) v = &vals[i];
    if (!v) {
        vals = realloc(vals, (n + 1) * sizeof(VALUE));
        v = &vals[n++];
        snprintf(v->key, sizeof v->key, "%s", k);
        snprintf(v->name, sizeof v->name, "%s", name);
    } else free(v->data);
    v->type = type == REG_SZ || type == REG_DWORD ? type : REG_BINARY;
    v->size = size;
    v->data = malloc(size + 2);
    memcpy(v->data, data, size);
    DWORD rc = save_values(h->name, vals, n) ? 0 : ERROR_ACCESS_DENIED;
    free_values(vals, n);
    return errno = rc;
}
