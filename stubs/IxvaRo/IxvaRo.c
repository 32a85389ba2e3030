/*
 * Stand-in of the native IxvaRo library: the account server, the dolls and the phone's WiFi, which
 * can't be had here. Every function the app calls through IxvaRoLibAPI does its work for real on a
 * "world file": plain text, one record a line, fields separated by tabs ("-" for an empty field),
 * at the path in IXVARO_WORLD (default ixvaro-world.txt in the working folder, begun as a copy of
 * the sample world.txt when it does not exist). It is read on every call and written after every
 * change, under one mutex, so a person can change the world while the app runs. Records:
 *   phone     NETWORK PREVIOUS            the access point the phone is joined to, and the one before
 *   signedin  EMAIL                       the signed-in account ("-" when signed out)
 *   ap        SSID SECURITY RSSI          an access point near the phone and the dolls
 *   doll      MAC SSID CONNECTIONMODE ACCOUNT TOYID WIFIFW FW SSID0 PASSWORD0 ... SSID3 PASSWORD3
 *   account   EMAIL PASSWORD CONSENTED MAILSSENT
 *   toy       ACCOUNT ID CONFIGURED NICKNAME SETTINGS
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MAX_STRING 1024
#define FIELD 128
#define MAX_RECORDS 64
#define SLOTS 4

typedef struct { char ssid[FIELD], security[FIELD]; int rssi; } AccessPoint;
typedef struct {
	char mac[FIELD], ssid[FIELD];
	int connectionMode;
	char account[FIELD], toy[FIELD], wifiFirmware[FIELD], firmware[FIELD];
	char slotSsid[SLOTS][FIELD], slotPassword[SLOTS][FIELD];
} Doll;
typedef struct { char email[FIELD], password[FIELD]; int consented, mailsSent; } Account;
typedef struct { char account[FIELD], id[FIELD]; int configured; char nickname[FIELD], settings[MAX_STRING]; } Toy;

static struct {
	char network[FIELD], previous[FIELD], signedIn[FIELD];
	AccessPoint aps[MAX_RECORDS]; int apCount;
	Doll dolls[MAX_RECORDS]; int dollCount;
	Account accounts[MAX_RECORDS]; int accountCount;
	Toy toys[MAX_RECORDS]; int toyCount;
} w;

typedef void (*AddToyCallback)(void *obj, const char *id, const char *nickname);
typedef void (*AddNetworkCallback)(void *obj, const char *ssid, const char *security, int rssi);
typedef void (*AddWiFiSettingsCallback)(void *obj, const char *ssid, const char *password, unsigned int id);
typedef void (*UnitySendMessageFunction)(const char *objectName, const char *method, const char *message);

static pthread_mutex_t mutex = PTHREAD_MUTEX_INITIALIZER;
static UnitySendMessageFunction unitySendMessage;

static void set(char *dest, size_t size, const char *text)
{
	snprintf(dest, size, "%s", text ? text : "");
}
#define SET(dest, text) set(dest, sizeof(dest), text)

static const char *worldPath(void)
{
	const char *path = getenv("IXVARO_WORLD");
	return path && *path ? path : "ixvaro-world.txt";
}

/* A new world starts as a copy of the sample that the build puts beside this library. */
static void copySample(const char *path)
{
	Dl_info info;
	char sample[4096];
	if (!dladdr((void *)copySample, &info)) return;
	SET(sample, info.dli_fname);
	char *folder = dirname(sample);
	char samplePath[4096 + 32];
	snprintf(samplePath, sizeof samplePath, "%s/IxvaRo-world.txt", folder);
	FILE *in = fopen(samplePath, "r"), *out = in ? fopen(path, "w") : NULL;
	char buffer[4096];
	size_t n;
	while (out && (n = fread(buffer, 1, sizeof buffer, in)) > 0) fwrite(buffer, 1, n, out);
	if (in) fclose(in);
	if (out) fclose(out);
}

