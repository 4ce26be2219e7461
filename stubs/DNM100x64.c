/* Stand-in for DNM100x64.dll, the DNM-100 board's driver: one board (0) in memory, on a network
   of the echo slaves that DNM100_SLAVES lists (MAC:in:out,...). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint8_t mac, type; uint16_t in, out, epr; } row_t;
static row_t list[320];  /* the scan list: EEPROM, as are master and baud */
static int n, active, attr_count;
static uint8_t master, baud, in_area[512], out_area[512];
static uint8_t on[64], found[64], state[64];  /* by MAC; state: 0 stopped, 1 running, 2 paused */
static uint16_t slave_in[64], slave_out[64];
static struct { uint32_t status; uint16_t len; uint8_t data[64]; } resp[64];  /* by MAC */
static struct { uint64_t key; uint16_t len; uint8_t value[64]; } attrs[64];

/* an export: uint32_t DNM100_name(uint8_t b, ...) */
#define CALL(name, ...) uint32_t DNM100_##name(uint8_t b, ##__VA_ARGS__)
/* the checks on board b, MAC m, connection type t, area bytes */
#define BOARD() if (b) return 10003; if (!active) return 1000;
#define MAC(m) BOARD() if ((m) > 63) return 1050;
#define DEV(m) MAC(m) if (!find(m, 0)) return 1058;
#define TYPE(t) if ((t) < 1 || (t) > 4) return 1052;
#define AREA(at, len) BOARD() if ((at) + (len) > 512) return 10025;
#define CONN(m, t) DEV(m) TYPE(t) row_t *r = find(m, t); if (!r) return 1100 + (t);

static row_t *find(uint8_t m, uint8_t t)
{
    for (row_t *r = list; r < list + n; r++)
        if (r->mac == m && r->type == t) return r;
    return 0;
}

/* where row end's input (or output) starts */
static int offset(row_t *end, int output)
{
    int s = 0;
    for (row_t *r = list; r < end; r++) s += output ? r->out : r->in;
    return s;
}

CALL(GetBoardInf, uint32_t *vid, uint32_t *did, uint32_t *svid, uint32_t *sdid, uint32_t *saux, uint32_t *irq)
{
    if (b) return 10003;
    *vid = *did = *svid = *sdid = 0x100; *saux = 0; *irq = 11;
    return 0;
}

uint32_t DNM100_TotalDNM100Board(uint8_t *total, uint8_t *ids) { *total = 1; ids[0] = 0; return 0; }
uint32_t DNM100_GetDLLVersion(void) { return 0x100; }

CALL(ActiveBoard)
{
    unsigned m, i, o;
    if (b) return 10003;
    memset(on, 0, 64);
    for (char *s = getenv("DNM100_SLAVES"); s && sscanf(s, "%u:%u:%u", &m, &i, &o) == 3; s = strchr(s, ','), s = s ? s + 1 : 0)
        if (m < 64) { on[m] = 1; slave_in[m] = i; slave_out[m] = o; }
    active = 1;
    return 0;
}

CALL(StopAllDevice) { BOARD() memset(state, 0, 64); return 0; }
CALL(ResetFirmware) { return DNM100_StopAllDevice(b); }
CALL(CloseBoard) { BOARD() DNM100_StopAllDevice(b); active = 0; return 0; }
CALL(GetFirmwareVersion) { BOARD() return 0x230; }
CALL(GetMasterMACID) { BOARD() return master; }
CALL(SetMasterMACID, uint8_t m) { MAC(m) master = m; return 0; }
CALL(GetBaudRate) { BOARD() return baud; }
CALL(SetBaudRate, uint8_t rate) { BOARD() if (rate > 2) return 1051; baud = rate; return 0; }
CALL(GetMasterStatus) { BOARD() return 0; }

/* the scan list */
static uint32_t add(uint8_t m, uint8_t t, uint16_t i, uint16_t o, uint16_t epr) { list[n++] = (row_t){ m, t, i, o, epr }; return 0; }
static void del(row_t *r) { memmove(r, r + 1, (list + --n - r) * sizeof *r); }

CALL(AddDevice, uint8_t m, uint16_t epr)
{
    MAC(m)
    if (m == master) return 1053;
    return find(m, 0) ? 1057 : add(m, 0, 0, 0, epr);
}

