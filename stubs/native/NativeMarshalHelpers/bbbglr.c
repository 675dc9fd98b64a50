/* Stands in for the block-based backup mount calls of the product's NativeMarshalHelpers.dll
 * (bbbglr_mount, bbbglr_unmount, FreeMsgPointer), over the local backup catalog of
 * stubs/agents/Catalog.cs ($BACKUP_CATALOG, else ~/.backup-catalog/catalog.tsv; a save set's data
 * in data/<ssid>/ beside it). Mounting a save set of the client (by ssid or save time) copies its
 * data into a new folder, gives that folder's path and an opaque handle and notes the mount in the
 * catalog; unmounting by the handle removes the folder and the note.
 * Strings are UTF-16 (LPWStr). An error comes back as a message freed by FreeMsgPointer. */
#define _XOPEN_SOURCE 700
#include <errno.h>
#include <ftw.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static void *convert(const char *to, const char *from, const void *in, size_t len)
{
    size_t cap = len * 2 + 4, left = cap - 4;
    char *out = calloc(cap, 1), *o = out, *i = (char *)in;
    iconv_t cd = iconv_open(to, from);
    iconv(cd, &i, &len, &o, &left);
    iconv_close(cd);
    return out;
}

static char *utf8(const uint16_t *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return convert("UTF-8", "UTF-16LE", s, n * 2);
}

static uint16_t *utf16(const char *s)
{
    return convert("UTF-16LE", "UTF-8", s, strlen(s));
}

static uint16_t *message(const char *format, const char *a, const char *b)
{
    char text[1024];
    snprintf(text, sizeof text, format, a, b);
    return utf16(text);
}

static void catalog_path(char *path, size_t size)
{
    const char *env = getenv("BACKUP_CATALOG");
    if (env && *env)
        snprintf(path, size, "%s", env);
    else
        snprintf(path, size, "%s/.backup-catalog/catalog.tsv", getenv("HOME"));
}

/* Whether a line of the catalog has both fields, each a whole tab-separated field. */
static int has_field(const char *line, const char *key, const char *value)
{
    size_t kl = strlen(key), vl = strlen(value);
    for (const char *f = line; f; f = strchr(f, '\t') ? strchr(f, '\t') + 1 : NULL)
        if (!strncmp(f, key, kl) && f[kl] == '=' && !strncmp(f + kl + 1, value, vl)
            && (f[kl + 1 + vl] == '\t' || f[kl + 1 + vl] == '\n' || f[kl + 1 + vl] == '\r' || !f[kl + 1 + vl]))
            return 1;
    return 0;
}

/* Finds a save set of the client by its ssid or its save time; found gets its ssid. */
static int in_catalog(const char *catalog, const char *client, const char *ssid, char *found)
{
    char line[8192];
    int ok = 0;
    FILE *f = fopen(catalog, "r");
    while (f && !ok && fgets(line, sizeof line, f))
        ok = (has_field(line, "ssid", ssid) || has_field(line, "time", ssid)) && has_field(line, "client", client);
    if (ok)
        sscanf(line, "ssid=%63[^\t\r\n]", found);
    if (f)
        fclose(f);
    return ok;
}

/* Keeps the catalog's mount fields as msagentrc does, so the agents' mounts list shows the mount:
 * with ssid, the save set's line (one without a mount) gets mount, snapshotset and snapshot (the
 * folder's name); without, the line mounted at folder loses them. */
static void record_mount(const char *ssid, const char *folder)
{
    char catalog[4096], temp[4200], line[8192];
    const char *name = strrchr(folder, '/') + 1;
    catalog_path(catalog, sizeof catalog);
    snprintf(temp, sizeof temp, "%s.bbbglr", catalog);
    FILE *in = fopen(catalog, "r"), *out = in ? fopen(temp, "w") : NULL;
    while (out && fgets(line, sizeof line, in))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (ssid && has_field(line, "ssid", ssid) && !strstr(line, "\tmount="))
            fprintf(out, "%s\tmount=%s\tsnapshotset=%s\tsnapshot=%s\n", line, folder, name, name);
        else if (!ssid && has_field(line, "mount", folder))
        {
            int first = 1;
            for (char *f = strtok(line, "\t"); f; f = strtok(NULL, "\t"))
                if (strncmp(f, "mount=", 6) && strncmp(f, "snapshotset=", 12) && strncmp(f, "snapshot=", 9))
                    fprintf(out, first ? "%s" : "\t%s", f), first = 0;
            fputc('\n', out);
        }
        else
            fprintf(out, "%s\n", line);
    }
    if (in)
        fclose(in);
    if (out && !fclose(out))
        rename(temp, catalog);
}

static const char *copy_from, *copy_to;

static int copy_entry(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
    char target[4096], buffer[65536];
    size_t n;
    snprintf(target, sizeof target, "%s%s", copy_to, path + strlen(copy_from));
    if (type == FTW_D)
        return mkdir(target, st->st_mode & 0777) && errno != EEXIST ? -1 : 0;
    if (type != FTW_F)
        return 0;
    FILE *in = fopen(path, "rb"), *out = in ? fopen(target, "wb") : NULL;
    while (out && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        fwrite(buffer, 1, n, out);
    if (in)
        fclose(in);
    return out ? fclose(out) : -1;
}

static int remove_entry(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
    return remove(path);
}

uint16_t *bbbglr_mount(const uint16_t *server, const uint16_t *client, const uint16_t *ssid, int isGLR,
                       const uint16_t **options, int optionsLen, uint16_t **mountPath, void **opaque)
{
    char catalog[4096], data[4096], folder[4096];
    char *c = utf8(client), *s = utf8(ssid), *slash, id[64] = "";
    uint16_t *error = NULL;
    const char *tmp = getenv("TMPDIR");

    *mountPath = NULL;
    catalog_path(catalog, sizeof catalog);
    if (!in_catalog(catalog, c, s, id))
    {
        error = message("Save set %s of client %s is not in the backup catalog", s, c);
        goto done;
    }
    slash = strrchr(catalog, '/');
    snprintf(data, sizeof data, "%.*s/data/%s", slash ? (int)(slash - catalog) : 1, slash ? catalog : ".", id);
    snprintf(folder, sizeof folder, "%s/bbbglr-%s-XXXXXX", tmp && *tmp ? tmp : "/tmp", id);
    if (!mkdtemp(folder))
    {
        error = message("Cannot create a mount folder for save set %s: %s", s, strerror(errno));
        goto done;
    }
    copy_from = data;
    copy_to = folder;
    if (nftw(data, copy_entry, 16, FTW_PHYS))
    {
        error = message("Cannot mount the data of save set %s: %s", s, strerror(errno));
        nftw(folder, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
        goto done;
    }
    *mountPath = utf16(folder);
    *opaque = strdup(folder);
    record_mount(id, folder);
done:
    free(c);
    free(s);
    return error;
}

uint16_t *bbbglr_unmount(void *opaque)
{
    if (!opaque)
        return utf16("Nothing is mounted under this handle");
    if (nftw(opaque, remove_entry, 16, FTW_DEPTH | FTW_PHYS) && errno != ENOENT)
        return message("Cannot unmount %s: %s", opaque, strerror(errno));
    record_mount(NULL, opaque);
    free(opaque);
    return NULL;
}

void FreeMsgPointer(void *p)
{
    free(p);
}
