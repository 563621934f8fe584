/* Stands in for the INI-file ("private profile") functions of Windows' kernel32.dll that
 * 014_MInstall's IniFile calls: GetPrivateProfileString and GetPrivateProfileSection. They read the
 * file named (a Windows path: its backslashes are read as slashes), with section and key names
 * matched without regard to case, as Windows does.
 * build.sh builds it and writes the Mono dllmap that sends MInstall's "kernel32" to it. */
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Calls fn for each line of the section; stops when fn returns nonzero. */
static int each_line(const char *file, const char *section, int (*fn)(char *line, void *ctx), void *ctx)
{
    char buf[4096], path[4096], *c;
    int in = 0, found = 0;
    FILE *f;
    snprintf(path, sizeof path, "%s", file);
    for (c = path; *c; c++) if (*c == '\\') *c = '/';
    f = fopen(path, "r");
    if (!f) return 0;
    while (fgets(buf, sizeof buf, f)) {
        char *line = trim(buf);
        if (*line == '[') {
            char *end = strchr(line, ']');
            if (end) *end = 0;
            in = strcasecmp(trim(line + 1), section) == 0;
            found |= in;
            continue;
        }
        if (in && *line && *line != ';' && fn(line, ctx)) break;
    }
    fclose(f);
    return found;
}

struct keyctx { const char *key; char *out; unsigned size; int found; };

static int find_key(char *line, void *p)
{
    struct keyctx *k = p;
    char *eq = strchr(line, '=');
    char *val;
    size_t n;
    if (!eq) return 0;
    *eq = 0;
    if (strcasecmp(trim(line), k->key) != 0) return 0;
    val = trim(eq + 1);
    n = strlen(val);
    if (n >= 2 && (val[0] == '"' || val[0] == '\'') && val[n - 1] == val[0]) { val[n - 1] = 0; val++; }
    snprintf(k->out, k->size, "%s", val);
    k->found = 1;
    return 1;
}

unsigned GetPrivateProfileString(const char *section, const char *key, const char *def, char *out, unsigned size, const char *file)
{
    struct keyctx k = { key, out, size, 0 };
    if (size == 0) return 0;
    if (section && key) each_line(file, section, find_key, &k);
    if (!k.found) snprintf(out, size, "%s", def ? def : "");
    return (unsigned)strlen(out);
}

struct secctx { char *out; unsigned size; unsigned used; };

static int add_line(char *line, void *p)
{
    struct secctx *s = p;
    size_t n = strlen(line);
    if (s->used + n + 2 > s->size) return 1;
    memcpy(s->out + s->used, line, n + 1);
    s->used += (unsigned)n + 1;
    return 0;
}

/* Each line "key=value" ends with a NUL, the list with a second one; returns the characters written
 * without the last NUL. */
unsigned GetPrivateProfileSection(const char *section, char *out, unsigned size, const char *file)
{
    struct secctx s = { out, size, 0 };
    if (size < 2) return 0;
    each_line(file, section, add_line, &s);
    out[s.used] = 0;
    if (s.used == 0) out[1] = 0;
    return s.used;
}
