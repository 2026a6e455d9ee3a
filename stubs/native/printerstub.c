/*
 * printerstub.c -- stand-in for the printer and its driver library.
 *
 * It stands in for three native libraries that the program imports by name and that exist only
 * on the target machines:
 *   EP_PrinterSDK32.dll  the printer side: connected printers, their standard and user media banks,
 *                        status and option queries (EP_* entry points);
 *   EMXSDK.dll           the PC side: the store of media files (EMX entries) and the exported
 *                        media files (CreateEMXFile, GetEMXInfo, ExportEMXFile, SetEMYv2File, ...);
 *   wininet.dll          InternetGetConnectedState only, always answering "connected".
 * The Makefile builds this file once as EP_PrinterSDK32.dll and links the other two names to it,
 * so one process holds one state. Only the entry points that the built program calls are here,
 * with the signatures of its DllImports (x86-64: StdCall means nothing). State lives in memory
 * (the EMX store also mirrors each entry as a file, below); nothing of the real device or of the
 * real media file format is reproduced.
 *
 * Behaviour the program relies on: list calls size-then-fill (NULL buffer -> EP BufferSize or
 * EMX OK plus the count; an empty list -> NoError/count 0, an empty EMX store -> NoData); a
 * single id that is absent -> EP NotFound / EMX NoData; handles are 1..n in configuration order;
 * an offline printer opens but its media and status calls answer PrinterOffline, and it is left
 * out of the serial list; EMX entries are keyed by id alone (GetEMXType ignores the series),
 * "all" lists filter by EMX series, which is the printer series mapped as the program's printer
 * classes map it (series_table); CreateEMXFile gives new ids from 0x70000001 and type EMY.
 *
 * Media records are opaque byte blobs keyed by id. A blob starts with its own size (uint cbSize,
 * offset 0) and its MediaID (offset 4); the stand-in also writes Model (offset 8, 64 bytes),
 * SerialNumber (offset 72, 32 bytes), MediaName (offset 104, 61 bytes) and IsPrintersGenuineMedia
 * (offset 529) when it creates the standard media of the configuration. Profiles
 * (EMX_PROFILE_INFO_1, 332 bytes) and option blocks (cbSize first) are opaque too. EMX_INFO_1,
 * DEVICE_INFO_1, SERIAL_LIST, STATUS_INFO_1 and OPTION_INFO_1 are built here.
 *
 * Configuration: a text file named by the environment variable MA_PRINTER_STUB_CONFIG, read on
 * the first call and again by PrinterStub_Reset(). One record per line, fields separated by '|',
 * empty lines and lines starting with '#' ignored:
 *   printer|<queue name>|<series>|<serial number>|<online: 1 or 0>
 *   media|<id>|<EP_MediaType of a standard medium, e.g. 10001>|<blob size in bytes>|<name>
 *   workdir|<folder for the PC-side media files>   (optional; default: <config folder>/emx;
 *                                                   GetMMSWorkingPath reports it)
 * The working folder also keeps the library's settings file setting.plist (an empty plist root,
 * written when it is missing), where the export window stores the last vendor name.
 * A media line adds a standard medium to the printer of the nearest printer line above it. Its
 * blob is zero-filled except for the header fields named above. Each standard medium is also put
 * into the EMX store (type Genuine, with an RGB, a CMYK and a CMYK2RGB profile of PMI 1), as if the
 * driver had installed its media files on the PC.
 *
 * The EMX store keeps each entry also as a file <workdir>/<ID as 8 hex digits>/<same>.emx (the
 * folder and file name that EMX_INFO_1.path and .file_name report), so that the program can hand
 * it back as a media file. Exported files and these entry files have this stand-in's own format
 * (little endian):
 *   "MASTUBMF" (8 bytes), u32 version 1, u32 id, i32 create type, i32 EMX type, u32 base id,
 *   char series[64], char timestamp[16], u32 mecha size, mecha blob, u32 profile count,
 *   profiles (332 bytes each), u32 option size, option blob.
 *
 * Test-only export: int PrinterStub_Reset(void) frees all state and reads the configuration
 * again; it returns the number of printers, or -1 when the file cannot be read.
 */
#include <pthread.h>
#include <stdint.h>
#include <sys/stat.h>
#include <unistd.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define API __attribute__((visibility("default")))

/* EP_Error */
#define EP_NoError 0
#define EP_Parameter (-2)
#define EP_WriteFile (-3)
#define EP_BufferSize (-8)
#define EP_NotFound (-10)
#define EP_InsufficientFreeSpace (-12)
#define EP_PrinterNotExists (-13)
#define EP_PrinterOffline (-102)

/* EMXResult */
#define EMX_OK 0
#define EMX_BadArguments (-1)
#define EMX_NoFile (-4)
#define EMX_NoData (-13)
#define EMX_WriteFileErr (-14)
#define EMX_InvalidFormat (-15)
#define EMX_NotFound (-17)
#define EMX_AlreadyRegistered (-19)
#define EMX_NotFoundEMXID (-23)

/* EMX_TYPE */
#define TYPE_Invalid 0
#define TYPE_Genuine 1
#define TYPE_SEC 2
#define TYPE_SalesCo 3
#define TYPE_MediaVendor 4
#define TYPE_EMY 20
#define TYPE_EMYv2 21

