/* Stands in for the general helpers of the product's NativeMarshalHelpers.dll: the install folder
 * (FindNsrDir, the "Path" value of HKLM\SOFTWARE\Legato\RalsaFen in Mono's registry), URL coding,
 * host names answered by this machine's resolver (IsValidHostName, IsMyName,
 * getcanonical_client_name, IsNwServerRunning, NsrPortsSystem), the current user's rights
 * (IsUserNWAdmin), save-set name rules (IsOwSaveSet, IsSowSaveSet) and string/memory helpers.
 * UTF-8 arguments come as char *, LPWStr ones as UTF-16. Errors come back as an errinfo record
 * { int errnum; char *utf8 message }, NULL meaning success; errnum 5001 is an unknown host,
 * 5002 a server that is not running. The local backup catalog is the only server here, so the
 * server runs on this machine. */
#define _GNU_SOURCE
#include <ctype.h>
#include <grp.h>
#include <ifaddrs.h>
#include <netdb.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <unistd.h>
#include "utf16.h"

typedef struct { int errnum; char *errstr; } errinfo;

static errinfo *error(int num, const char *format, const char *arg)
{
    errinfo *e = malloc(sizeof *e);
    e->errnum = num;
    if (asprintf(&e->errstr, format, arg) < 0)
        e->errstr = NULL;
    return e;
}


static uint16_t *widen(const char *s)
{
    const unsigned char *p = (const unsigned char *)s;
    uint16_t *out = malloc((strlen(s) + 1) * 2), *o = out;
    while (*p) {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            *o++ = 0xD800 | c >> 10;
            *o++ = 0xDC00 | (c & 0x3FF);
        } else {
            *o++ = c;
        }
    }
    *o = 0;
    return out;
}

/* The resolver's canonical name of host, malloc'd, or NULL when it does not resolve. */
static char *canonical(const char *host)
{
    struct addrinfo hints = { .ai_flags = AI_CANONNAME }, *ai;
    if (!host || !*host || getaddrinfo(host, NULL, &hints, &ai) != 0)
        return NULL;
    char *name = strdup(ai->ai_canonname ? ai->ai_canonname : host);
    freeaddrinfo(ai);
    return name;
}

char *FindNsrDir(void)
{
    static char dir[4096];
    char file[4096], xml[65536];
    const char *root = getenv("MONO_REGISTRY_PATH");
    snprintf(file, sizeof file, "%s/LocalMachine/software/legato/ralsafen/values.xml",
             root ? root : "/etc/mono/registry");
    FILE *f = fopen(file, "r");
    if (!f)
        return NULL;
    xml[fread(xml, 1, sizeof xml - 1, f)] = 0;
    fclose(f);
    char *v = strstr(xml, "name=\"Path\"");
    char *start = v ? strchr(v, '>') : NULL, *end = start ? strstr(start, "</value>") : NULL;
    if (!end)
        return NULL;
    snprintf(dir, sizeof dir, "%.*s", (int)(end - start - 1), start + 1);
    return dir;
}

int GetUnmanagedUtf8StringLength(const char *s)
{
    return s ? (int)strlen(s) : 0;
}

void FreePointer(void *p)
{
    free(p);
}

/* Percent-encodes every UTF-8 byte but letters, digits and - _ . ~ */
void URLEncode(const uint16_t *in, uint16_t **encoded)
{
    char *s = narrow(in), *out = malloc(strlen(s) * 3 + 1), *o = out;
    for (unsigned char *p = (unsigned char *)s; *p; p++) {
        if (isalnum(*p) || strchr("-_.~", *p))
            *o++ = *p;
        else
            o += sprintf(o, "%%%02X", *p);
    }
    *o = 0;
    *encoded = widen(out);
    free(s);
    free(out);
}

void URLDecode(const uint16_t *in, uint16_t **decoded)
{
    char *s = narrow(in), *o = s;
    for (char *p = s; *p; p++) {
        unsigned int byte;
        if (*p == '%' && isxdigit((unsigned char)p[1]) && isxdigit((unsigned char)p[2]) &&
            sscanf(p + 1, "%2x", &byte) == 1) {
            *o++ = byte;
            p += 2;
        } else {
            *o++ = *p;
        }
    }
    *o = 0;
    *decoded = widen(s);
    free(s);
}

/* RFC 1123: 1 to 253 characters, dot-separated labels of 1 to 63 letters, digits and hyphens,
 * no label starting or ending with a hyphen. */
