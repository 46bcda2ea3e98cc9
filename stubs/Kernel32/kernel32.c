/* Stand-in for the two functions of Windows' Kernel32.dll that 029's HighResTimer calls
   (QueryPerformanceCounter, QueryPerformanceFrequency): a monotonic clock in nanoseconds.
   Mono reaches it through the dllmap in BrimerelFisher.CommonCore.PerformanceTimer.dll.config. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec ts;
    if (clock_gettime(CLOCK_MONOTONIC, &ts) != 0)
        return 0;
    *count = (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
    return 1;
}