/* layouts */
#define CPB_SIZE 530
#define OFF_ID 4
#define OFF_MODEL 8
#define OFF_SERIAL 72
#define OFF_NAME 104
#define OFF_GENUINE 529
#define PROFILE_SIZE 332
#define EMXINFO_SIZE 1673
#define DEVINFO_SIZE 1105
#define SERIAL_SIZE 1136
#define STATUS_SIZE 416
#define OPTION_SIZE 40

#define MAXPRN 16
#define MAXMEDIA 256
#define MAXEMX 1024
#define MAXBLOB (1 << 20)

typedef struct {
	uint32_t id;
	int type; /* EP_MediaType */
	unsigned char *blob;
	uint32_t size;
} media_t;

typedef struct {
	char queue[1040];
	char series[64];
	char serial[32];
	int online;
	media_t std[MAXMEDIA];
	int nstd;
	media_t user[MAXMEDIA];
	int nuser;
	unsigned changes, acked;
} printer_t;

typedef struct {
	uint32_t id;
	int family; /* EMX_CREATE_TYPE: P75 0, P900 1, P85 2, P110 3, P53 4, P205 5 */
	char series[64];
	int type; /* EMX_TYPE */
	uint32_t base;
	unsigned char *mecha;
	uint32_t msize;
	unsigned char *prof;
	int nprof;
	unsigned char *opt;
	uint32_t osize;
	char stamp[16];
	char registered[16];
} emx_t;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int loaded;
static printer_t prn[MAXPRN];
static int nprn;
static emx_t emx[MAXEMX];
static int nemx;
static uint32_t next_id = 0x70000001u;
static char workdir[200];

static void unlock_mu(int *unused) { (void)unused; pthread_mutex_unlock(&mu); }
static int reload(void);
#define LOCKED \
	pthread_mutex_lock(&mu); \
	__attribute__((cleanup(unlock_mu))) int lock_guard_ = 0; \
	(void)lock_guard_; \
	if (!loaded) reload()

/* printer series -> EMX series (the name media files carry) and model family */
static const struct { const char *series, *emx; int family; } series_table[] = {
	{"SC-P7500 Series", "SC-P9500 Series", 0}, {"SC-P9500 Series", "SC-P9500 Series", 0},
	{"SC-P900 Series", "SC-P900 Series", 1}, {"SC-PX1VL", "SC-P900 Series", 1},
	{"SC-P700 Series", "SC-P900 Series", 1}, {"SC-PX1V", "SC-P900 Series", 1},
	{"SC-P8500D Series", 0, 2}, {"SC-T7700D Series", 0, 2}, {"SC-P6500 Series", 0, 2},
	{"SC-P6500D Series", 0, 2}, {"SC-T3700 Series", 0, 2}, {"SC-T3700D Series", 0, 2},
	{"SC-T5700D Series", 0, 2}, {"SC-P8500DL Series", 0, 2}, {"SC-T7700DL Series", 0, 2},
	{"SC-T5700DM Series", 0, 2}, {"SC-P8500DM Series", 0, 2}, {"SC-T7700DM Series", 0, 2},
	{"SC-T7600D SeriesCMYK", 0, 3}, {"SC-T7600D SeriesCMYKLcLm", 0, 3},
	{"SC-T5600D SeriesCMYK", 0, 3}, {"SC-T5600D SeriesCMYKLcLm", 0, 3},
	{"SC-T5600DM SeriesCMYK", 0, 3}, {"SC-T5600DM SeriesCMYKLcLm", 0, 3},
	{"SC-P11000D Series", 0, 3}, {"SC-P5300 Series", 0, 4}, {"SC-P20500 Series", 0, 5},
};
#define NSERIES ((int)(sizeof series_table / sizeof series_table[0]))

/* EMX series for a printer series, or NULL when the series is unknown */
static const char *emx_series(const char *series)
{
	for (int i = 0; i < NSERIES; i++)
		if (series && strcmp(series, series_table[i].series) == 0)
			return series_table[i].emx ? series_table[i].emx : series_table[i].series;
	return NULL;
}

static void copy_str(char *dst, size_t cap, const char *src)
{
	size_t n = src ? strlen(src) : 0;
	if (n >= cap) n = cap - 1;
	memset(dst, 0, cap);
	if (n) memcpy(dst, src, n);
}

