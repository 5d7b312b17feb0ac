// Stand-in for the native AngelicaMobile library: the file layer (packages as directories, loose files).
#include "am.h"
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <mutex>
#include <vector>
#include <dirent.h>
#include <filesystem>
#include <strings.h>
#include <sys/stat.h>

namespace
{
// A package "package/x.pck" is a directory; it holds the files under its alias ("x/a.txt" is
// "package/x.pck/a.txt"). Or it is a pack file, read only for the offsets of asset bundles: its
// entries one after another, each a line with the file's name and then the file's bytes up to a
// NUL byte (the offset of "x/a.unity3d" is where the bytes after the line "a.unity3d" start).
struct Mount
{
    std::string alias, dir;
};

std::mutex g_lock;
std::string g_baseDir, g_backupDir, g_assetsDir;
std::vector<Mount> g_mounts, g_backupMounts;

// '\' becomes '/'; empty, '.' and '..' components are folded lexically.
std::string Normalize(std::string p)
{
    for (char& c : p)
        if (c == '\\')
            c = '/';
    bool abs = !p.empty() && p[0] == '/';
    std::vector<std::string> parts;
    for (size_t i = 0; i <= p.size();)
    {
        size_t j = p.find('/', i);
        if (j == std::string::npos)
            j = p.size();
        std::string part = p.substr(i, j - i);
        if (part == "..")
        {
            if (!parts.empty() && parts.back() != "..")
                parts.pop_back();
            else if (!abs)
                parts.push_back(part);
        }
        else if (!part.empty() && part != ".")
            parts.push_back(part);
        i = j + 1;
    }
    std::string r = abs ? "/" : "";
    for (size_t k = 0; k < parts.size(); ++k)
        r += (k ? "/" : "") + parts[k];
    return r;
}

std::string Join(const std::string& a, const std::string& b)
{
    return a.empty() || a.back() == '/' ? a + b : a + "/" + b;
}

// 0 missing, 1 regular file, 2 directory.
int Kind(const std::string& p)
{
    struct stat st;
    if (stat(p.c_str(), &st) != 0)
        return 0;
    return S_ISDIR(st.st_mode) ? 2 : S_ISREG(st.st_mode) ? 1 : 0;
}

// root/rel when it is of the wanted kind, each component matched exactly or else ignoring case.
std::string Lookup(const std::string& root, const std::string& rel, int want)
{
    if (root.empty() || rel.empty())
        return "";
    std::string cur = Join(root, rel);
    if (Kind(cur) == want)
        return cur;
    cur = root;
    for (size_t i = 0; i < rel.size();)
    {
        size_t j = rel.find('/', i);
        if (j == std::string::npos)
            j = rel.size();
        std::string part = rel.substr(i, j - i), next = Join(cur, part);
        if (Kind(next) == 0)
        {
            DIR* d = opendir(cur.c_str());
            if (!d)
                return "";
            next.clear();
            while (dirent* e = readdir(d))
            {
                if (strcasecmp(e->d_name, part.c_str()) == 0)
                {
                    next = Join(cur, e->d_name);
                    break;
                }
            }
            closedir(d);
            if (next.empty())
                return "";
        }
        cur = next;
        i = j + 1;
    }
    return Kind(cur) == want ? cur : "";
}

// A base dir as given: "assets://x" is x under the host's assets dir; other "://" forms are unknown.
std::string RootOf(const char* dir)
{
    std::string d = dir ? dir : "";
    if (d.compare(0, 9, "assets://") == 0)
        return g_assetsDir.empty() ? "" : Normalize(g_assetsDir + "/" + d.substr(9));
    return d.find("://") == std::string::npos ? Normalize(d) : "";
}

std::string InMounts(const std::vector<Mount>& mounts, const std::string& first, const std::string& rest)
{
    for (const Mount& m : mounts)
    {
        if (strcasecmp(m.alias.c_str(), first.c_str()) == 0)
        {
            std::string r = Lookup(m.dir, rest, 1);
            if (!r.empty())
                return r;
        }
    }
    return "";
}

bool ReadWhole(const std::string& full, std::string& out)
{
    FILE* f = full.empty() ? nullptr : fopen(full.c_str(), "rb");
    if (!f)
        return false;
    out.clear();
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, f)) > 0)
        out.append(buf, n);
    bool ok = !ferror(f);
    fclose(f);
    return ok;
}