static void load(void)
{
	memset(&w, 0, sizeof w);
	const char *path = worldPath();
	if (access(path, F_OK) != 0) copySample(path);
	FILE *file = fopen(path, "r");
	if (!file) return;
	char line[8192];
	while (fgets(line, sizeof line, file)) {
		char *f[20];
		int count = 0;
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '#' || line[0] == 0) continue;
		for (char *p = line; count < 20; ) {
			f[count++] = p;
			char *tab = strchr(p, '\t');
			if (!tab) break;
			*tab = 0;
			p = tab + 1;
		}
		for (int i = 0; i < count; i++) if (strcmp(f[i], "-") == 0) f[i] = "";
		for (int i = count; i < 20; i++) f[i] = "";
		if (strcmp(f[0], "phone") == 0) {
			SET(w.network, f[1]);
			SET(w.previous, f[2]);
		} else if (strcmp(f[0], "signedin") == 0) {
			SET(w.signedIn, f[1]);
		} else if (strcmp(f[0], "ap") == 0 && w.apCount < MAX_RECORDS) {
			AccessPoint *ap = &w.aps[w.apCount++];
			SET(ap->ssid, f[1]);
			SET(ap->security, f[2]);
			ap->rssi = atoi(f[3]);
		} else if (strcmp(f[0], "doll") == 0 && w.dollCount < MAX_RECORDS) {
			Doll *d = &w.dolls[w.dollCount++];
			SET(d->mac, f[1]);
			SET(d->ssid, f[2]);
			d->connectionMode = atoi(f[3]);
			SET(d->account, f[4]);
			SET(d->toy, f[5]);
			SET(d->wifiFirmware, f[6]);
			SET(d->firmware, f[7]);
			for (int s = 0; s < SLOTS; s++) {
				SET(d->slotSsid[s], f[8 + 2 * s]);
				SET(d->slotPassword[s], f[9 + 2 * s]);
			}
		} else if (strcmp(f[0], "account") == 0 && w.accountCount < MAX_RECORDS) {
			Account *a = &w.accounts[w.accountCount++];
			SET(a->email, f[1]);
			SET(a->password, f[2]);
			a->consented = atoi(f[3]);
			a->mailsSent = atoi(f[4]);
		} else if (strcmp(f[0], "toy") == 0 && w.toyCount < MAX_RECORDS) {
			Toy *t = &w.toys[w.toyCount++];
			SET(t->account, f[1]);
			SET(t->id, f[2]);
			t->configured = atoi(f[3]);
			SET(t->nickname, f[4]);
			SET(t->settings, f[5]);
		}
	}
	fclose(file);
}

static const char *out(const char *text)
{
	return text[0] ? text : "-";
}

/* Written to a new file that then takes the world's name, so a reader never sees half of it. */
static void save(void)
{
	char temporary[4096];
	snprintf(temporary, sizeof temporary, "%s.tmp", worldPath());
	FILE *file = fopen(temporary, "w");
	if (!file) return;
	fprintf(file, "# IxvaRo world: one record a line, fields separated by tabs, - for an empty field.\n");
	fprintf(file, "phone\t%s\t%s\n", out(w.network), out(w.previous));
	fprintf(file, "signedin\t%s\n", out(w.signedIn));
	for (int i = 0; i < w.apCount; i++)
		fprintf(file, "ap\t%s\t%s\t%d\n", out(w.aps[i].ssid), out(w.aps[i].security), w.aps[i].rssi);
	for (int i = 0; i < w.dollCount; i++) {
		Doll *d = &w.dolls[i];
		fprintf(file, "doll\t%s\t%s\t%d\t%s\t%s\t%s\t%s", out(d->mac), out(d->ssid), d->connectionMode,
			out(d->account), out(d->toy), out(d->wifiFirmware), out(d->firmware));
		for (int s = 0; s < SLOTS; s++) fprintf(file, "\t%s\t%s", out(d->slotSsid[s]), out(d->slotPassword[s]));
		fprintf(file, "\n");
	}
	for (int i = 0; i < w.accountCount; i++)
		fprintf(file, "account\t%s\t%s\t%d\t%d\n", out(w.accounts[i].email), out(w.accounts[i].password),
			w.accounts[i].consented, w.accounts[i].mailsSent);
	for (int i = 0; i < w.toyCount; i++)
		fprintf(file, "toy\t%s\t%s\t%d\t%s\t%s\n", out(w.toys[i].account), out(w.toys[i].id), w.toys[i].configured,
			out(w.toys[i].nickname), out(w.toys[i].settings));
	fclose(file);
	rename(temporary, worldPath());
}

