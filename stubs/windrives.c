/* Stand-in for Windows drive letters, loaded into the installer with LD_PRELOAD.
 * Rewrites the path argument of the libc file calls: a drive prefix "X:\" or "X:/", at the start
 * of the path or right after a '/' (Mono puts the current directory in front of a relative path),
 * becomes "$WINDRIVES/X/", and every backslash becomes '/'. Other paths, and every path when
 * WINDRIVES is unset, pass unchanged. mkdir on a rewritten path also makes its missing parents.
 * Build: cc -shared -fPIC -o libwindrives.so windrives.c -ldl */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <utime.h>

static const char *map(const char *path, char *buf)
{
    const char *root = getenv("WINDRIVES"), *drive = NULL, *s;
    char *c;
    if (!path || !root)
        return path;
    for (s = path; *s && !drive; s++)
        if ((s == path || s[-1] == '/') && isalpha((unsigned char)s[0]) && s[1] == ':' && (s[2] == '\\' || s[2] == '/'))
            drive = s;
    if (!drive && !strchr(path, '\\'))
        return path;
    if (drive)
        snprintf(buf, PATH_MAX, "%s/%c/%s", root, toupper((unsigned char)drive[0]), drive + 3);
    else
        snprintf(buf, PATH_MAX, "%s", path);
    for (c = buf; *c; c++)
        if (*c == '\\')
            *c = '/';
    return buf;
}

#define NEXT(name) static __typeof__(name) *next; if (!next) next = (__typeof__(name) *)dlsym(RTLD_NEXT, #name)
#define WRAP(ret, name, params, args) \
    ret name params { char buf[PATH_MAX]; NEXT(name); path = map(path, buf); return next args; }

WRAP(int, stat, (const char *path, struct stat *st), (path, st))
WRAP(int, lstat, (const char *path, struct stat *st), (path, st))
WRAP(int, access, (const char *path, int mode), (path, mode))
WRAP(DIR *, opendir, (const char *path), (path))
WRAP(int, unlink, (const char *path), (path))
WRAP(int, rmdir, (const char *path), (path))
WRAP(int, utimes, (const char *path, const struct timeval times[2]), (path, times))
WRAP(int, utime, (const char *path, const struct utimbuf *times), (path, times))
WRAP(int, chmod, (const char *path, mode_t mode), (path, mode))
WRAP(FILE *, fopen, (const char *path, const char *mode), (path, mode))
#ifdef __USE_LARGEFILE64
WRAP(int, stat64, (const char *path, struct stat64 *st), (path, st))
WRAP(int, lstat64, (const char *path, struct stat64 *st), (path, st))
WRAP(FILE *, fopen64, (const char *path, const char *mode), (path, mode))
#endif
#ifdef _STAT_VER
WRAP(int, __xstat, (int ver, const char *path, struct stat *st), (ver, path, st))
WRAP(int, __lxstat, (int ver, const char *path, struct stat *st), (ver, path, st))
WRAP(int, __xstat64, (int ver, const char *path, struct stat64 *st), (ver, path, st))
WRAP(int, __lxstat64, (int ver, const char *path, struct stat64 *st), (ver, path, st))
#endif

#define WRAP_OPEN(name) \
    int name(const char *path, int flags, ...) \
    { \
        char buf[PATH_MAX]; mode_t mode = 0; va_list ap; NEXT(name); \
        va_start(ap, flags); \
        if (flags & (O_CREAT | O_TMPFILE)) mode = va_arg(ap, mode_t); \
        va_end(ap); \
        return next(map(path, buf), flags, mode); \
    }
WRAP_OPEN(open)
#ifdef __USE_LARGEFILE64
WRAP_OPEN(open64)
#endif

int mkdir(const char *path, mode_t mode)
{
    char buf[PATH_MAX], *c;
    NEXT(mkdir);
    if (map(path, buf) != buf)
        return next(path, mode);
    for (c = buf + 1; *c; c++)
        if (*c == '/') {
            *c = '\0';
            next(buf, mode);
            *c = '/';
        }
    return next(buf, mode);
}
