/*
 * Stand-in for the native SOEM library that soemLib imports (".\lib.dll"). It drives no network
 * adapter: the slaves on the "bus" are read from the plain text file named by the environment
 * variable ALMETRA_BUS, in the format that ../bus.h describes.
 * ec_slavet below is written field by field from soemLib's C# declaration with the same widths
 * and default alignment, so that it has the size (320) and offsets (name at 276) Mono gives it.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include "../bus.h"

#define EC_MAXSLAVE_DATA 32

#pragma pack(push, 1)
typedef struct
{
    uint16_t StartAddr;
    uint16_t SMlength;
    uint32_t SMflags;
} ec_smt;

typedef struct
{
    uint32_t LogStart;
    uint16_t LogLength;
    uint8_t LogStartbit;
    uint8_t LogEndbit;
    uint16_t PhysStart;
    uint8_t PhysStartBit;
    uint8_t FMMUtype;
    uint8_t FMMUactive;
    uint8_t unused1;
    uint16_t unused2;
} ec_fmmut;
#pragma pack(pop)

typedef struct
{
    uint16_t state;
    uint16_t ALstatuscode;
    uint16_t configadr;
    uint16_t aliasadr;
    uint32_t eep_man;
    uint32_t eep_id;
    uint32_t eep_rev;
    uint16_t Itype;
    uint16_t Dtype;
    uint16_t Obits;
    uint32_t Obytes;
    void *outputs;
    uint8_t Ostartbit;
    uint16_t Ibits;
    uint32_t Ibytes;
    void *inputs;
    uint8_t Istartbit;
    ec_smt SM[8];
    uint8_t SMtype[8];
    ec_fmmut FMMU[4];
    uint8_t FMMU0func;
    uint8_t FMMU1func;
    uint8_t FMMU2func;
    uint8_t FMMU3func;
    uint16_t mbx_l;
    uint16_t mbx_wo;
    uint16_t mbx_rl;
    uint16_t mbx_ro;
    uint16_t mbx_proto;
    uint8_t mbx_cnt;
    uint8_t hasdc;
    uint8_t ptype;
    uint8_t topology;
    uint8_t activeports;
    uint8_t consumedports;
    uint16_t parent;
    uint8_t parentport;
    uint8_t entryport;
    int32_t DCrtA;
    int32_t DCrtB;
    int32_t DCrtC;
    int32_t DCrtD;
    int32_t pdelay;
    uint16_t DCnext;
    uint16_t DCprevious;
    int32_t DCcycle;
    int32_t DCshift;
    uint8_t DCactive;
    uint16_t configindex;
    uint16_t SIIindex;
    uint8_t eep_8byte;
    uint8_t eep_pdi;
    uint8_t CoEdetails;
    uint8_t FoEdetails;
    uint8_t EoEdetails;
    uint8_t SoEdetails;
    int16_t Ebuscurrent;
    uint8_t blockLRW;
    uint8_t group;
    uint8_t FMMUunused;
    uint8_t islost;
    int32_t xxx;
    char name[41];
} ec_slavet;

_Static_assert(sizeof(ec_slavet) == 320, "ec_slavet must be 320 bytes");
_Static_assert(__builtin_offsetof(ec_slavet, name) == 276, "name must be at 276");

/* Only the leading fields are used; the rest of the context is never touched. */
typedef struct
{
    void *port;
    void *slavelist;
    int *slavecount;
} ecx_contextt;

/* Fills list (at most max entries) from the bus file and returns how many slaves it holds. */
static int read_bus(ec_slavet *list, int max)
{
    bus_slave bus[EC_MAXSLAVE_DATA];
    int count = bus_read(bus, EC_MAXSLAVE_DATA);
    int i, j;

    for (i = 0; list != NULL && i < count && i < max; i++)
    {
        ec_slavet *s = &list[i];
        unsigned long *v = bus[i].v;

        memset(s, 0, sizeof(*s));
        s->eep_man = v[BUS_MAN];
        s->eep_id = v[BUS_ID];
        s->eep_rev = v[BUS_REV];
        strncpy(s->name, bus[i].name, sizeof(s->name) - 1);
        s->Itype = v[BUS_ITYPE];
        for (j = 0; j < 4; j++)
        {
            s->SM[j].StartAddr = v[BUS_SM0 + 3 * j];
            s->SM[j].SMlength = v[BUS_SM0 + 3 * j + 1];
            s->SM[j].SMflags = v[BUS_SM0 + 3 * j + 2];
        }
        s->FMMU0func = v[BUS_FMMU0];
        s->FMMU1func = v[BUS_FMMU0 + 1];
        s->FMMU2func = v[BUS_FMMU0 + 2];
        s->FMMU3func = v[BUS_FMMU0 + 3];
        s->mbx_l = v[BUS_MBX_L];
        s->mbx_wo = v[BUS_MBX_WO];
        s->mbx_rl = v[BUS_MBX_RL];
        s->mbx_ro = v[BUS_MBX_RO];
        s->mbx_proto = v[BUS_MBX_PROTO];
        s->hasdc = v[BUS_HASDC];
        s->blockLRW = v[BUS_BLOCKLRW];
        s->parent = v[BUS_PARENT];
        s->activeports = v[BUS_ACTIVEPORTS];
        s->configadr = 0x1001 + i;
        s->state = 1;
    }
    return count;
}

void ec_test(void)
{
    printf("SOEM stand-in: %d slave(s) on the bus file\n", read_bus(NULL, 0));
}

int ec_init(const char *ifname)
{
    return ifname != NULL && ifname[0] != '\0' ? 1 : 0;
}

int ec_config_init(int usetable)
{
    return read_bus(NULL, 0);
}

int ecx_config_init(ecx_contextt *context, int usetable)
{
    int count = read_bus(NULL, 0);

    if (context != NULL && context->slavecount != NULL)
        *context->slavecount = count;
    return count;
}

int ec_config_init_data(int *data, int usetable, ec_slavet *s1, ec_slavet *s2, ec_slavet *s3, ec_slavet *s4,
                        ec_slavet *s5, ec_slavet *s6, ec_slavet *s7, ec_slavet *s8, ec_slavet *s9, ec_slavet *s10,
                        ec_slavet *s11, ec_slavet *s12, ec_slavet *s13, ec_slavet *s14, ec_slavet *s15, ec_slavet *s16,
                        ec_slavet *s17, ec_slavet *s18, ec_slavet *s19, ec_slavet *s20, ec_slavet *s21, ec_slavet *s22,
                        ec_slavet *s23, ec_slavet *s24, ec_slavet *s25, ec_slavet *s26, ec_slavet *s27, ec_slavet *s28,
                        ec_slavet *s29, ec_slavet *s30, ec_slavet *s31, ec_slavet *s32)
{
    ec_slavet *out[EC_MAXSLAVE_DATA] = { s1, s2, s3, s4, s5, s6, s7, s8, s9, s10, s11, s12, s13, s14, s15, s16,
                                         s17, s18, s19, s20, s21, s22, s23, s24, s25, s26, s27, s28, s29, s30, s31, s32 };
    ec_slavet list[EC_MAXSLAVE_DATA];
    int found = read_bus(list, EC_MAXSLAVE_DATA);
    int i, n = data != NULL && *data < found ? *data : found;

    if (n > EC_MAXSLAVE_DATA)
        n = EC_MAXSLAVE_DATA;
    for (i = 0; i < n; i++)
        if (out[i] != NULL)
            *out[i] = list[i];
    if (data != NULL)
        *data = n;
    return n;
}
