/* Stand-in for the device's serial line, not device firmware: an LD_PRELOAD shim that lets
   Mono's SerialPort set and read the modem lines (DTR, RTS) of a pseudo-terminal. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, req);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int rc = real(fd, req, arg);
    if (rc < 0 && (req == TIOCMBIS || req == TIOCMBIC || req == TIOCMSET || req == TIOCMGET))
    {
        if (req == TIOCMGET)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        rc = 0;
    }
    return rc;
}
