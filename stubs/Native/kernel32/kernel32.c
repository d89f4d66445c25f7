/* Stand-in for the Windows loader calls that IPSxCore's BridgeCFactory imports from "kernel32"
 * (LoadLibrary, GetProcAddress, FreeLibrary), on dlopen/dlsym/dlclose, so it loads the native
 * plug-ins (ELF shared objects here) under Mono. Built as bin/libkernel32.so, the name Mono probes
 * beside the calling assembly for [DllImport("kernel32")]; [DllImport("kernel32.dll")] is mapped
 * by Mono's own config and never reaches it. Every DllImport("kernel32") of the programs sees it,
 * so it exports only these three.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *library)
{
	return library ? dlopen(library, RTLD_NOW | RTLD_LOCAL) : NULL;
}

void *GetProcAddress(void *library, const char *name)
{
	return library && name ? dlsym(library, name) : NULL;
}

int FreeLibrary(void *library)
{
	return library && dlclose(library) == 0;
}