static void begin(void)
{
	pthread_mutex_lock(&mutex);
	load();
}

static int end(int changed, int result)
{
	if (changed) save();
	pthread_mutex_unlock(&mutex);
	return result;
}

static Doll *dollOnNetwork(const char *ssid)
{
	for (int i = 0; i < w.dollCount; i++)
		if (ssid && ssid[0] && strcmp(w.dolls[i].ssid, ssid) == 0) return &w.dolls[i];
	return NULL;
}

/* The doll the phone is joined to, in connection mode. */
static Doll *connectedDoll(void)
{
	Doll *d = dollOnNetwork(w.network);
	return d && d->connectionMode ? d : NULL;
}

/* Online when joined to an access point that is not a doll's. */
static int online(void)
{
	return w.network[0] && !dollOnNetwork(w.network);
}

static Account *findAccount(const char *email)
{
	for (int i = 0; i < w.accountCount; i++)
		if (email && strcmp(w.accounts[i].email, email) == 0) return &w.accounts[i];
	return NULL;
}

static Account *signedIn(void)
{
	return w.signedIn[0] ? findAccount(w.signedIn) : NULL;
}

static int ownToy(const Toy *t)
{
	return strcmp(t->account, w.signedIn) == 0;
}

/* One of the signed-in account's toys. */
static Toy *findToy(const char *id)
{
	for (int i = 0; i < w.toyCount; i++)
		if (id && strcmp(w.toys[i].id, id) == 0 && ownToy(&w.toys[i])) return &w.toys[i];
	return NULL;
}

static int idInUse(const char *id)
{
	for (int i = 0; i < w.toyCount; i++) if (strcmp(w.toys[i].id, id) == 0) return 1;
	for (int i = 0; i < w.dollCount; i++) if (strcmp(w.dolls[i].toy, id) == 0) return 1;
	return 0;
}

static void newToyId(char *dest, size_t size)
{
	static int seeded;
	if (!seeded) {
		srand((unsigned)time(NULL) ^ (unsigned)getpid());
		seeded = 1;
	}
	do snprintf(dest, size, "%04x%04x-%04x", rand() & 0xffff, rand() & 0xffff, rand() & 0xffff);
	while (idInUse(dest));
}

int GetMaxStringLength(void) { return MAX_STRING; }

void SetUnitySendMessage(UnitySendMessageFunction function) { unitySendMessage = function; }

void Initialize(void)
{
	begin();
	end(0, 0);
}

int GetNetworkStatus(void)
{
	begin();
	return end(0, online() ? 3 : 1);
}

int CreateAccount(const char *email, const char *password)
{
	begin();
	if (!online()) return end(0, 5);
	if (findAccount(email)) return end(0, 2);
	if (w.accountCount >= MAX_RECORDS) return end(0, 6);
	Account *a = &w.accounts[w.accountCount++];
	SET(a->email, email);
	SET(a->password, password);
	SET(w.signedIn, email);
	return end(1, 0);
}

int LoginAccount(const char *email, const char *password)
{
	begin();
	Account *a = online() ? findAccount(email) : NULL;
	if (!a || strcmp(a->password, password ? password : "") != 0) return end(0, 0);
	SET(w.signedIn, email);
	return end(1, 1);
}

int IsLoggedIn(void)
{
	begin();
	return end(0, w.signedIn[0] != 0);
}

void GetCurrentAccountId(char *dest)
{
	begin();
	set(dest, MAX_STRING, w.signedIn);
	end(0, 0);
}

void Logout(void)
{
	begin();
	w.signedIn[0] = 0;
	end(1, 0);
}

int CurrentAccountConsented(void)
{
	begin();
	Account *a = online() ? signedIn() : NULL;
	return end(0, a && a->consented);
}