static uint32_t rd32(const unsigned char *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static void wr32(unsigned char *p, uint32_t v) { memcpy(p, &v, 4); }

static unsigned char *dup_blob(const void *src, uint32_t size)
{
	unsigned char *p = malloc(size ? size : 1);
	if (p && src) memcpy(p, src, size);
	return p;
}

/* size of a caller's blob from its cbSize, or 0 when it is not plausible */
static uint32_t blob_size(const void *blob)
{
	if (!blob) return 0;
	uint32_t n = rd32(blob);
	return (n >= 8 && n <= MAXBLOB) ? n : 0;
}

static void now_stamp(char out[16])
{
	time_t t = time(NULL);
	struct tm tm;
	localtime_r(&t, &tm);
	strftime(out, 16, "%Y%m%d%H%M", &tm);
}

/* family of an EP_MediaType value, and whether it names standard media */
static int media_family(int type, int *standard)
{
	if (type >= 10001 && type <= 10012) { *standard = 1; return (type - 10001) / 2; }
	if (type >= 101 && type <= 112) { *standard = 0; return (type - 101) / 2; }
	return -1;
}

/* ---- state ---- */

static void drop_file(uint32_t id);
static void save_file(const void *e);

static void free_media(media_t *m) { free(m->blob); m->blob = NULL; }
static void free_emx(emx_t *e) { free(e->mecha); free(e->prof); free(e->opt); memset(e, 0, sizeof *e); }

static void clear_all(void)
{
	for (int i = 0; i < nprn; i++) {
		for (int j = 0; j < prn[i].nstd; j++) free_media(&prn[i].std[j]);
		for (int j = 0; j < prn[i].nuser; j++) free_media(&prn[i].user[j]);
	}
	for (int i = 0; i < nemx; i++) { drop_file(emx[i].id); free_emx(&emx[i]); }
	memset(prn, 0, sizeof prn);
	nprn = 0;
	nemx = 0;
	next_id = 0x70000001u;
}

static emx_t *find_emx(uint32_t id)
{
	for (int i = 0; i < nemx; i++)
		if (emx[i].id == id) return &emx[i];
	return NULL;
}

static int is_standard_id(uint32_t id)
{
	for (int i = 0; i < nprn; i++)
		for (int j = 0; j < prn[i].nstd; j++)
			if (prn[i].std[j].id == id) return 1;
	return 0;
}

static emx_t *new_emx(uint32_t id)
{
	emx_t *e = find_emx(id);
	if (e) { free_emx(e); e->id = id; return e; }
	if (nemx >= MAXEMX) return NULL;
	e = &emx[nemx++];
	memset(e, 0, sizeof *e);
	e->id = id;
	return e;
}

static void default_profiles(emx_t *e)
{
	static const struct { int type; const char *kind, *mode; } defs[] = {
		{1, "rgb", "RGB"}, {0, "cmyk", "CMYK"}, {2, "cmyk2rgb", "CMYK2RGB"}};
	e->nprof = 3;
	e->prof = calloc(3, PROFILE_SIZE);
	for (int i = 0; i < 3; i++) {
		unsigned char *p = e->prof + i * PROFILE_SIZE;
		char path[260];
		snprintf(path, sizeof path, "/stub/icc/%08X_%s.icc", e->id, defs[i].kind);
		wr32(p, 1); /* one PMI (print mode) holding the three kinds */
		wr32(p + 4, (uint32_t)defs[i].type);
		copy_str((char *)p + 8, 260, path);
		copy_str((char *)p + 268, 64, defs[i].mode);
	}
}

static int reload(void)
{
	clear_all();
	loaded = 1;
	workdir[0] = 0;
	const char *path = getenv("MA_PRINTER_STUB_CONFIG");
	FILE *f = path ? fopen(path, "r") : NULL;
	if (!f) return -1;
	const char *slash = strrchr(path, '/');
	snprintf(workdir, sizeof workdir, "%.*s/emx", slash ? (int)(slash - path) : 1, slash ? path : ".");
	char line[2048];
	printer_t *cur = NULL;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (!line[0] || line[0] == '#') continue;
		char *field[6] = {0};
		int n = 0;
		char *s = line;
		while (n < 6) {
			field[n++] = s;
			char *bar = strchr(s, '|');
			if (!bar) break;
			*bar = 0;
			s = bar + 1;
		}
		if (strcmp(field[0], "workdir") == 0 && n >= 2) {
			copy_str(workdir, sizeof workdir, field[1]);
		} else if (strcmp(field[0], "printer") == 0 && n >= 5 && nprn < MAXPRN) {
			cur = &prn[nprn++];
			copy_str(cur->queue, sizeof cur->queue, field[1]);
			copy_str(cur->series, sizeof cur->series, field[2]);
			copy_str(cur->serial, sizeof cur->serial, field[3]);
			cur->online = atoi(field[4]) != 0;
		} else if (strcmp(field[0], "media") == 0 && n >= 5 && cur && cur->nstd < MAXMEDIA) {
			uint32_t id = (uint32_t)strtoul(field[1], NULL, 0);
			int type = atoi(field[2]);
			uint32_t size = (uint32_t)strtoul(field[3], NULL, 0);
			int standard;
			int family = media_family(type, &standard);
			if (size < CPB_SIZE || size > MAXBLOB || family < 0) continue;
			media_t *m = &cur->std[cur->nstd++];
			m->id = id;
			m->type = type;
			m->size = size;
			m->blob = calloc(1, size);
			wr32(m->blob, size);
			wr32(m->blob + OFF_ID, id);
			copy_str((char *)m->blob + OFF_MODEL, 64, cur->series);
			copy_str((char *)m->blob + OFF_SERIAL, 32, cur->serial);
			copy_str((char *)m->blob + OFF_NAME, 61, n >= 5 ? field[4] : "");
			m->blob[OFF_GENUINE] = 1;
			if (!find_emx(id)) {
				emx_t *e = new_emx(id);
				if (!e) continue;
				e->family = family;
				const char *es = emx_series(cur->series);
				copy_str(e->series, sizeof e->series, es ? es : cur->series);
				e->type = TYPE_Genuine;
				e->mecha = dup_blob(m->blob, size);
				e->msize = size;
				default_profiles(e);
				now_stamp(e->stamp);
				now_stamp(e->registered);
			}
		}
	}
	fclose(f);
	mkdir(workdir, 0777);
	char plist[260];
	snprintf(plist, sizeof plist, "%s/setting.plist", workdir);
	if (access(plist, F_OK) != 0 && (f = fopen(plist, "w"))) {
		fputs("<plist />\n", f);
		fclose(f);
	}
	for (int i = 0; i < nemx; i++) save_file(&emx[i]);
	return nprn;
}

