// Stand-in for the native AngelicaMobile library: runtime setup, log hook, network probes and the voice codec.
#include "am.h"
#include <cstring>

// Nothing here reads through the player's asset manager or converts text through the game.
AM_EXPORT void setupAssetFILEWrapper() {}

// The delegates handed in are temporaries on the managed side, so they are never kept or called.
AM_EXPORT void exp_init_encodingConverter(void*, void*) {}

namespace
{
void (*g_log)(int32_t, const char*, int32_t) = nullptr;
}

AM_EXPORT int32_t SetLogFunc(void (*cb)(int32_t, const char*, int32_t))
{
    g_log = cb;
    return 1;
}

void am_log(int level, const std::string& text)
{
    if (g_log)
        g_log(level, text.data(), (int32_t)text.size());
}

// Voice codec format (the stand-in's own): "ACD1", the uint32 sample count, then the float
// samples as they are, so a round trip gives them back unchanged. The mode is not used.
namespace
{
const char kMagic[4] = {'A', 'C', 'D', '1'};

bool Header(const uint8_t* in, uint32_t size, uint32_t& count)
{
    if (!in || size < 8 || memcmp(in, kMagic, 4) != 0)
        return false;
    memcpy(&count, in + 4, 4);
    return (uint64_t)count * 4 <= size - 8;
}
}

AM_EXPORT uint32_t AudioCode_CalcCompressSize(const float*, uint32_t count, int32_t)
{
    return 8 + 4 * count;
}

AM_EXPORT int32_t AudioCode_Compress(const float* in, uint32_t count, uint8_t* out, uint32_t* outSize, int32_t)
{
    if (*outSize < 8 + 4 * count)
        return 0;
    memcpy(out, kMagic, 4);
    memcpy(out + 4, &count, 4);
    memcpy(out + 8, in, 4 * count);
    *outSize = 8 + 4 * count;
    return 1;
}

AM_EXPORT uint32_t AudioCode_CalcDecompressSize(const uint8_t* in, uint32_t size)
{
    uint32_t count;
    return Header(in, size, count) ? count : 0;
}

AM_EXPORT int32_t AudioCode_Decompress(const uint8_t* in, uint32_t size, float* out, uint32_t* outSize)
{
    uint32_t count;
    if (!Header(in, size, count) || *outSize < count)
        return 0;
    memcpy(out, in + 8, 4 * count);
    *outSize = count;
    return 1;
}
