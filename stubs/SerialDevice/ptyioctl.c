/*
 * Not a device: a preload shim that lets Mono 6.8 open a pseudo-terminal (such as the one of the
 * serial device stand-in, Program.cs) as a serial port. Mono's SerialPort reads and sets the modem
 * lines (DTR, RTS) when it opens a port and fails when the ioctls for them do; a pseudo-terminal has
 * no modem lines and Linux answers those ioctls with ENOTTY. On a terminal that answers so, this
 * makes them succeed instead: reading gives no line set, setting changes nothing. Everything else
 * passes unchanged. Build: make -C stubs/SerialDevice; use: LD_PRELOAD=<path>/bin/libptyioctl.so mono ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    if (!next)
        next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    result = next(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