API int PrinterStub_Reset(void)
{
	pthread_mutex_lock(&mu);
	int r = reload();
	pthread_mutex_unlock(&mu);
	return r;
}

/* ---- printer side (EP_PrinterSDK32.dll) ---- */

/* printer for a handle (index + 1) */
static printer_t *by_handle(int h) { return (h >= 1 && h <= nprn) ? &prn[h - 1] : NULL; }

/* printer whose queue name starts the given bytes; where several match, the longest queue name
 * wins */
static printer_t *by_name(const unsigned char *name)
{
	printer_t *best = NULL;
	size_t bestlen = 0;
	if (!name) return NULL;
	for (int i = 0; i < nprn; i++) {
		size_t n = strlen(prn[i].queue);
		if (n >= bestlen && memcmp(name, prn[i].queue, n) == 0) { best = &prn[i]; bestlen = n; }
	}
	return best;
}

/* handle check shared by the media calls */
static int reach(int h, printer_t **out)
{
	printer_t *p = by_handle(h);
	if (!p) return EP_PrinterNotExists;
	if (!p->online) return EP_PrinterOffline;
	*out = p;
	return EP_NoError;
}

static int find_media(media_t *bank, int n, uint32_t id)
{
	for (int i = 0; i < n; i++)
		if (bank[i].id == id) return i;
	return -1;
}

static int put_user_media(printer_t *p, uint32_t id, int type, const void *blob, int only_if_present)
{
	int standard;
	uint32_t size = blob_size(blob);
	if (!size || media_family(type, &standard) < 0 || standard) return EP_Parameter;
	int i = find_media(p->user, p->nuser, id);
	if (i < 0) {
		if (only_if_present) return EP_NoError;
		if (p->nuser >= MAXMEDIA) return EP_InsufficientFreeSpace;
		i = p->nuser++;
	} else {
		free_media(&p->user[i]);
	}
	p->user[i].id = id;
	p->user[i].type = type;
	p->user[i].size = size;
	p->user[i].blob = dup_blob(blob, size);
	p->changes++;
	return EP_NoError;
}

API int EP_OpenPrinter(const unsigned char *name, int openType)
{
	LOCKED;
	(void)openType;
	printer_t *p = by_name(name);
	return p ? (int)(p - prn) + 1 : EP_PrinterNotExists;
}

API int EP_ClosePrinter(int h)
{
	LOCKED;
	return by_handle(h) ? 0 : EP_PrinterNotExists;
}

static int device_list(int type, unsigned char *out, int *io_count)
{
	if (type != 1 || !io_count) return EP_Parameter;
	if (nprn == 0) { *io_count = 0; return EP_PrinterNotExists; }
	if (!out || *io_count < nprn) { *io_count = nprn; return EP_BufferSize; }
	for (int i = 0; i < nprn; i++) {
		unsigned char *d = out + i * DEVINFO_SIZE;
		memset(d, 0, DEVINFO_SIZE);
		copy_str((char *)d, 1040, prn[i].queue);
		copy_str((char *)d + 1040, 64, prn[i].series);
		d[1104] = (unsigned char)prn[i].online;
	}
	*io_count = nprn;
	return EP_NoError;
}

API int EP_GetDeviceList(int type, unsigned char *out, int *io_count)
{
	LOCKED;
	return device_list(type, out, io_count);
}

API int EP_GetDeviceListToDriverOnly(int type, unsigned char *out, int *io_count)
{
	LOCKED;
	return device_list(type, out, io_count);
}

API int EP_GetSerialNoList(unsigned char *out, int *io_count)
{
	LOCKED;
	if (!io_count) return EP_Parameter;
	int n = 0;
	for (int i = 0; i < nprn; i++) n += prn[i].online;
	if (n == 0) { *io_count = 0; return EP_PrinterNotExists; }
	if (!out || *io_count < n) { *io_count = n; return EP_BufferSize; }
	unsigned char *d = out;
	for (int i = 0; i < nprn; i++) {
		if (!prn[i].online) continue;
		memset(d, 0, SERIAL_SIZE);
		copy_str((char *)d, 1040, prn[i].queue);
		copy_str((char *)d + 1040, 64, prn[i].series);
		copy_str((char *)d + 1104, 32, prn[i].serial);
		d += SERIAL_SIZE;
	}
	*io_count = n;
	return EP_NoError;
}

