/*
 * Stand-in for the Windows print spooler (winspool.drv) and for kernel32's
 * GetPrivateProfileString, as far as MediaSyncService uses them to find a printer
 * driver's conversion tool: OpenPrinter, ClosePrinter, GetPrinterDriver (level 2),
 * GetPrinterDriverDirectory and GetPrivateProfileString. GetPrinterData is declared
 * by the service but never called, so it is not here.
 *
 * Every printer name is answered while the environment variable MA_DRIVER_STUB_DIR
 * names a folder; without it OpenPrinter fails, as for an unknown queue. That folder
 * is the driver directory and holds the driver's data file DRIVER.VIF (the Makefile
 * puts DRIVER.VIF and the conversion tool stand-in convtool.sh as 3/EMXConv.exe into
 * $(OUT)/driverstub). GetPrivateProfileString reads real INI files (section and key
 * lookup only).
 *
 * The imports use CharSet.Auto, which Mono on Linux marshals as UTF-8 char*;
 * StdCall means nothing on x86-64. Built by the Makefile as winspool.drv only; Mono's
 * own config maps "kernel32.dll" to __Internal, so MediaAssistant.Printers.dll.config
 * (installed beside the assembly) maps the service's kernel32 import to winspool.drv.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct {
	uint32_t cVersion;
	char *pName;
	char *pEnvironment;
	char *pDriverPath;
	char *pDataFile;
	char *pConfigFile;
} DRIVER_INFO_2;

static const char *driver_dir(void)
{
	const char *dir = getenv("MA_DRIVER_STUB_DIR");
	return (dir && *dir) ? dir : NULL;
}

static char *join(const char *dir, const char *name)
{
	char *s = malloc(strlen(dir) + strlen(name) + 2);
	sprintf(s, "%s/%s", dir, name);
	return s;
}

/* BOOL OpenPrinter(LPTSTR pPrinterName, LPHANDLE phPrinter, LPPRINTER_DEFAULTS pDefault) */
int32_t OpenPrinter(const char *name, void **handle, void *defaults)
{
	(void)defaults;
	if (!handle)
		return 0;
	*handle = NULL;
	if (!name || !*name || !driver_dir())
		return 0;
	*handle = strdup(name);
	return 1;
}

/* BOOL ClosePrinter(HANDLE hPrinter) */
int32_t ClosePrinter(void *handle)
{
	if (!handle)
		return 0;
	free(handle);
	return 1;
}

/* BOOL GetPrinterDriver(HANDLE, LPTSTR pEnvironment, DWORD Level, LPBYTE pDriverInfo,
 *                       DWORD cbBuf, LPDWORD pcbNeeded) */
int32_t GetPrinterDriver(void *handle, const char *environment, int32_t level,
	unsigned char *buf, int32_t cbBuf, int32_t *needed)
{
	const char *dir = driver_dir();
	const char *strs[5];
	char *owned[3];
	size_t total = sizeof(DRIVER_INFO_2);
	int i;
	(void)environment;
	if (!handle || level != 2 || !dir)
		return 0;
	strs[0] = (const char *)handle;            /* driver named after the queue */
	strs[1] = "Windows x64";
	strs[2] = owned[0] = join(dir, "driverstub.so");
	strs[3] = owned[1] = join(dir, "DRIVER.VIF");
	strs[4] = owned[2] = join(dir, "driverstub.so");
	for (i = 0; i < 5; i++)
		total += strlen(strs[i]) + 1;
	if (needed)
		*needed = (int32_t)total;
	if (buf && cbBuf >= (int32_t)total) {
		DRIVER_INFO_2 *info = (DRIVER_INFO_2 *)buf;
		char *p = (char *)buf + sizeof(DRIVER_INFO_2);
		char **fields[5] = { &info->pName, &info->pEnvironment, &info->pDriverPath,
			&info->pDataFile, &info->pConfigFile };
		info->cVersion = 3;
		for (i = 0; i < 5; i++) {
			*fields[i] = p;
			strcpy(p, strs[i]);
			p += strlen(strs[i]) + 1;
		}
	}
	for (i = 0; i < 3; i++)
		free(owned[i]);
	return (buf && cbBuf >= (int32_t)total) ? 1 : 0;
}

/* BOOL GetPrinterDriverDirectory(LPTSTR pName, LPTSTR pEnvironment, DWORD Level,
 *                                LPBYTE pDriverDirectory, DWORD cbBuf, LPDWORD pcbNeeded) */
int32_t GetPrinterDriverDirectory(const char *server, const char *environment, int32_t level,
	char *buf, int32_t cbBuf, int32_t *needed)
{
	const char *dir = driver_dir();
	int32_t size;
	(void)server;
	(void)environment;
	if (level != 1 || !dir)
		return 0;
	size = (int32_t)strlen(dir) + 1;
	if (needed)
		*needed = size;
	if (!buf || cbBuf < size)
		return 0;
	memcpy(buf, dir, size);
	return 1;
}

static char *trim(char *s)
{
	char *end;
	while (isspace((unsigned char)*s))
		s++;
	end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1]))
		*--end = '\0';
	return s;
}

/* DWORD GetPrivateProfileString(LPCTSTR lpAppName, LPCTSTR lpKeyName, LPCTSTR lpDefault,
 *                               LPTSTR lpReturnedString, DWORD nSize, LPCTSTR lpFileName)
 * Returns the characters copied, without the terminating NUL. */
uint32_t GetPrivateProfileString(const char *section, const char *key, const char *deflt,
	char *out, uint32_t size, const char *file)
{
	char line[1024];
	const char *value = deflt ? deflt : "";
	char *found = NULL;
	int in_section = 0;
	size_t len;
	FILE *f;

	if (!out || size == 0)
		return 0;
	if (section && key && file && (f = fopen(file, "r")) != NULL) {
		while (!found && fgets(line, sizeof line, f)) {
			char *s = trim(line);
			char *eq;
			if (*s == '[') {
				char *close = strchr(s, ']');
				if (close) {
					*close = '\0';
					in_section = strcasecmp(trim(s + 1), section) == 0;
				}
			} else if (in_section && *s != ';' && (eq = strchr(s, '=')) != NULL) {
				*eq = '\0';
				if (strcasecmp(trim(s), key) == 0)
					found = strdup(trim(eq + 1));
			}
		}
		fclose(f);
	}
	if (found)
		value = found;
	len = strlen(value);
	if (len > size - 1)
		len = size - 1;
	memcpy(out, value, len);
	out[len] = '\0';
	free(found);
	return (uint32_t)len;
}
