/* Stand-in for the Windows user32 call SetForegroundWindow (not the real user32): there is no
 * Windows window manager here, so it only reports whether it was given a window. */
#include <stdint.h>

int SetForegroundWindow(intptr_t window) { return window != 0; }