API int EP_GetMediaSummary(int h, int type, int64_t *out, int *io_count)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	if (!io_count || (type != 1 && type != 2)) return EP_Parameter;
	media_t *bank = type == 1 ? p->std : p->user;
	int n = type == 1 ? p->nstd : p->nuser;
	if (n == 0) { *io_count = 0; return EP_NoError; }
	if (!out || *io_count < n) { *io_count = n; return EP_BufferSize; }
	for (int i = 0; i < n; i++) out[i] = bank[i].id;
	*io_count = n;
	return EP_NoError;
}

API int EP_GetMediaInfoID(int h, uint32_t id, int type, unsigned char *out, int *io_count)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	int standard;
	if (type % 2 == 0) type--; /* the _All variants read like the plain ones */
	if (!io_count || media_family(type, &standard) < 0) return EP_Parameter;
	media_t *bank = standard ? p->std : p->user;
	int nbank = standard ? p->nstd : p->nuser;
	int n = 0;
	for (int i = 0; i < nbank; i++)
		if (bank[i].type == type && (id == 0xFFFFFFFFu || bank[i].id == id)) n++;
	if (n == 0) { *io_count = 0; return id == 0xFFFFFFFFu ? EP_NoError : EP_NotFound; }
	if (!out || *io_count < n) { *io_count = n; return EP_BufferSize; }
	unsigned char *d = out;
	for (int i = 0; i < nbank; i++) {
		if (bank[i].type != type || (id != 0xFFFFFFFFu && bank[i].id != id)) continue;
		memcpy(d, bank[i].blob, bank[i].size);
		d += bank[i].size;
	}
	*io_count = n;
	return EP_NoError;
}

API int EP_EditMediaInfoID(int h, uint32_t id, int type, const void *blob)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	return r != EP_NoError ? r : put_user_media(p, id, type, blob, 0);
}

API int EP_UpdateMediaInfoID(int h, uint32_t id, int type, const void *blob)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	return r != EP_NoError ? r : put_user_media(p, id, type, blob, 1);
}

API int EP_EditMediaInfoToDriverOnly(const unsigned char *name, int bank, uint32_t id, int type, const void *blob)
{
	LOCKED;
	(void)bank;
	printer_t *p = by_name(name);
	return p ? put_user_media(p, id, type, blob, 0) : EP_PrinterNotExists;
}

API int EP_RemoveMediaInfoID(int h, uint32_t id)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	int i = find_media(p->user, p->nuser, id);
	if (i < 0) return EP_NotFound;
	free_media(&p->user[i]);
	memmove(&p->user[i], &p->user[i + 1], (size_t)(p->nuser - i - 1) * sizeof(media_t));
	p->nuser--;
	p->changes++;
	return EP_NoError;
}

API int EP_RemoveMediaInfoBank(int h, int bank)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	(void)bank; /* one user bank; -1 (all) and any bank number clear it */
	for (int i = 0; i < p->nuser; i++) free_media(&p->user[i]);
	p->nuser = 0;
	p->changes++;
	return EP_NoError;
}

API int EP_ClearMediaInfoCache(int h, uint32_t id)
{
	LOCKED;
	printer_t *p;
	(void)id;
	return reach(h, &p);
}

API int EP_GetStatus(int h, int type, unsigned char *out, int *io_count)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	if (!io_count) return EP_Parameter;
	if (!out || *io_count < 1) { *io_count = 1; return EP_BufferSize; }
	if (type == 1) {
		memset(out, 0, STATUS_SIZE);
		copy_str((char *)out + 268, 64, p->series);
		copy_str((char *)out + 332, 32, p->serial);
		copy_str((char *)out + 364, 48, "1.00");
	} else if (type == 100) {
		memset(out, 0, OPTION_SIZE);
	} else {
		return EP_Parameter;
	}
	*io_count = 1;
	return EP_NoError;
}

API unsigned char EP_IsMechaParamInfoRegistered(int h)
{
	LOCKED;
	printer_t *p;
	return reach(h, &p) == EP_NoError;
}

/* BOOL (4 bytes); a change stamp of 24 ASCII digits counts the changes to the user bank */
API int EP_IsMediaChanged(int h, unsigned char *out)
{
	LOCKED;
	printer_t *p;
	if (reach(h, &p) != EP_NoError || p->changes == p->acked) return 0;
	if (out) {
		char buf[32];
		snprintf(buf, sizeof buf, "%024u", p->changes);
		memcpy(out, buf, 24);
	}
	return 1;
}

API int EP_UpdateMediaChangedInfo(int h, const unsigned char *stamp)
{
	LOCKED;
	printer_t *p;
	int r = reach(h, &p);
	if (r != EP_NoError) return r;
	char buf[25] = {0};
	if (stamp) memcpy(buf, stamp, 24);
	p->acked = (unsigned)strtoul(buf, NULL, 10);
	return EP_NoError;
}

/* ---- PC side (EMXSDK.dll) ---- */

