/* Stands in for the product's libfspluginbrowse.dll as the SQL Server add-in app (003) calls it:
 * browsing the SQL Server backups of the local backup catalog ($BACKUP_CATALOG, else
 * ~/.backup-catalog/catalog.tsv, format in stubs/agents/Catalog.cs; records of app mssql*, by
 * client, DD host and device, instance, db, time, level, and the optional keys files
 * "logical|group|os path|size;...", tier (cloud), expiry and agname), keeping the lockbox's
 * credentials in <lockbox dir>/lockbox.tsv (kind, host, user, device/pool/tenant, password,
 * port a line), and answering the device ping and the instant file initialization check from
 * this machine. LPWStr arguments and results are UTF-16, LPStr and byte[] ones UTF-8; strings
 * handed back are malloc'd for the caller to free. Errors are { int errnum; char *utf8 message }
 * records, NULL meaning success; a message ends in the error's number. */
#define _GNU_SOURCE
#include <dirent.h>
#include <netdb.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <unistd.h>
#include "utf16.h"

typedef struct { int errnum; char *errstr; } errinfo;
typedef struct vl { struct vl *next; uint16_t *value; } vallist;
typedef struct lf { struct lf *next; char *lname, *group, *path; uint64_t size; } lfile;
typedef void (*version_cb)(int64_t, const uint16_t *, const uint16_t *, const uint16_t *, int64_t);

#define MAXF 32
typedef struct { int n; char *k[MAXF], *v[MAXF]; char *line; } record;

static char s_client[512], s_host[512], s_device[512];

static errinfo *err(int num, const char *fmt, ...)
{
    errinfo *e = malloc(sizeof *e);
    va_list ap;
    char *msg;
    va_start(ap, fmt);
    if (vasprintf(&msg, fmt, ap) < 0)
        msg = NULL;
    va_end(ap);
    e->errnum = num;
    if (asprintf(&e->errstr, "%s: %d", msg ? msg : "", num) < 0)
        e->errstr = NULL;
    free(msg);
    return e;
}


static uint16_t *wide(const char *s)
{
    uint16_t *out = malloc((strlen(s) + 1) * 2), *o = out;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        if (*p < 0x80) {
            *o++ = *p++;
        } else if ((*p & 0xE0) == 0xC0 && p[1]) {
            *o++ = (p[0] & 0x1F) << 6 | (p[1] & 0x3F);
            p += 2;
        } else if (p[1] && p[2]) {
            *o++ = (p[0] & 0x0F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F);
            p += 3;
        } else {
            p++;
        }
    }
    *o = 0;
    return out;
}

static const char *get(const record *r, const char *key)
{
    for (int i = 0; i < r->n; i++)
        if (!strcmp(r->k[i], key))
            return r->v[i];
    return "";
}

/* Loads the catalog; returns the number of records in *out. */
static int load(record **out)
{
    char path[4096];
    const char *env = getenv("BACKUP_CATALOG");
    if (env && *env)
        snprintf(path, sizeof path, "%s", env);
    else
        snprintf(path, sizeof path, "%s/.backup-catalog/catalog.tsv", getenv("HOME") ? getenv("HOME") : ".");
    FILE *f = fopen(path, "r");
    int n = 0, cap = 16;
    record *rs = malloc(cap * sizeof *rs);
    char *line = NULL;
    size_t len = 0;
    while (f && getline(&line, &len, f) > 0) {
        line[strcspn(line, "\r\n")] = 0;
        if (!*line)
            continue;
        if (n == cap)
            rs = realloc(rs, (cap *= 2) * sizeof *rs);
        record *r = &rs[n++];
        r->n = 0;
        r->line = strdup(line);
        for (char *save, *field = strtok_r(r->line, "\t", &save); field && r->n < MAXF; field = strtok_r(NULL, "\t", &save)) {
            char *eq = strchr(field, '=');
            if (eq) {
                *eq = 0;
                r->k[r->n] = field;
                r->v[r->n++] = eq + 1;
            }
        }
    }
    free(line);
    if (f)
        fclose(f);
    *out = rs;
    return n;
}

static void unload(record *rs, int n)
{
    for (int i = 0; i < n; i++)
        free(rs[i].line);
    free(rs);
}