void SendConsentRequiredEmail(int always)
{
	begin();
	Account *a = online() ? signedIn() : NULL;
	int send = a && (always || a->mailsSent == 0);
	if (send) {
		a->mailsSent++;
		fprintf(stderr, "IxvaRo: consent e-mail sent to %s\n", a->email);
	}
	end(send, 0);
}

int AccountHasConfiguredToys(void)
{
	begin();
	int found = 0;
	for (int i = 0; i < w.toyCount; i++)
		if (w.toys[i].configured && ownToy(&w.toys[i])) found = 1;
	return end(0, found && online());
}

int AccountCreateToy(char *id, char *nickname)
{
	begin();
	if (!online() || !signedIn() || w.toyCount >= MAX_RECORDS) return end(0, 0);
	int own = 0;
	for (int i = 0; i < w.toyCount; i++) own += ownToy(&w.toys[i]);
	char newId[FIELD];
	newToyId(newId, sizeof newId);
	Toy *t = &w.toys[w.toyCount++];
	memset(t, 0, sizeof *t);
	SET(t->account, w.signedIn);
	SET(t->id, newId);
	snprintf(t->nickname, sizeof t->nickname, "Doll %d", own + 1);
	set(id, MAX_STRING, t->id);
	set(nickname, MAX_STRING, t->nickname);
	return end(1, 1);
}

int AccountRenameToy(const char *id, const char *nickname)
{
	begin();
	Toy *t = online() ? findToy(id) : NULL;
	if (t) SET(t->nickname, nickname);
	return end(t != NULL, t != NULL);
}

int AccountRemoveToy(const char *id)
{
	begin();
	Toy *t = online() ? findToy(id) : NULL;
	if (!t) return end(0, 0);
	*t = w.toys[--w.toyCount];
	return end(1, 1);
}

void UpdateToyList(void *obj, AddToyCallback callback)
{
	begin();
	int up = online();
	for (int i = 0; up && i < w.toyCount; i++)
		if (w.toys[i].configured && ownToy(&w.toys[i])) callback(obj, w.toys[i].id, w.toys[i].nickname);
	end(0, 0);
}

int SetConversationSettings(const char *id, const char *settings)
{
	begin();
	Toy *t = online() ? findToy(id) : NULL;
	if (t) SET(t->settings, settings);
	return end(t != NULL, t != NULL);
}

/* The stored string with one ':' after it; the caller drops the last character. */
int GetConversationSettings(const char *id, char *dest)
{
	begin();
	Toy *t = online() ? findToy(id) : NULL;
	char text[MAX_STRING + 1] = "";
	if (t && t->settings[0]) snprintf(text, sizeof text, "%s:", t->settings);
	set(dest, MAX_STRING, text);
	return end(0, t != NULL);
}

void SendScreenEnterStatistic(const char *screen)
{
	fprintf(stderr, "IxvaRo: statistic: entered %s\n", screen);
}

void SendDisplayDialogStatistic(const char *screen, const char *dialog)
{
	fprintf(stderr, "IxvaRo: statistic: %s showed \"%s\"\n", screen, dialog);
}

void GetToyMacAddress(char *dest)
{
	begin();
	Doll *d = connectedDoll();
	set(dest, MAX_STRING, d ? d->mac : "");
	end(0, 0);
}

void GetToyVersionString(char *dest)
{
	begin();
	Doll *d = connectedDoll();
	char text[MAX_STRING] = "";
	if (d) snprintf(text, sizeof text, "{\"wififw_ver\":\"%s\",\"fw_ver\":\"%s\"}", d->wifiFirmware, d->firmware);
	set(dest, MAX_STRING, text);
	end(0, 0);
}

void GetToyInfoString(char *dest)
{
	begin();
	Doll *d = connectedDoll();
	char text[MAX_STRING] = "";
	if (d) {
		int n = snprintf(text, sizeof text, "mac=%s ssid=%s account=%s toy=%s wififw=%s fw=%s", d->mac, d->ssid,
			d->account, d->toy, d->wifiFirmware, d->firmware);
		for (int s = 0; s < SLOTS && n < (int)sizeof text; s++)
			n += snprintf(text + n, sizeof text - n, " wifi%d=%s", s, d->slotSsid[s]);
	}
	set(dest, MAX_STRING, text);
	end(0, 0);
}