CALL(AddIOConnection, uint8_t m, uint8_t t, uint16_t i, uint16_t o, uint16_t epr)
{
    DEV(m) TYPE(t)
    if (find(m, t)) return 1104 + t;
    if (offset(list + n, 0) + i > 512 || offset(list + n, 1) + o > 512) return 1059;
    return add(m, t, i, o, epr);
}

CALL(RemoveIOConnection, uint8_t m, uint8_t t) { CONN(m, t) del(r); return 0; }

CALL(RemoveDevice, uint8_t m)
{
    DEV(m)
    for (row_t *r = list + n; r-- > list;)
        if (r->mac == m) del(r);
    state[m] = 0;
    return 0;
}

CALL(ClearAllConfig) { BOARD() n = 0; return DNM100_StopAllDevice(b); }

/* the rows of MAC m, or all rows when m < 0 */
static uint32_t rows(int m, uint16_t *count, uint8_t *macs, uint8_t *t, uint16_t *i, uint16_t *o, uint16_t *epr)
{
    *count = 0;
    for (row_t *r = list; r < list + n; r++)
        if (m < 0 || r->mac == m)
        {
            if (macs) macs[*count] = r->mac;
            t[*count] = r->type; i[*count] = r->in; o[*count] = r->out; epr[(*count)++] = r->epr;
        }
    return 0;
}

CALL(GetDeviceInfoFromScanList, uint8_t m, uint16_t *count, uint8_t *t, uint16_t *i, uint16_t *o, uint16_t *epr) { DEV(m) return rows(m, count, 0, t, i, o, epr); }

CALL(GetScanList, uint16_t *count, uint8_t *macs, uint8_t *t, uint16_t *i, uint16_t *o, uint16_t *epr) { BOARD() return rows(-1, count, macs, t, i, o, epr); }

CALL(ImportEEPROM, uint16_t count, uint8_t *macs, uint8_t *t, uint16_t *i, uint16_t *o, uint16_t *epr)
{
    uint32_t e = DNM100_ClearAllConfig(b);
    for (int k = 0; !e && k < count; k++)
        e = t[k] ? DNM100_AddIOConnection(b, macs[k], t[k], i[k], o[k], epr[k]) : DNM100_AddDevice(b, macs[k], epr[k]);
    return e;
}

/* the devices */
CALL(StartDevice, uint8_t m) { DEV(m) state[m] = 1; return 0; }
CALL(StopDevice, uint8_t m) { DEV(m) state[m] = 0; return 0; }
CALL(PauseIOConnection, uint8_t m) { DEV(m) if (state[m]) state[m] = 2; return 0; }
CALL(ResumeIOConnection, uint8_t m) { DEV(m) if (state[m]) state[m] = 1; return 0; }
CALL(DisableKeepAliveMsg, uint8_t m) { DEV(m) return 0; }
CALL(GetSlaveStatus, uint8_t m) { DEV(m) return !on[m] || !state[m] ? 1150 : state[m] == 2 ? 1109 : 0; }

CALL(StartAllDevice)
{
    BOARD()
    for (row_t *r = list; r < list + n; r++) state[r->mac] = 1;
    return 0;
}

/* searching, done at once */
CALL(SearchSpecificDevice, uint16_t count, uint8_t *macs)
{
    BOARD()
    memset(found, 0, 64);
    for (int k = 0; k < count; k++)
    {
        if (macs[k] > 63) return 1050;
        found[macs[k]] = on[macs[k]];
    }
    return 0;
}

CALL(SearchAllDevices) { BOARD() memcpy(found, on, 64); return 0; }
CALL(IsSearchOK) { BOARD() return 0; }

CALL(GetSearchedDevices, uint16_t *count, uint8_t *macs, uint8_t *t, uint16_t *i, uint16_t *o)
{
    BOARD()
    *count = 0;
    for (int m = 0; m < 64; m++)
        if (found[m]) { macs[*count] = m; t[*count] = 1; i[*count] = slave_in[m]; o[(*count)++] = slave_out[m]; }
    return 0;
}

/* I/O data: running devices' inputs become their last outputs, cut or zero-padded */
static void echo(void)
{
    for (row_t *r = list; r < list + n; r++)
        if (r->type && !DNM100_GetSlaveStatus(0, r->mac))
        {
            uint8_t *i = in_area + offset(r, 0);
            memset(i, 0, r->in);
            memcpy(i, out_area + offset(r, 1), r->in < r->out ? r->in : r->out);
        }
}