/* A SQL Server save set of the browse session's DD host and device (and client, when set). */
static int in_session(const record *r, int by_client)
{
    return !strncmp(get(r, "app"), "mssql", 5) && !strcmp(get(r, "host"), s_host) && !strcmp(get(r, "device"), s_device)
        && (!by_client || !strcasecmp(get(r, "client"), s_client));
}

/* "MSSQL$INST:/db" or "MSSQL$INST:db" is save set "MSSQL$INST:db". */
static int same_name(const record *r, const char *index_path)
{
    const char *colon = strchr(index_path, ':');
    if (!colon)
        return 0;
    const char *name = get(r, "name");
    size_t head = colon - index_path + 1;
    return !strncasecmp(name, index_path, head) && !strcasecmp(name + head, colon[1] == '/' ? colon + 2 : colon + 1);
}

static vallist *push(vallist *head, const char *value)
{
    for (vallist *v = head; v; v = v->next) {
        char *have = narrow(v->value);
        int dup = !strcasecmp(have, value);
        free(have);
        if (dup)
            return head;
    }
    vallist *v = malloc(sizeof *v);
    v->next = head;
    v->value = wide(value);
    return v;
}

void idxbrowse_uninitialize(int pit)
{
    s_client[0] = s_host[0] = s_device[0] = 0;
}

errinfo *idxbrowse_initialize(const uint16_t *app, const uint16_t *client, const uint16_t *server, int pit, int ns)
{
    char *c = narrow(client);
    snprintf(s_client, sizeof s_client, "%s", c);
    free(c);
    return NULL;
}

/* Opens a session on a DD device; the lockbox must hold the Boost user of the host. */
errinfo *idxbrowse_SI_initialize(const uint16_t *lib, const uint16_t *lockbox, const uint16_t *app, const uint16_t *client,
    const uint16_t *ip, const uint16_t *fc, const uint16_t *device, const uint16_t *user, int pit, int ns, int is_fc,
    const uint16_t *subspace)
{
    char *dir = narrow(lockbox), *h = narrow(ip), *u = narrow(user), *c = narrow(client), *d = narrow(device), path[4096], *line = NULL;
    size_t len = 0;
    int found = 0;
    errinfo *e = NULL;
    snprintf(path, sizeof path, "%s/lockbox.tsv", dir);
    FILE *f = fopen(path, "r");
    if (!f) {
        e = err(5101, "Lockbox does not exist in the directory %s", dir);
    } else {
        while (getline(&line, &len, f) > 0) {
            char kind[64], host[512], usr[512];
            if (sscanf(line, "%63[^\t]\t%511[^\t]\t%511[^\t]", kind, host, usr) == 3 && !strcmp(kind, "ddboost")
                && !strcasecmp(host, h) && !strcmp(usr, u))
                found = 1;
        }
        fclose(f);
        free(line);
        if (!found)
            e = err(5102, "The lockbox holds no password of %s on %s", u, h);
    }
    if (!e) {
        snprintf(s_client, sizeof s_client, "%s", c);
        snprintf(s_host, sizeof s_host, "%s", h);
        snprintf(s_device, sizeof s_device, "%s", d);
    }
    free(dir);
    free(h);
    free(u);
    free(c);
    free(d);
    return e;
}

void idxbrowse_free_errinfo(errinfo *e)
{
    if (e) {
        free(e->errstr);
        free(e);
    }
}

void idxbrowse_free_entries(void)
{
}

/* The instance:database entries of the client: "MSSQL[$inst]%3adb" as stored, "MSSQL[$inst]:db" decoded. */
errinfo *idxbrowse_get_mssql_top_dir_entries(const uint16_t *client, uint16_t **full, uint16_t **decoded, int *size)
{
    record *rs;
    int n = load(&rs), count = 0;
    char *c = narrow(client);
    snprintf(s_client, sizeof s_client, "%s", c);
    vallist *seen = NULL;
    for (int i = 0; i < n && count < 3280; i++) {
        if (!in_session(&rs[i], 1))
            continue;
        const char *inst = get(&rs[i], "instance");
        char *top, *enc, *dec;
        if (!*inst || !strcasecmp(inst, "MSSQLSERVER"))
            top = strdup("MSSQL");
        else if (asprintf(&top, "MSSQL$%s", inst) < 0)
            continue;
        if (asprintf(&dec, "%s:%s", top, get(&rs[i], "db")) >= 0 && asprintf(&enc, "%s%%3a%s", top, get(&rs[i], "db")) >= 0) {
            vallist *before = seen;
            seen = push(seen, dec);
            if (seen != before) {
                full[count] = wide(enc);
                decoded[count++] = wide(dec);
            }
            free(enc);
            free(dec);
        }
        free(top);
    }
    *size = count;
    free(c);
    while (seen) {
        vallist *next = seen->next;
        free(seen->value);
        free(seen);
        seen = next;
    }
    unload(rs, n);
    return NULL;
}

