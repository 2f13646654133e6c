#!/usr/bin/env bash
# Stand-in for the virtual COM driver: builds ptyshim.so (preloaded into the program) if needed,
# then, for each COM name given, links a pair of pseudo-terminals in the current folder:
# ./COMn for the other program and ./COMnX for this one. With no name it only builds the library.
set -e
here=$(cd "$(dirname "$0")" && pwd)
[ "$here/ptyshim.so" -nt "$here/ptyshim.c" ] || gcc -shared -fPIC -O2 -o "$here/ptyshim.so" "$here/ptyshim.c" -ldl
for com in "$@"; do
	socat pty,link="$com",raw,echo=0 pty,link="${com}X",raw,echo=0 &
done
for com in "$@"; do
	for i in $(seq 50); do [ -e "$com" ] && [ -e "${com}X" ] && break; sleep 0.1; done
done
