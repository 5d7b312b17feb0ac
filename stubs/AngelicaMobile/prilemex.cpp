// Stand-in for the native PrilemexMobile library: memory copy and fill.
#include "am.h"
#include <cstring>

AM_EXPORT void exp_a_memcpy(void* dest, const void* src, int32_t count)
{
    memcpy(dest, src, count);
}

AM_EXPORT void exp_a_memset(void* dest, int32_t c, int32_t count)
{
    memset(dest, c, count);
}