/* The database of an encoded subspace: what follows its first (encoded) colon. */
uint16_t *idxbrowse_get_dbname_for_mssql(const uint16_t *subspace, const uint16_t *sf_path)
{
    char *s = narrow(subspace), *out = malloc(strlen(s) + 1), *o = out;
    for (char *p = s; *p; p++) {
        unsigned int x;
        if (*p == '%' && sscanf(p + 1, "%2x", &x) == 1) {
            *o++ = (char)x;
            p += 2;
        } else {
            *o++ = *p;
        }
    }
    *o = 0;
    char *colon = strchr(out, ':');
    uint16_t *db = wide(colon ? colon + 1 : "");
    free(s);
    free(out);
    return db;
}

static const char *level_of(const record *r)
{
    const char *level = get(r, "level");
    return !strcmp(level, "diff") || !strcmp(level, "cumulative_incr") ? "1" : !strcmp(level, "log") ? "incr" : level;
}

/* The versions of a database before lookup_time, newest first, batch_cnt at most. */
errinfo *idxbrowse_get_entry_versions_for_mssql(const uint16_t *index_path, version_cb cb, int64_t lookup_time, int batch_cnt)
{
    record *rs;
    int n = load(&rs), *order = malloc((n + 1) * sizeof *order), m = 0;
    char *idx = narrow(index_path);
    for (int i = 0; i < n; i++)
        if (in_session(&rs[i], 1) && same_name(&rs[i], idx) && atoll(get(&rs[i], "time")) < lookup_time)
            order[m++] = i;
    for (int a = 0; a < m; a++)
        for (int b = a + 1; b < m; b++)
            if (atoll(get(&rs[order[b]], "time")) > atoll(get(&rs[order[a]], "time"))) {
                int t = order[a];
                order[a] = order[b];
                order[b] = t;
            }
    for (int a = 0; a < m && a < batch_cnt; a++) {
        record *r = &rs[order[a]];
        uint16_t *level = wide(level_of(r)), *name = wide(get(r, "name")), *desc = wide(get(r, "ssid"));
        const char *expiry = get(r, "expiry");
        cb(atoll(get(r, "time")), level, name, desc, *expiry ? atoll(expiry) : 2147483647LL);
        free(level);
        free(name);
        free(desc);
    }
    free(order);
    free(idx);
    unload(rs, n);
    return NULL;
}

/* The clients with SQL Server backups on the session's device. */
errinfo *idxbrowse_display_client_names(uint32_t app_domain, vallist **out)
{
    record *rs;
    int n = load(&rs);
    *out = NULL;
    for (int i = 0; i < n; i++)
        if (in_session(&rs[i], 0))
            *out = push(*out, get(&rs[i], "client"));
    unload(rs, n);
    return NULL;
}

/* The clients with SQL Server backups in the catalog. */
errinfo *idxbrowse_get_client_list(const uint16_t *server, vallist **out)
{
    record *rs;
    int n = load(&rs);
    *out = NULL;
    for (int i = 0; i < n; i++)
        if (!strncmp(get(&rs[i], "app"), "mssql", 5))
            *out = push(*out, get(&rs[i], "client"));
    unload(rs, n);
    return NULL;
}

vallist *idxbrowse_get_next_value(vallist *v, uint16_t **value)
{
    size_t n = 0;
    while (v->value[n])
        n++;
    *value = malloc((n + 1) * 2);
    memcpy(*value, v->value, (n + 1) * 2);
    return v->next;
}

vallist *idxbrowse_free_vl(vallist *v)
{
    while (v) {
        vallist *next = v->next;
        free(v->value);
        free(v);
        v = next;
    }
    return NULL;
}