int GetAccountInformationOnToy(char *account, char *toy)
{
	begin();
	Doll *d = connectedDoll();
	set(account, MAX_STRING, d ? d->account : "");
	set(toy, MAX_STRING, d ? d->toy : "");
	return end(0, d != NULL);
}

/* Writes the signed-in account and the toy id onto the doll, and marks that toy configured. */
int SetAccountInformationOnToy(const char *id)
{
	begin();
	Doll *d = connectedDoll();
	Toy *t = findToy(id);
	if (!d || !t) return end(0, 0);
	SET(d->account, w.signedIn);
	SET(d->toy, id);
	t->configured = 1;
	return end(1, 1);
}

/* Factory use: writes what it is given; an empty toy id is generated. */
int SetAllAccountInformationOnToy(const char *accountStateUUID, const char *id, const char *locale)
{
	begin();
	Doll *d = connectedDoll();
	if (!d) return end(0, 0);
	SET(d->account, accountStateUUID);
	char newId[FIELD];
	newToyId(newId, sizeof newId);
	SET(d->toy, id && id[0] ? id : newId);
	return end(1, 1);
}

int AddWifiSetting(unsigned int id, const char *ssid, const char *password)
{
	begin();
	Doll *d = connectedDoll();
	if (!d || id >= SLOTS) return end(0, 0);
	SET(d->slotSsid[id], ssid);
	SET(d->slotPassword[id], password);
	return end(1, 1);
}

int RemoveWifiSetting(unsigned int id)
{
	begin();
	Doll *d = connectedDoll();
	if (!d || id >= SLOTS) return end(0, 0);
	d->slotSsid[id][0] = 0;
	d->slotPassword[id][0] = 0;
	return end(1, 1);
}

int SendWiFiSettingsWhenConnected(void *obj, AddWiFiSettingsCallback callback)
{
	begin();
	Doll *d = connectedDoll();
	for (unsigned int s = 0; d && s < SLOTS; s++)
		if (d->slotSsid[s][0]) callback(obj, d->slotSsid[s], d->slotPassword[s], s);
	return end(0, d != NULL);
}

int SendNetworksWhenConnected(void *obj, AddNetworkCallback callback)
{
	begin();
	Doll *d = connectedDoll();
	for (int i = 0; d && i < w.apCount; i++) callback(obj, w.aps[i].ssid, w.aps[i].security, w.aps[i].rssi);
	return end(0, d != NULL);
}

int ExitConfigurationMode(void)
{
	begin();
	Doll *d = connectedDoll();
	if (d) d->connectionMode = 0;
	return end(d != NULL, d != NULL);
}

/* One AddToyWiFiNetworkAndroid message per access point the phone sees, then the completion. */
int GetAPListAndroid(void)
{
	begin();
	if (!unitySendMessage) return end(0, 0);
	for (int i = 0; i < w.apCount; i++) unitySendMessage("MasterController", "AddToyWiFiNetworkAndroid", w.aps[i].ssid);
	for (int i = 0; i < w.dollCount; i++)
		if (w.dolls[i].connectionMode) unitySendMessage("MasterController", "AddToyWiFiNetworkAndroid", w.dolls[i].ssid);
	unitySendMessage("MasterController", "AddToyWiFiNetworkAndroidCompleted", "");
	return end(0, 1);
}

int ConnectToAPFromAndroid(const char *ssid)
{
	begin();
	Doll *d = dollOnNetwork(ssid);
	if (!d || !d->connectionMode) return end(0, 0);
	if (!dollOnNetwork(w.network)) SET(w.previous, w.network);
	SET(w.network, ssid);
	if (unitySendMessage) unitySendMessage("MasterController", "EstablishedAPConnection", ssid);
	return end(1, 1);
}

int DisconnectFromToyAndroid(void)
{
	begin();
	if (!dollOnNetwork(w.network)) return end(0, 0);
	SET(w.network, w.previous);
	return end(1, 1);
}
