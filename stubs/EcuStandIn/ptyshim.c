/*
 * Part of the ECU stand-in (stubs/EcuStandIn): a tiny LD_PRELOAD library for Mono on Linux.
 * Mono's SerialPort.Open() sets DTR/RTS through modem-line ioctls, which a pseudo-terminal
 * (e.g. a socat pty pair) rejects with ENOTTY. This wrapper lets TIOCMGET/TIOCMSET/TIOCMBIS/
 * TIOCMBIC succeed in that case (TIOCMGET reports no lines set); every other call passes through.
 *
 * Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl
 * Use:   LD_PRELOAD=/path/to/ptyshim.so mono EcuStandIn.exe /tmp/ecuB
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;
    int result;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (real_ioctl == NULL)
    {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }

    result = real_ioctl(fd, request, argument);
    if (result == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && argument != NULL)
        {
            *(int *)argument = 0;
        }

        errno = 0;
        return 0;
    }

    return result;
}