/* The logical files of the backup "<index path>%/files.<time>.<time+1>", from its files key. */
errinfo *idxbrowse_get_mssql_index_Lfile_list2(const uint16_t *index_path, uint32_t save_time, lfile **out)
{
    record *rs;
    int n = load(&rs);
    char *idx = narrow(index_path), *meta = strstr(idx, "%/files.");
    errinfo *e = NULL;
    record *hit = NULL;
    *out = NULL;
    if (meta)
        *meta = 0;
    for (int i = 0; i < n && !hit; i++)
        if (in_session(&rs[i], 1) && same_name(&rs[i], idx) && atoll(get(&rs[i], "time")) == save_time)
            hit = &rs[i];
    if (!hit) {
        e = err(26, "No backup of %s at %u", idx, save_time);
    } else {
        char *files = strdup(get(hit, "files")), *save;
        lfile **tail = out;
        for (char *f = strtok_r(files, ";", &save); f; f = strtok_r(NULL, ";", &save)) {
            lfile *l = calloc(1, sizeof *l);
            char *parts[4] = { "", "", "", "0" }, *s2, *p = strtok_r(f, "|", &s2);
            for (int k = 0; k < 4 && p; k++, p = strtok_r(NULL, "|", &s2))
                parts[k] = p;
            l->lname = strdup(parts[0]);
            l->group = strdup(parts[1]);
            l->path = strdup(parts[2]);
            l->size = strtoull(parts[3], NULL, 10);
            *tail = l;
            tail = &l->next;
        }
        free(files);
    }
    free(idx);
    unload(rs, n);
    return e;
}

void idxbrowse_free_mssql_Lfile_list(lfile *l)
{
    while (l) {
        lfile *next = l->next;
        free(l->lname);
        free(l->group);
        free(l->path);
        free(l);
        l = next;
    }
}

/* Whether the session client's backup at save_time sits in the cloud tier (tier=cloud). */
errinfo *idxbrowse_is_cloud_tiered(int64_t save_time, int *tiered)
{
    record *rs;
    int n = load(&rs);
    *tiered = 0;
    for (int i = 0; i < n; i++)
        if (in_session(&rs[i], 1) && atoll(get(&rs[i], "time")) == save_time && !strcmp(get(&rs[i], "tier"), "cloud"))
            *tiered = 1;
    unload(rs, n);
    return NULL;
}

/* The instance the client's backups of availability group aag were taken from. */
errinfo *idxbrowse_get_instance_name_for_aag(const uint16_t *aag, const uint16_t *client, const uint16_t *lib, const uint16_t *lockbox,
    const uint16_t *host, const uint16_t *path, const uint16_t *user, uint16_t **instance)
{
    record *rs;
    int n = load(&rs);
    char *a = narrow(aag), *c = narrow(client);
    errinfo *e = err(26, "No backup of availability group %s", a);
    for (int i = 0; i < n && e; i++)
        if (!strcasecmp(get(&rs[i], "agname"), a) && !strcasecmp(get(&rs[i], "client"), c)) {
            idxbrowse_free_errinfo(e);
            e = NULL;
            *instance = wide(get(&rs[i], "instance"));
        }
    free(a);
    free(c);
    unload(rs, n);
    return e;
}

/* The device is reachable when its host resolves here, its path is absolute and a user is given. */
errinfo *ping_device_host_and_verify_dev_path_sql(const char *host, const char *path, const char *fc, int enable_fc,
    const char *user, const char *password)
{
    struct addrinfo *ai;
    if (!host || !*host || getaddrinfo(host, NULL, NULL, &ai) != 0)
        return err(5001, "Unable to reach the device host %s", host ? host : "");
    freeaddrinfo(ai);
    if (!path || path[0] != '/')
        return err(5003, "Invalid device path %s", path ? path : "");
    if (enable_fc && (!fc || !*fc))
        return err(5004, "No Fibre Channel service name for %s", host);
    if (!user || !*user)
        return err(5005, "No user name for %s", host);
    return NULL;
}