static void fill_info(const emx_t *e, unsigned char *o)
{
	char buf[300];
	memset(o, 0, EMXINFO_SIZE);
	wr32(o, e->id);
	copy_str((char *)o + 4, 32, e->series);
	copy_str((char *)o + 36, 8, "emx");
	snprintf(buf, sizeof buf, "%08X.emx", e->id);
	copy_str((char *)o + 44, 128, buf);
	snprintf(buf, sizeof buf, "%s/%08X", workdir, e->id);
	copy_str((char *)o + 172, 260, buf);
	copy_str((char *)o + 432, 16, e->stamp);
	if (e->msize >= CPB_SIZE) {
		char serial[33] = {0}, name[62] = {0};
		memcpy(serial, e->mecha + OFF_SERIAL, 32);
		memcpy(name, e->mecha + OFF_NAME, 61);
		copy_str((char *)o + 480, 1040, serial);
		copy_str((char *)o + 1584, 64, name);
	}
	o[1648] = 1;
	wr32(o + 1649, e->base);
	wr32(o + 1653, e->nprof ? rd32(e->prof) : 0);
	copy_str((char *)o + 1657, 16, e->registered);
}

/* copies a stored blob into a caller's object, keeping the caller's cbSize */
static void copy_into(unsigned char *dst, const unsigned char *src, uint32_t srcsize)
{
	uint32_t cap = blob_size(dst);
	uint32_t n = srcsize < cap ? srcsize : cap;
	if (n > 4) memcpy(dst + 4, src + 4, n - 4);
}

static int same_series(const emx_t *e, const char *series)
{
	const char *es = emx_series(series);
	return strcmp(e->series, es ? es : (series ? series : "")) == 0;
}

API int GetEMXInfo(const char *series, uint32_t id, int infoType, unsigned char *out, int *io_count)
{
	LOCKED;
	if (infoType == 0) {
		int n = 0;
		for (int i = 0; i < nemx; i++) n += same_series(&emx[i], series);
		if (!io_count) return EMX_BadArguments;
		if (n == 0) { *io_count = 0; return EMX_NoData; }
		if (!out) { *io_count = n; return EMX_OK; }
		int k = 0;
		for (int i = 0; i < nemx && k < *io_count; i++)
			if (same_series(&emx[i], series)) fill_info(&emx[i], out + (k++) * EMXINFO_SIZE);
		*io_count = k;
		return EMX_OK;
	}
	emx_t *e = find_emx(id);
	if (!e) { if (io_count) *io_count = 0; return EMX_NoData; }
	if (infoType == 1 || infoType == 100) {
		int n = infoType == 1 ? 1 : e->nprof;
		if (!io_count) return EMX_BadArguments;
		if (!out) { *io_count = n; return EMX_OK; }
		if (*io_count < n) n = *io_count;
		if (infoType == 1 && n > 0) fill_info(e, out);
		if (infoType == 100 && n > 0) memcpy(out, e->prof, (size_t)n * PROFILE_SIZE);
		*io_count = n;
		return EMX_OK;
	}
	if (infoType >= 1000 && infoType <= 1005) {
		if (infoType - 1000 != e->family || !out) return EMX_BadArguments;
		copy_into(out, e->mecha, e->msize);
		return EMX_OK;
	}
	if (infoType >= 2000 && infoType <= 2005) {
		if (infoType - 2000 != e->family || !out) return EMX_BadArguments;
		if (!e->opt) return EMX_NoData;
		copy_into(out, e->opt, e->osize);
		return EMX_OK;
	}
	return EMX_BadArguments;
}

API int GetEMXType(const char *series, uint32_t id)
{
	LOCKED;
	(void)series; /* keyed by id only */
	emx_t *e = find_emx(id);
	if (e) return e->type;
	return is_standard_id(id) ? TYPE_Genuine : TYPE_Invalid;
}

static int store(emx_t *e, int family, const char *series, const void *mecha, const void *profiles, int nprof, const void *option)
{
	uint32_t ms = blob_size(mecha), os = blob_size(option);
	if (!ms || nprof < 0 || (nprof && !profiles)) return EMX_BadArguments;
	free(e->mecha);
	e->mecha = dup_blob(mecha, ms);
	e->msize = ms;
	wr32(e->mecha + OFF_ID, e->id);
	e->family = family;
	if (series) {
		const char *es = emx_series(series);
		copy_str(e->series, sizeof e->series, es ? es : series);
	}
	free(e->prof);
	e->prof = dup_blob(profiles, (uint32_t)nprof * PROFILE_SIZE);
	e->nprof = nprof;
	if (os) {
		free(e->opt);
		e->opt = dup_blob(option, os);
		e->osize = os;
	}
	now_stamp(e->stamp);
	return EMX_OK;
}

API int CreateEMXFile(const char *series, uint32_t srcId, int createType, const void *mecha,
	const void *profiles, int nprof, const void *option, unsigned char *out_info)
{
	LOCKED;
	if (createType < 0 || createType > 5 || !blob_size(mecha)) return EMX_BadArguments;
	emx_t *src = find_emx(srcId);
	uint32_t id;
	do id = next_id++; while (find_emx(id) || is_standard_id(id));
	emx_t *e = new_emx(id);
	if (!e) return EMX_WriteFileErr;
	if (!option && src && src->opt) option = src->opt;
	int r = store(e, createType, series, mecha, profiles, nprof, option);
	if (r != EMX_OK) { free_emx(e); nemx--; return r; }
	e->type = TYPE_EMY;
	e->base = (src && src->base) ? src->base : srcId;
	now_stamp(e->registered);
	save_file(e);
	if (out_info) fill_info(e, out_info);
	return EMX_OK;
}

