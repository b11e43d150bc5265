/* Part of the virtual serial port (VirtualSerialPorts) for Mono: a pty has no modem lines, so Mono's SerialPort fails to
 * open it ("Inappropriate ioctl for device"). Preloaded (LD_PRELOAD), this answers the modem-line ioctls Mono calls
 * (TIOCMGET, TIOCMSET) where the device refuses them, from a value kept per descriptor; all else goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    int *bits = va_arg(args, int *);
    va_end(args);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real(fd, request, bits);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= 4096)
        return result;

    switch (request) {
    case TIOCMGET: *bits = lines[fd]; return 0;
    case TIOCMSET: lines[fd] = *bits; return 0;
    default: return result;
    }
}