/* Rewrites the lockbox file without the entries matching kind/host/user/extra, then adds one when password is given. */
static errinfo *lockbox(const char *dir, const char *kind, const char *host, const char *user, const char *extra, const char *password, long port)
{
    char path[4096], tmp[4112], *line = NULL, want[2048];
    size_t len = 0;
    int removed = 0;
    mkdir(dir, 0700);
    snprintf(path, sizeof path, "%s/lockbox.tsv", dir);
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    snprintf(want, sizeof want, "%s\t%s\t%s\t%s\t", kind, host, user ? user : "", extra ? extra : "");
    FILE *in = fopen(path, "r"), *out = fopen(tmp, "w");
    if (!out)
        return err(5006, "Cannot write the lockbox in %s", dir);
    while (in && getline(&line, &len, in) > 0) {
        if (!strncmp(line, want, strlen(want)))
            removed++;
        else
            fputs(line, out);
    }
    if (password)
        fprintf(out, "%s%s\t%ld\n", want, password, port);
    free(line);
    if (in)
        fclose(in);
    fclose(out);
    chmod(tmp, 0600);
    rename(tmp, path);
    return password || removed ? NULL : err(5007, "The lockbox holds no entry of %s on %s", user ? user : "", host);
}

errinfo *ddbm_store_ddboost_user(void *logger, const char *dir, const char *host, const char *device, const char *user, const char *password)
{
    return lockbox(dir, "ddboost", host, user, device, password, 0);
}

errinfo *ddbm_delete_ddboost_user(void *logger, const char *dir, const char *host, const char *device, const char *user)
{
    return lockbox(dir, "ddboost", host, user, device, NULL, 0);
}

errinfo *ddbm_store_vdisk_user(void *logger, const char *dir, const char *host, const char *pool, const char *user, const char *password)
{
    return lockbox(dir, "vdisk", host, user, pool, password, 0);
}

errinfo *ddbm_delete_vdisk_user(void *logger, const char *dir, const char *host, const char *pool, const char *user)
{
    return lockbox(dir, "vdisk", host, user, pool, NULL, 0);
}

errinfo *ddbm_store_recoverpoint_user(void *logger, const char *dir, const char *host, const char *user, const char *password)
{
    return lockbox(dir, "rp", host, user, NULL, password, 0);
}

errinfo *ddbm_delete_recoverpoint_user(void *logger, const char *dir, const char *host, const char *user)
{
    return lockbox(dir, "rp", host, user, NULL, NULL, 0);
}

errinfo *ddbm_store_ecdmappliance_user(void *logger, const char *dir, const char *host, long port, const char *user, const char *password,
    const char *tenant)
{
    return lockbox(dir, "ecdm", host, user, tenant, password, port);
}

errinfo *ddbm_delete_ecdmappliance_user(void *logger, const char *dir, const char *host, const char *user, const char *tenant)
{
    return lockbox(dir, "ecdm", host, user, tenant, NULL, 0);
}

/* Instant file initialization: the server process must be running here; it is enabled when the process runs as root. */
int bsCheckInstantInitialization(void *connection, int pid, int *enabled)
{
    char path[64];
    struct stat st;
    snprintf(path, sizeof path, "/proc/%d", pid);
    if (stat(path, &st) != 0)
        return 1;
    *enabled = st.st_uid == 0;
    return 0;
}

/* The root entry of the session client's backup at browse_time: its catalog ssid and level. */
errinfo *idxbrowse_mssql_build_entry_root(int named, int clustered, const uint16_t *logon, const uint16_t *host, int64_t browse_time, char **root)
{
    record *rs;
    int n = load(&rs);
    errinfo *e = err(26, "No backup of %s at %lld", s_client, (long long)browse_time);
    for (int i = 0; i < n && e; i++)
        if (!strncmp(get(&rs[i], "app"), "mssql", 5) && !strcasecmp(get(&rs[i], "client"), s_client) && atoll(get(&rs[i], "time")) == browse_time) {
            idxbrowse_free_errinfo(e);
            e = NULL;
            if (asprintf(root, "%s\t%s", get(&rs[i], "ssid"), level_of(&rs[i])) < 0)
                *root = NULL;
        }
    unload(rs, n);
    return e;
}

/* A table-level restore needs a full backup; any other level is listed as incompatible. */
int is_saveset_glr_compatible(const char *root, const uint16_t *client, const uint16_t *server, const uint16_t *save_set, vallist **incompatible)
{
    const char *tab = strchr(root, '\t');
    *incompatible = NULL;
    if (tab && !strcmp(tab + 1, "full"))
        return 1;
    char ssid[64];
    snprintf(ssid, sizeof ssid, "%.*s", (int)(tab ? tab - root : 0), root);
    *incompatible = push(NULL, ssid);
    return 0;
}