// Offset of the file's bytes in a pack file mounted under the alias, or -1.
int32_t InPackFiles(const std::vector<Mount>& mounts, const std::string& first, const std::string& rest)
{
    for (const Mount& m : mounts)
    {
        std::string s;
        if (strcasecmp(m.alias.c_str(), first.c_str()) != 0 || Kind(m.dir) != 1 || !ReadWhole(m.dir, s))
            continue;
        for (size_t pos = 0; pos < s.size();)
        {
            size_t nl = s.find('\n', pos), end = s.find('\0', pos);
            if (end == std::string::npos)
                end = s.size();
            if (nl < end && strcasecmp(s.substr(pos, nl - pos).c_str(), rest.c_str()) == 0)
                return (int32_t)(nl + 1);
            pos = end + 1;
        }
    }
    return -1;
}

// A file in a mounted pack file: its offset there, and 1 in isInner when it is a backup package's.
int32_t PackOffset(const std::string& path, int32_t* isInner)
{
    std::string p = Normalize(path);
    size_t slash = p.find('/');
    if (slash == std::string::npos)
        return -1;
    std::lock_guard<std::mutex> guard(g_lock);
    *isInner = 0;
    int32_t offset = InPackFiles(g_mounts, p.substr(0, slash), p.substr(slash + 1));
    if (offset < 0)
    {
        *isInner = 1;
        offset = InPackFiles(g_backupMounts, p.substr(0, slash), p.substr(slash + 1));
    }
    return offset;
}

int32_t OpenPackage(std::vector<Mount>& mounts, const std::string& root, const uint8_t* pck, int32_t pckLen,
              const uint8_t* alias, int32_t aliasLen)
{
    std::string p = Normalize(std::string((const char*)pck, pckLen));
    std::string a((const char*)alias, aliasLen);
    bool abs = !p.empty() && p[0] == '/';
    std::string base = abs ? "/" : root, rel = abs ? p.substr(1) : p;
    std::string dir = Lookup(base, rel, 2);
    if (dir.empty())
        dir = Lookup(base, rel, 1);
    if (dir.empty())
        return 0;
    for (Mount& m : mounts)
    {
        if (strcasecmp(m.alias.c_str(), a.c_str()) == 0)
        {
            m.dir = dir;
            return 1;
        }
    }
    mounts.push_back({a, dir});
    return 1;
}
}

// Order: the package mounted under the first component, the base dir, the backup package, the
// backup dir. An absolute path is taken as it is.
std::string af_resolve(const std::string& path)
{
    std::string p = Normalize(path);
    if (p.empty())
        return "";
    if (p[0] == '/')
        return Lookup("/", p.substr(1), 1);
    size_t slash = p.find('/');
    std::string first = p.substr(0, slash), rest = slash == std::string::npos ? "" : p.substr(slash + 1);
    std::lock_guard<std::mutex> guard(g_lock);
    std::string r = InMounts(g_mounts, first, rest);
    if (r.empty())
        r = Lookup(g_baseDir, p, 1);
    if (r.empty())
        r = InMounts(g_backupMounts, first, rest);
    if (r.empty())
        r = Lookup(g_backupDir, p, 1);
    return r;
}

bool af_read(const std::string& path, std::string& out)
{
    return ReadWhole(af_resolve(path), out);
}

AM_EXPORT void exp_af_SetKeepFullPath(int32_t) {}
AM_EXPORT void exp_af_SetAlgorithmID(int32_t) {}
AM_EXPORT void exp_af_SetUnity3dLZMA(int32_t) {}

