/* LD_PRELOAD shim: lets modem-line ioctls (TIOCMGET/SET/BIS/BIC) succeed on a pty, for Mono's SerialPort.Open. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (request == TIOCMGET) { *(int *)arg = 0; return 0; }
    if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) return 0;
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}
