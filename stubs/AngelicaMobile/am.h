// Stand-in for the native AngelicaMobile library: declarations shared by its source files.
#pragma once
#include <cstdint>
#include <string>

#define AM_EXPORT extern "C" __attribute__((visibility("default")))

// Full path of an existing regular file for a path as the game passes it (relative to the
// mounted packages, the base dir and the backup dir, or absolute), or "" when there is none.
std::string af_resolve(const std::string& path);

// Reads a whole file found by af_resolve; false when it is missing or unreadable.
bool af_read(const std::string& path, std::string& out);

// Sends text to the game's log through the callback given to SetLogFunc (levels: 3 and up error,
// 2 warning, else log); nothing before it is set.
void am_log(int level, const std::string& text);
