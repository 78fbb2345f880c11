/*
 * Stand-in for WinHTTP (winhttp.dll), which only Windows has. Built into libwinhttp.so, where
 * Mono finds it for "winhttp.dll", with the four functions and struct layouts that
 * src/WinINETProxyInfo.cs imports.
 *
 * Where the answers come from:
 * - the current user's proxy settings: the environment (http_proxy, no_proxy, auto_proxy, and
 *   auto_detect=1);
 * - the proxy for a URL: the PAC script at the configured URL (http:// or file://, fetched with
 *   libcurl), or at http://wpad/wpad.dat on auto-detect, run with libpacparser.
 * On failure a function returns FALSE and sets errno to the WinHTTP error number, which Mono
 * hands to Marshal.GetLastWin32Error. Strings handed back are malloc'ed: Mono frees them.
 */
#include <errno.h>
#include <iconv.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>
#include <curl/curl.h>
#include <pacparser.h>

typedef int BOOL;
typedef char16_t WCHAR;

typedef struct {
    BOOL fAutoDetect;
    WCHAR *lpszAutoConfigUrl;
    WCHAR *lpszProxy;
    WCHAR *lpszProxyBypass;
} WINHTTP_CURRENT_USER_IE_PROXY_CONFIG;

typedef struct {
    unsigned int dwFlags;
    unsigned int dwAutoDetectFlags;
    const WCHAR *lpszAutoConfigUrl;
    void *lpvReserved;
    unsigned int dwReserved;
    BOOL fAutoLogonIfChallenged;
} WINHTTP_AUTOPROXY_OPTIONS;

typedef struct {
    unsigned int dwAccessType;
    WCHAR *lpszProxy;
    WCHAR *lpszProxyBypass;
} WINHTTP_PROXY_INFO;

typedef struct {
    char *agent;
} SESSION;

#define WINHTTP_AUTOPROXY_AUTO_DETECT 0x1
#define WINHTTP_AUTOPROXY_CONFIG_URL 0x2
#define WINHTTP_AUTO_DETECT_TYPE_DNS_A 0x2
#define WINHTTP_ACCESS_TYPE_NO_PROXY 1
#define WINHTTP_ACCESS_TYPE_NAMED_PROXY 3
#define ERROR_INVALID_PARAMETER 87
#define ERROR_WINHTTP_INVALID_URL 12005
#define ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT 12166
#define ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT 12167
#define ERROR_WINHTTP_AUTODETECTION_FAILED 12180

/* Converts a NUL-terminated string of inlen bytes; the result is malloc'ed, or NULL. */
static void *convert(const char *to, const char *from, const char *in, size_t inlen)
{
    size_t outlen = inlen * 2 + 4;
    char *out = calloc(1, outlen), *outp = out;
    char *inp = (char *)in;
    iconv_t cd = iconv_open(to, from);
    if (cd == (iconv_t)-1 || iconv(cd, &inp, &inlen, &outp, &outlen) == (size_t)-1) {
        free(out);
        out = NULL;
    }
    if (cd != (iconv_t)-1)
        iconv_close(cd);
    return out;
}

static WCHAR *to_wide(const char *s)
{
    return s ? convert("UTF-16LE", "UTF-8", s, strlen(s)) : NULL;
}

static char *to_utf8(const WCHAR *w)
{
    size_t n = 0;
    if (!w)
        return NULL;
    while (w[n])
        n++;
    return convert("UTF-8", "UTF-16LE", (const char *)w, n * sizeof(WCHAR));
}

static BOOL fail(int error)
{
    errno = error;
    return 0;
}

BOOL WinHttpGetIEProxyConfigForCurrentUser(WINHTTP_CURRENT_USER_IE_PROXY_CONFIG *config)
{
    const char *detect = getenv("auto_detect");
    config->fAutoDetect = detect && strcmp(detect, "1") == 0;
    config->lpszAutoConfigUrl = to_wide(getenv("auto_proxy"));
    config->lpszProxy = to_wide(getenv("http_proxy"));
    config->lpszProxyBypass = to_wide(getenv("no_proxy"));
    return 1;
}

void *WinHttpOpen(const WCHAR *agent, unsigned int accessType, const WCHAR *proxy,
                  const WCHAR *proxyBypass, unsigned int flags)
{
    SESSION *session = calloc(1, sizeof(SESSION));
    session->agent = to_utf8(agent);
    return session;
}

BOOL WinHttpCloseHandle(void *handle)
{
    SESSION *session = handle;
    if (session)
        free(session->agent);
    free(session);
    return 1;
}

