/* Stand-in for the virtual COM driver's modem lines: preloaded (LD_PRELOAD) into the program so
   that Mono's SerialPort opens a pseudo-terminal. Pseudo-terminals refuse the modem-line ioctls
   with ENOTTY; these are answered with success and no signals set. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int r;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl) real_ioctl = dlsym(RTLD_NEXT, "ioctl");
	r = real_ioctl(fd, request, arg);
	if (r == -1 && errno == ENOTTY &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET) *(int *)arg = 0;
		return 0;
	}
	return r;
}
