/* Stand-in for the kernel32.dll locale functions that Mono lacks (GetUserGeoID,
 * GetUserDefaultLCID). Both answer from the user's locale settings (LC_ALL, LC_CTYPE, LANG),
 * e.g. de_DE.UTF-8 gives LCID 1031 and GEO ID 94. */
#include <stdlib.h>
#include <string.h>

struct locale_ids { const char *name; int lcid; int geo; };

static const struct locale_ids known[] = {
    { "en_US", 1033, 244 }, { "en_GB", 2057, 242 }, { "en_AU", 3081, 12 },
    { "en_CA", 4105, 39 },  { "en_IN", 16393, 113 }, { "en_SG", 18441, 215 },
    { "de_DE", 1031, 94 },  { "de_AT", 3079, 14 },  { "de_CH", 2055, 223 },
    { "fr_FR", 1036, 84 },  { "fr_CA", 3084, 39 },  { "it_IT", 1040, 118 },
    { "es_ES", 3082, 217 }, { "es_MX", 2058, 166 }, { "pt_BR", 1046, 32 },
    { "nl_NL", 1043, 176 }, { "sv_SE", 1053, 221 }, { "ru_RU", 1049, 203 },
    { "ja_JP", 1041, 122 }, { "ko_KR", 1042, 134 }, { "zh_CN", 2052, 45 },
    { "zh_TW", 1028, 237 }, { "zh_HK", 3076, 104 }, { "zh_SG", 4100, 215 },
};

static const struct locale_ids *user_locale(void)
{
    const char *names[] = { "LC_ALL", "LC_CTYPE", "LANG" };
    for (size_t i = 0; i < sizeof names / sizeof *names; i++) {
        const char *value = getenv(names[i]);
        if (value == NULL || *value == '\0')
            continue;
        for (size_t k = 0; k < sizeof known / sizeof *known; k++)
            if (strncmp(value, known[k].name, 5) == 0)
                return &known[k];
        return NULL;
    }
    return NULL;
}

/* LOCALE_INVARIANT where the locale is C, POSIX or not in the table. */
int GetUserDefaultLCID(void)
{
    const struct locale_ids *ids = user_locale();
    return ids ? ids->lcid : 127;
}

/* GEOID_NOT_AVAILABLE (-1) where the locale names no known country. */
int GetUserGeoID(int geoClass)
{
    const struct locale_ids *ids = user_locale();
    (void)geoClass;
    return ids ? ids->geo : -1;
}