API int EditEMXFile(const char *series, uint32_t id, int createType, const void *mecha,
	const void *profiles, int nprof, const void *option, unsigned char *out_info)
{
	LOCKED;
	emx_t *e = find_emx(id);
	if (!e) return EMX_NotFoundEMXID;
	if (createType != e->family) return EMX_BadArguments;
	(void)series; /* the entry keeps its series */
	int r = store(e, createType, NULL, mecha, profiles, nprof, option);
	if (r == EMX_OK) save_file(e);
	if (r == EMX_OK && out_info) fill_info(e, out_info);
	return r;
}

API int RemoveEMX(const char *app, uint32_t id)
{
	LOCKED;
	(void)app;
	emx_t *e = find_emx(id);
	if (!e) return EMX_NotFound;
	drop_file(id);
	free_emx(e);
	*e = emx[nemx - 1];
	memset(&emx[nemx - 1], 0, sizeof(emx_t));
	nemx--;
	return EMX_OK;
}

/* ---- exported files ---- */

#define MAGIC "MASTUBMF"

typedef struct {
	uint32_t id, base;
	int32_t family, type;
	char series[64], stamp[16];
	unsigned char *mecha, *prof, *opt;
	uint32_t msize, nprof, osize;
} mfile_t;

static void free_mfile(mfile_t *m) { free(m->mecha); free(m->prof); free(m->opt); }

static int write_u32(FILE *f, uint32_t v) { return fwrite(&v, 4, 1, f) == 1; }

/* writes one media file; the MediaID inside the mecha blob is set to id */
static int write_mfile(const char *path, uint32_t id, int family, int type, uint32_t base, const char *series,
	const char *stamp, const void *mecha, uint32_t ms, const void *prof, int nprof, const void *opt, uint32_t os)
{
	char ser[64], stm[16];
	FILE *f = fopen(path, "wb");
	if (!f) return EMX_WriteFileErr;
	copy_str(ser, sizeof ser, series);
	copy_str(stm, sizeof stm, stamp);
	unsigned char *m = dup_blob(mecha, ms);
	wr32(m + OFF_ID, id);
	int ok = fwrite(MAGIC, 8, 1, f) == 1 && write_u32(f, 1) && write_u32(f, id)
		&& write_u32(f, (uint32_t)family) && write_u32(f, (uint32_t)type) && write_u32(f, base)
		&& fwrite(ser, 64, 1, f) == 1 && fwrite(stm, 16, 1, f) == 1
		&& write_u32(f, ms) && fwrite(m, ms, 1, f) == 1 && write_u32(f, (uint32_t)nprof)
		&& (nprof == 0 || fwrite(prof, PROFILE_SIZE, (size_t)nprof, f) == (size_t)nprof)
		&& write_u32(f, os) && (os == 0 || fwrite(opt, os, 1, f) == 1);
	free(m);
	if (fclose(f) != 0) ok = 0;
	return ok ? EMX_OK : EMX_WriteFileErr;
}

static void entry_path(uint32_t id, char *dir, size_t dircap, char *file, size_t filecap)
{
	snprintf(dir, dircap, "%s/%08X", workdir, id);
	snprintf(file, filecap, "%s/%08X.emx", dir, id);
}

/* keeps the file of a store entry in step with it */
static void save_file(const void *entry)
{
	const emx_t *e = entry;
	char dir[256], file[300];
	entry_path(e->id, dir, sizeof dir, file, sizeof file);
	mkdir(dir, 0777);
	write_mfile(file, e->id, e->family, e->type, e->base, e->series, e->stamp, e->mecha, e->msize,
		e->prof, e->nprof, e->opt, e->osize);
}

static void drop_file(uint32_t id)
{
	char dir[256], file[300];
	entry_path(id, dir, sizeof dir, file, sizeof file);
	unlink(file);
	rmdir(dir);
}

API int ExportEMXFile(const char *series, uint32_t id, int createType, const void *mecha,
	const void *profiles, int nprof, const void *option, const char *out_path)
{
	LOCKED;
	uint32_t ms = blob_size(mecha), os = blob_size(option);
	if (!ms || !out_path || nprof < 0 || (nprof && !profiles) || createType < 0 || createType > 5) return EMX_BadArguments;
	emx_t *e = find_emx(id);
	if (!e && !is_standard_id(id)) return EMX_NotFoundEMXID;
	if (e && e->opt) { option = e->opt; os = e->osize; }
	char stamp[16];
	const char *es = emx_series(series);
	if (e) copy_str(stamp, sizeof stamp, e->stamp);
	else now_stamp(stamp);
	return write_mfile(out_path, id, createType, e ? e->type : TYPE_Genuine, e ? e->base : 0,
		e ? e->series : (es ? es : series), stamp, mecha, ms, profiles, nprof, option, os);
}