int IsValidHostName(const char *host)
{
    size_t n = host ? strlen(host) : 0, label = 0;
    if (n == 0 || n > 253)
        return 0;
    for (size_t i = 0; i <= n; i++) {
        char c = host[i];
        if (c == '.' || c == 0) {
            if (label == 0 || label > 63 || host[i - 1] == '-')
                return 0;
            label = 0;
        } else if (isalnum((unsigned char)c) || (c == '-' && label > 0)) {
            label++;
        } else {
            return 0;
        }
    }
    return 1;
}

static int same_address(const struct sockaddr *a, const struct sockaddr *b)
{
    if (!a || !b || a->sa_family != b->sa_family)
        return 0;
    if (a->sa_family == AF_INET)
        return ((struct sockaddr_in *)a)->sin_addr.s_addr == ((struct sockaddr_in *)b)->sin_addr.s_addr;
    if (a->sa_family == AF_INET6)
        return !memcmp(&((struct sockaddr_in6 *)a)->sin6_addr, &((struct sockaddr_in6 *)b)->sin6_addr, 16);
    return 0;
}

/* True when host is this machine: its host name (short or canonical), or a name that resolves
 * to one of its addresses (loopback included). */
int IsMyName(const char *host)
{
    char self[256] = "";
    gethostname(self, sizeof self - 1);
    char *full = canonical(self);
    size_t n = strlen(self);
    int mine = host && *host && (!strcasecmp(host, self) || (full && !strcasecmp(host, full)) ||
                                 (!strncasecmp(host, self, n) && host[n] == '.'));
    free(full);
    struct addrinfo *ai, *a;
    struct ifaddrs *ifs, *i;
    if (mine || !host || !*host || getaddrinfo(host, NULL, NULL, &ai) != 0)
        return mine;
    if (getifaddrs(&ifs) == 0) {
        for (a = ai; a && !mine; a = a->ai_next)
            for (i = ifs; i && !mine; i = i->ifa_next)
                mine = same_address(a->ai_addr, i->ifa_addr);
        freeifaddrs(ifs);
    }
    freeaddrinfo(ai);
    return mine;
}

/* The client's canonical name from the resolver, as UTF-16 the caller frees. */
errinfo *getcanonical_client_name(const uint16_t *server, const uint16_t *client, uint16_t **canonical_name)
{
    (void)server;
    char *name = narrow(client), *full = canonical(name);
    errinfo *e = NULL;
    *canonical_name = NULL;
    if (full)
        *canonical_name = widen(full);
    else
        e = error(5001, "%s: unknown host", name);
    free(name);
    free(full);
    return e;
}

errinfo *IsNwServerRunning(const char *server)
{
    char *full = canonical(server);
    errinfo *e = NULL;
    if (!full)
        e = error(5001, "%s: unknown host", server ? server : "");
    else if (!IsMyName(full))
        e = error(5002, "no backup server is running on %s", full);
    free(full);
    return e;
}

/* Connects to the system's client service: hands back the system's canonical name (UTF-8, freed
 * with FreePointer). */
errinfo *NsrPortsSystem(const char *system, char **client)
{
    char *full = canonical(system);
    if (!full)
        return error(5001, "%s: unknown host", system ? system : "");
    *client = full;
    return NULL;
}

/* A backup administrator is root or a member of the sudo, wheel or adm group. */
errinfo *IsUserNWAdmin(const char *server, int *isNwAdmin)
{
    errinfo *e = IsNwServerRunning(server);
    if (e)
        return e;
    gid_t groups[256];
    int n = getgroups(256, groups);
    *isNwAdmin = geteuid() == 0;
    for (int i = 0; i < n && !*isNwAdmin; i++) {
        struct group *g = getgrgid(groups[i]);
        *isNwAdmin = g && (!strcmp(g->gr_name, "sudo") || !strcmp(g->gr_name, "wheel") || !strcmp(g->gr_name, "adm"));
    }
    return NULL;
}

/* Save sets of application writers are named "<NAME>:", unlike drives ("C:") and paths. */
int IsOwSaveSet(const char *ssname)
{
    size_t n = ssname ? strlen(ssname) : 0;
    return n > 2 && ssname[n - 1] == ':' && !strpbrk(ssname, "\\/") && strchr(ssname, ':') == ssname + n - 1;
}

/* The system writers' save sets are those whose name starts with "SYSTEM ". */
int IsSowSaveSet(const char *ssname)
{
    return IsOwSaveSet(ssname) && !strncasecmp(ssname, "SYSTEM ", 7);
}