static size_t append(char *data, size_t size, size_t count, void *target)
{
    char **script = target;
    size_t length = strlen(*script), added = size * count;
    char *grown = realloc(*script, length + added + 1);
    if (!grown)
        return 0;
    memcpy(grown + length, data, added);
    grown[length + added] = '\0';
    *script = grown;
    return added;
}

/* Downloads the script at url, directly (no proxy); returns it malloc'ed, or NULL. */
static char *download(const SESSION *session, const char *url)
{
    char *script = calloc(1, 1);
    CURL *curl = curl_easy_init();
    CURLcode code;
    curl_easy_setopt(curl, CURLOPT_URL, url);
    curl_easy_setopt(curl, CURLOPT_PROXY, "");
    curl_easy_setopt(curl, CURLOPT_FAILONERROR, 1L);
    curl_easy_setopt(curl, CURLOPT_FOLLOWLOCATION, 1L);
    curl_easy_setopt(curl, CURLOPT_CONNECTTIMEOUT, 10L);
    if (session && session->agent)
        curl_easy_setopt(curl, CURLOPT_USERAGENT, session->agent);
    curl_easy_setopt(curl, CURLOPT_WRITEFUNCTION, append);
    curl_easy_setopt(curl, CURLOPT_WRITEDATA, &script);
    code = curl_easy_perform(curl);
    curl_easy_cleanup(curl);
    if (code != CURLE_OK) {
        free(script);
        return NULL;
    }
    return script;
}

/* Keeps the PROXY entries of a PAC answer, in order, joined by ';'; NULL when there are none. */
static char *proxies(const char *answer)
{
    char *copy = strdup(answer), *rest = copy, *entry;
    char *joined = calloc(1, strlen(answer) + 1);
    while ((entry = strsep(&rest, ";"))) {
        entry += strspn(entry, " \t");
        if (strncmp(entry, "PROXY", 5) == 0 && (entry[5] == ' ' || entry[5] == '\t')) {
            char *end;
            entry += 5 + strspn(entry + 5, " \t");
            for (end = entry + strlen(entry); end > entry && (end[-1] == ' ' || end[-1] == '\t'); end--)
                ;
            *end = '\0';
            if (*joined)
                strcat(joined, ";");
            strcat(joined, entry);
        }
    }
    free(copy);
    if (!*joined) {
        free(joined);
        return NULL;
    }
    return joined;
}

BOOL WinHttpGetProxyForUrl(void *session, const WCHAR *url, WINHTTP_AUTOPROXY_OPTIONS *options,
                           WINHTTP_PROXY_INFO *info)
{
    int error = 0;
    char *target, *host = NULL, *script = NULL, *answer = NULL, *found;
    CURLU *parsed;

    if (!(options->dwFlags & (WINHTTP_AUTOPROXY_AUTO_DETECT | WINHTTP_AUTOPROXY_CONFIG_URL)))
        return fail(ERROR_INVALID_PARAMETER);

    target = to_utf8(url);
    parsed = curl_url();
    if (!target || curl_url_set(parsed, CURLUPART_URL, target, 0) != CURLUE_OK
        || curl_url_get(parsed, CURLUPART_HOST, &host, 0) != CURLUE_OK || !*host)
        error = ERROR_WINHTTP_INVALID_URL;
    curl_url_cleanup(parsed);

    if (!error && (options->dwFlags & WINHTTP_AUTOPROXY_AUTO_DETECT)
        && (options->dwAutoDetectFlags & WINHTTP_AUTO_DETECT_TYPE_DNS_A))
        script = download(session, "http://wpad/wpad.dat");
    if (!error && !script) {
        if (options->dwFlags & WINHTTP_AUTOPROXY_CONFIG_URL) {
            char *config = to_utf8(options->lpszAutoConfigUrl);
            script = config ? download(session, config) : NULL;
            free(config);
            if (!script)
                error = ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT;
        } else {
            error = ERROR_WINHTTP_AUTODETECTION_FAILED;
        }
    }

    if (!error) {
        if (pacparser_init() && pacparser_parse_pac_string(script)
            && (found = pacparser_find_proxy(target, host)))
            answer = strdup(found);
        else
            error = ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT;
        pacparser_cleanup();
    }

    if (!error) {
        info->lpszProxyBypass = NULL;
        found = proxies(answer);
        info->dwAccessType = found ? WINHTTP_ACCESS_TYPE_NAMED_PROXY : WINHTTP_ACCESS_TYPE_NO_PROXY;
        info->lpszProxy = to_wide(found);
        free(found);
    }
    free(answer);
    free(script);
    curl_free(host);
    free(target);
    return error ? fail(error) : 1;
}
