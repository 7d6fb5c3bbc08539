/*
 * Part of the stand-ins for the bus (see soem/soem.c and ecm/ecm.c): reads the plain text file
 * named by the environment variable ALMETRA_BUS, one line per slave, blank lines and lines
 * starting with '#' skipped:
 *
 *   eep_man eep_id eep_rev name Itype
 *   SM0start SM0length SM0flags ... SM3start SM3length SM3flags
 *   FMMU0func FMMU1func FMMU2func FMMU3func
 *   mbx_l mbx_wo mbx_rl mbx_ro mbx_proto hasdc blockLRW parent activeports
 *
 * (all on one line, separated by blanks; numbers in decimal or 0x hex, the name without blanks).
 */
#ifndef BUS_H
#define BUS_H

enum
{
    BUS_MAN, BUS_ID, BUS_REV, BUS_ITYPE, BUS_SM0, BUS_FMMU0 = BUS_SM0 + 12,
    BUS_MBX_L = BUS_FMMU0 + 4, BUS_MBX_WO, BUS_MBX_RL, BUS_MBX_RO, BUS_MBX_PROTO, BUS_HASDC,
    BUS_BLOCKLRW, BUS_PARENT, BUS_ACTIVEPORTS, BUS_FIELDS
};

typedef struct
{
    unsigned long v[BUS_FIELDS];
    char name[64];
} bus_slave;

/* Reads the bus file into list (at most max entries) and returns how many slaves it holds. */
int bus_read(bus_slave *list, int max);

#endif