// The host's seam (the player's own asset access on a device): the folder that "assets://" means,
// i.e. the streaming-assets folder. Set it before SetBackupBaseDir.
AM_EXPORT void exp_af_SetAssetsDir(const char* dir)
{
    std::lock_guard<std::mutex> guard(g_lock);
    g_assetsDir = dir ? dir : "";
}

AM_EXPORT int32_t exp_af_SetBaseDir(const char* dir)
{
    std::lock_guard<std::mutex> guard(g_lock);
    g_baseDir = RootOf(dir);
    return 1;
}

AM_EXPORT int32_t exp_af_SetBackupBaseDir(const char* dir)
{
    std::lock_guard<std::mutex> guard(g_lock);
    g_backupDir = RootOf(dir);
    return 1;
}

// The buffer is never NULL on success, even for an empty file.
AM_EXPORT int32_t exp_af_ReadFileAllBytes(const uint8_t* path, int32_t pathLen, void** data, int32_t* length)
{
    std::string bytes;
    *data = nullptr;
    *length = 0;
    std::string name = path ? std::string((const char*)path, pathLen) : "";
    if (!af_read(name, bytes))
    {
        am_log(2, "Failed to open file: " + name);
        return 0;
    }
    *data = malloc(bytes.size() ? bytes.size() : 1);
    memcpy(*data, bytes.data(), bytes.size());
    *length = (int32_t)bytes.size();
    return 1;
}

// Reads the file as ReadFileAllBytes does and writes a copy at specPath, making its folders: the Pack
// code (1) with the bytes, else the Fail code (0) with NULL.
AM_EXPORT int32_t exp_af_ReadAndWriteToDisk(const uint8_t* path, int32_t pathLen, void** data, int32_t* length,
                                            const uint8_t* specPath, int32_t specPathLen)
{
    if (!exp_af_ReadFileAllBytes(path, pathLen, data, length))
        return 0;
    std::filesystem::path to(specPath ? std::string((const char*)specPath, specPathLen) : "");
    std::error_code ec;
    std::filesystem::create_directories(to.parent_path(), ec);
    FILE* f = to.empty() ? nullptr : fopen(to.c_str(), "wb");
    bool ok = f && fwrite(*data, 1, *length, f) == (size_t)*length;
    if (f && fclose(f) != 0)
        ok = false;
    if (ok)
        return 1;
    am_log(3, "Failed to write file: " + to.string());
    free(*data);
    *data = nullptr;
    *length = 0;
    return 0;
}

AM_EXPORT void exp_af_ReleaseFileBuffer(void* buffer)
{
    free(buffer);
}

// Only files in pack files have an offset; -1 for any other.
AM_EXPORT int32_t exp_af_GetFileOffset(const char* file, char*, int32_t, int32_t* isInner)
{
    *isInner = 0;
    return file ? PackOffset(file, isInner) : -1;
}

AM_EXPORT int32_t exp_af_OpenFilePackage(const uint8_t* pck, int32_t pckLen, const uint8_t* alias, int32_t aliasLen)
{
    std::lock_guard<std::mutex> guard(g_lock);
    return OpenPackage(g_mounts, g_baseDir, pck, pckLen, alias, aliasLen);
}

AM_EXPORT int32_t exp_af_OpenBackupFilePackage(const uint8_t* pck, int32_t pckLen, const uint8_t* alias, int32_t aliasLen)
{
    std::lock_guard<std::mutex> guard(g_lock);
    return OpenPackage(g_backupMounts, g_backupDir, pck, pckLen, alias, aliasLen);
}

AM_EXPORT void exp_af_CloseAllFilePackages()
{
    std::lock_guard<std::mutex> guard(g_lock);
    g_mounts.clear();
    g_backupMounts.clear();
}

AM_EXPORT int32_t exp_af_IsFileExist(const char* file)
{
    int32_t inner;
    return file && (!af_resolve(file).empty() || PackOffset(file, &inner) >= 0);
}