CALL(WriteOutputData, uint8_t m, uint8_t t, uint16_t len, uint8_t *data)
{
    CONN(m, t)
    if (len != r->out) return 1153;
    memcpy(out_area + offset(r, 1), data, len);
    return 0;
}

CALL(ReadbackOutputData, uint8_t m, uint8_t t, uint16_t *len, uint8_t *data) { CONN(m, t) memcpy(data, out_area + offset(r, 1), *len = r->out); return 0; }
CALL(ReadInputData, uint8_t m, uint8_t t, uint16_t *len, uint8_t *data) { CONN(m, t) echo(); memcpy(data, in_area + offset(r, 0), *len = r->in); return 0; }

CALL(ReadInputArea, uint16_t at, uint16_t len, uint8_t *data) { AREA(at, len) echo(); memcpy(data, in_area + at, len); return 0; }
CALL(WriteOutputArea, uint16_t at, uint16_t len, uint8_t *data) { AREA(at, len) memcpy(out_area + at, data, len); return 0; }
CALL(ReadbackOutputArea, uint16_t at, uint16_t len, uint8_t *data) { AREA(at, len) memcpy(data, out_area + at, len); return 0; }

/* explicit messages: the slave's answer (data: attribute ID, value) */
static uint32_t request(uint8_t m, uint8_t service, uint16_t c, uint16_t i, uint16_t len, uint8_t *data)
{
    if (!on[m]) return 1150;
    if (!len) return 1152;
    uint64_t key = (uint64_t)m << 40 | (uint64_t)c << 24 | i << 8 | data[0];
    int k = 0;
    while (k < attr_count && attrs[k].key != key) k++;
    if (service == 0x0E && k < attr_count)
    {
        memcpy(resp[m].data, attrs[k].value, resp[m].len = attrs[k].len);
        return 0;
    }
    if (service != 0x10 || len > 65 || k == 64) return 1152;
    if (k == attr_count) attrs[attr_count++].key = key;
    memcpy(attrs[k].value, data + 1, attrs[k].len = len - 1);
    return 0;
}

CALL(SendExplicitMSG_W, uint8_t m, uint8_t service, uint16_t c, uint16_t i, uint16_t len, uint8_t *data)
{
    DEV(m)
    resp[m].len = 0;
    resp[m].status = request(m, service, c, i, len, data);
    return 0;
}

CALL(SendExplicitMSG, uint8_t m, uint8_t service, uint8_t c, uint8_t i, uint16_t len, uint8_t *data) { return DNM100_SendExplicitMSG_W(b, m, service, c, i, len, data); }

CALL(IsExplicitMSGRespOK, uint8_t m) { DEV(m) return resp[m].status; }

CALL(GetExplicitMSGRespValue, uint8_t m, uint16_t *len, uint8_t *data) { DEV(m) memcpy(data, resp[m].data, *len = resp[m].len); return resp[m].status; }

/* attributes: Get_ and Set_Attribute_Single */
CALL(GetAttributeW, uint8_t m, uint16_t c, uint16_t i, uint8_t id)
{
    return DNM100_SendExplicitMSG_W(b, m, 0x0E, c, i, 1, &id);
}

CALL(SetAttributeW, uint8_t m, uint16_t c, uint16_t i, uint8_t id, uint16_t len, uint8_t *data)
{
    uint8_t request[66] = { id };
    if (len > 65) len = 65;
    memcpy(request + 1, data, len);
    return DNM100_SendExplicitMSG_W(b, m, 0x10, c, i, len + 1, request);
}

CALL(GetAttribute, uint8_t m, uint8_t c, uint8_t i, uint8_t id) { return DNM100_GetAttributeW(b, m, c, i, id); }
CALL(SetAttribute, uint8_t m, uint8_t c, uint8_t i, uint8_t id, uint16_t len, uint8_t *data) { return DNM100_SetAttributeW(b, m, c, i, id, len, data); }
CALL(IsGetAttributeOK, uint8_t m) { return DNM100_IsExplicitMSGRespOK(b, m); }
CALL(IsSetAttributeOK, uint8_t m) { return DNM100_IsExplicitMSGRespOK(b, m); }
CALL(GetAttributeValue, uint8_t m, uint16_t *len, uint8_t *data) { return DNM100_GetExplicitMSGRespValue(b, m, len, data); }