/* reads a file of the format above; returns an EMXResult */
static int read_mfile(const unsigned char *path, mfile_t *m)
{
	memset(m, 0, sizeof *m);
	if (!path) return EMX_BadArguments;
	FILE *f = fopen((const char *)path, "rb");
	if (!f) return EMX_NoFile;
	char magic[8];
	uint32_t version = 0;
	int ok = fread(magic, 8, 1, f) == 1 && memcmp(magic, MAGIC, 8) == 0
		&& fread(&version, 4, 1, f) == 1 && version == 1
		&& fread(&m->id, 4, 1, f) == 1 && fread(&m->family, 4, 1, f) == 1
		&& fread(&m->type, 4, 1, f) == 1 && fread(&m->base, 4, 1, f) == 1
		&& fread(m->series, 64, 1, f) == 1 && fread(m->stamp, 16, 1, f) == 1
		&& fread(&m->msize, 4, 1, f) == 1 && m->msize >= 8 && m->msize <= MAXBLOB
		&& (m->mecha = malloc(m->msize)) && fread(m->mecha, m->msize, 1, f) == 1
		&& fread(&m->nprof, 4, 1, f) == 1 && m->nprof <= 64
		&& (m->prof = malloc(m->nprof * PROFILE_SIZE + 1))
		&& (m->nprof == 0 || fread(m->prof, PROFILE_SIZE, m->nprof, f) == m->nprof)
		&& fread(&m->osize, 4, 1, f) == 1 && m->osize <= MAXBLOB
		&& (m->osize == 0 || ((m->opt = malloc(m->osize)) && fread(m->opt, m->osize, 1, f) == 1))
		&& m->family >= 0 && m->family <= 5;
	fclose(f);
	if (!ok) { free_mfile(m); memset(m, 0, sizeof *m); return EMX_InvalidFormat; }
	m->series[63] = 0;
	m->stamp[15] = 0;
	return EMX_OK;
}

API int GetCPBCommon(const unsigned char *path, unsigned char *inout)
{
	LOCKED;
	mfile_t m;
	int r = read_mfile(path, &m);
	if (r != EMX_OK) return r;
	if (inout) copy_into(inout, m.mecha, m.msize);
	free_mfile(&m);
	return EMX_OK;
}

/* isForce arrives as a 4-byte BOOL */
API int SetEMYv2File(const unsigned char *path, unsigned char *out_info, int isForce)
{
	LOCKED;
	mfile_t m;
	int r = read_mfile(path, &m);
	if (r != EMX_OK) return r;
	emx_t *e = find_emx(m.id);
	if (e && !isForce) {
		if (out_info) fill_info(e, out_info);
		free_mfile(&m);
		return EMX_AlreadyRegistered;
	}
	e = new_emx(m.id);
	if (!e) { free_mfile(&m); return EMX_WriteFileErr; }
	e->family = m.family;
	copy_str(e->series, sizeof e->series, m.series);
	e->type = m.type;
	e->base = m.base;
	e->mecha = m.mecha;
	e->msize = m.msize;
	e->prof = m.prof;
	e->nprof = (int)m.nprof;
	e->opt = m.opt;
	e->osize = m.osize;
	copy_str(e->stamp, sizeof e->stamp, m.stamp[0] ? m.stamp : "");
	if (!e->stamp[0]) now_stamp(e->stamp);
	now_stamp(e->registered);
	save_file(e);
	if (out_info) fill_info(e, out_info);
	return EMX_OK;
}

/* "original" files are those of the media makers, not user copies */
API unsigned char ChkOrgType(const unsigned char *path)
{
	LOCKED;
	mfile_t m;
	if (read_mfile(path, &m) != EMX_OK) return 0;
	free_mfile(&m);
	return m.type != TYPE_EMY && m.type != TYPE_EMYv2;
}

API unsigned char ChkDuplicateMedia(const unsigned char *path)
{
	LOCKED;
	mfile_t m;
	if (read_mfile(path, &m) != EMX_OK) return 0;
	free_mfile(&m);
	return find_emx(m.id) != NULL;
}

API unsigned char ChkDistributableICC(const unsigned char *path)
{
	LOCKED;
	(void)path;
	return 1;
}

API uint32_t GetBaseID(const unsigned char *path)
{
	LOCKED;
	mfile_t m;
	if (read_mfile(path, &m) != EMX_OK) return 0;
	free_mfile(&m);
	return m.base;
}

/* size-then-fill for a byte string: NULL buffer -> OK and the length with the terminator */
static int give_text(const char *text, unsigned char *out, int *io_len)
{
	int n = (int)strlen(text) + 1;
	if (!io_len) return EMX_BadArguments;
	if (!out) { *io_len = n; return EMX_OK; }
	if (*io_len < n) { *io_len = n; return EMX_BadArguments; }
	memcpy(out, text, (size_t)n);
	*io_len = n;
	return EMX_OK;
}

API int GetEMXSeriesName(const unsigned char *model, unsigned char *out, int *io_len)
{
	LOCKED;
	const char *es = emx_series((const char *)model);
	return es ? give_text(es, out, io_len) : EMX_NotFound;
}

API int GetMMSWorkingPath(unsigned char *out, int *io_len)
{
	LOCKED;
	return give_text(workdir[0] ? workdir : "/tmp", out, io_len);
}

/* ---- wininet.dll ---- */

API int InternetGetConnectedState(int *flags, int reserved)
{
	(void)reserved;
	if (flags) *flags = 0x02; /* INTERNET_CONNECTION_LAN */
	return 1;
}
