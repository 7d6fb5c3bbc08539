/*
 * Stand-in for the ECM master driver EcmValmeToDrv.dll (EtherCAT master hardware on an SPI bus)
 * that VALMETOLib binds. It drives no hardware: it keeps the little state that makes each call
 * mean something, on a bus of slaves read from the same plain slave file as the SOEM stand-in
 * (ALMETRA_BUS, see ../bus.h). Slaves and drive table entries are numbered from 0.
 * Results: 1 for success and 0 for failure; the FIFO exchanges answer XF_SUCCESS, XF_ERR_FIFO_FULL
 * or XF_ERR_PDO_EX below. ECM_EcatEepromReq writes a word for OP 1 and reads one otherwise.
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include "../bus.h"

#define PKG_DATA_DEFAULT_SIZE 992
#define MAX_SLAVES 32
#define MAX_OBJECTS 64
#define MAX_PDO_MAP_IMG 3
#define MAX_PDO_OBJ_IMG 8
#define MAX_DRIVES 32
#define STATE_MASK 0x6f
#define XF_SUCCESS 1
#define XF_ERR_FIFO_FULL -2
#define XF_ERR_PDO_EX -3

typedef struct
{
    uint8_t u8BitSize;
    uint8_t u8SubIdx;
    uint16_t u16Idx;
} OBJ_ENTRY_T;

typedef struct
{
    uint8_t slave;
    uint8_t PDOCnt;
    uint16_t SmaIdx;
    uint16_t MapIdx[MAX_PDO_MAP_IMG];
    uint16_t ObjsCnt[MAX_PDO_MAP_IMG];
    OBJ_ENTRY_T Table[MAX_PDO_MAP_IMG][MAX_PDO_OBJ_IMG];
} PDO_CONFIG_HEAD;

_Static_assert(sizeof(PDO_CONFIG_HEAD) == 112, "PDO_CONFIG_HEAD must be 112 bytes");

typedef struct
{
    uint16_t index;
    uint8_t subIndex;
    uint8_t bytes[4];
} sdo_object;

typedef struct
{
    bus_slave bus;
    uint8_t state;
    int objectCount;
    sdo_object objects[MAX_OBJECTS];
    int eepromUsed[256];
    uint16_t eeprom[256];
    PDO_CONFIG_HEAD pdo[4];
} slave_t;

typedef struct
{
    int used;
    uint8_t slave;
    uint8_t state;
} drive_t;

static int devType;
static int sysOpen;
static int libOpen;
static uint16_t dataSize;
static int slaveCount = -1;
static slave_t slaves[MAX_SLAVES];
static drive_t drives[MAX_DRIVES];
static uint64_t eepromResult;
static int eepromReady;
static int fifoInit, fifoEnabled;
static uint8_t txFifoCnt, rxFifoCnt;
static uint8_t lastOutputs[PKG_DATA_DEFAULT_SIZE];
static int haveOutputs;

int XF_SetDevType(int nType)
{
    devType = nType;
    return 1;
}

int XF_GetDevType(void)
{
    return devType;
}

int32_t UserSys_Init(uint32_t u32SpiFreq)
{
    sysOpen = u32SpiFreq > 0;
    return sysOpen;
}

void UserSys_Close(void)
{
    sysOpen = libOpen = fifoInit = fifoEnabled = haveOutputs = eepromReady = 0;
    slaveCount = -1;
}

uint8_t ECM_InitLibrary(uint16_t *pu16SpiDataSize)
{
    if (!sysOpen)
        return 0;
    if (*pu16SpiDataSize == 0 || *pu16SpiDataSize > PKG_DATA_DEFAULT_SIZE)
        *pu16SpiDataSize = PKG_DATA_DEFAULT_SIZE;
    dataSize = *pu16SpiDataSize;
    libOpen = 1;
    return 1;
}

static slave_t *slave_at(int slave)
{
    return libOpen && slave >= 0 && slave < slaveCount ? &slaves[slave] : NULL;
}

static sdo_object *find_object(slave_t *s, uint16_t index, uint8_t subIndex)
{
    int i;

    for (i = 0; i < s->objectCount; i++)
        if (s->objects[i].index == index && s->objects[i].subIndex == subIndex)
            return &s->objects[i];
    return NULL;
}

static uint32_t object_value(slave_t *s, uint16_t index, uint8_t subIndex)
{
    sdo_object *o = find_object(s, index, subIndex);

    return o == NULL ? 0 : o->bytes[0] | o->bytes[1] << 8 | o->bytes[2] << 16 | (uint32_t)o->bytes[3] << 24;
}

/* The PDO configuration of each sync manager from the slave's objects: the PDOs assigned in
   0x1C10 + sm, and the entries mapped in each of them (index << 16 | subindex << 8 | bit size). */
static void set_up_pdo_config(int slave)
{
    slave_t *s = &slaves[slave];
    int sm, m, e;

    for (sm = 0; sm < 4; sm++)
    {
        PDO_CONFIG_HEAD *h = &s->pdo[sm];
        uint16_t assign = 0x1C10 + sm;

        memset(h, 0, sizeof(*h));
        h->slave = slave;
        h->SmaIdx = sm;
        h->PDOCnt = object_value(s, assign, 0);
        if (h->PDOCnt > MAX_PDO_MAP_IMG)
            h->PDOCnt = MAX_PDO_MAP_IMG;
        for (m = 0; m < h->PDOCnt; m++)
        {
            h->MapIdx[m] = object_value(s, assign, m + 1);
            h->ObjsCnt[m] = object_value(s, h->MapIdx[m], 0);
            if (h->ObjsCnt[m] > MAX_PDO_OBJ_IMG)
                h->ObjsCnt[m] = MAX_PDO_OBJ_IMG;
            for (e = 0; e < h->ObjsCnt[m]; e++)
            {
                uint32_t entry = object_value(s, h->MapIdx[m], e + 1);
                h->Table[m][e].u16Idx = entry >> 16;
                h->Table[m][e].u8SubIdx = entry >> 8;
                h->Table[m][e].u8BitSize = entry;
            }
        }
    }
}

int32_t ECM_EcatInit(uint16_t DCActCode, uint32_t CycTime)
{
    bus_slave bus[MAX_SLAVES];
    int i;

    if (!libOpen)
        return 0;
    slaveCount = bus_read(bus, MAX_SLAVES);
    if (slaveCount > MAX_SLAVES)
        slaveCount = MAX_SLAVES;
    memset(slaves, 0, sizeof(slaves));
    memset(drives, 0, sizeof(drives));
    for (i = 0; i < slaveCount; i++)
    {
        slaves[i].bus = bus[i];
        slaves[i].state = 2;
        set_up_pdo_config(i);
    }
    return 1;
}

int32_t ECM_EcatReconfig(void)
{
    int i;

    if (!libOpen || slaveCount < 0)
        return 0;
    for (i = 0; i < slaveCount; i++)
        set_up_pdo_config(i);
    return 1;
}

int8_t ECM_EcatSlvCntGet(void)
{
    return libOpen ? slaveCount : -1;
}

int32_t ECM_SlaveInfoGet(uint8_t slave, uint8_t info, uint32_t *pBuf)
{
    slave_t *s = slave_at(slave);

    if (s == NULL)
        return 0;
    switch (info)
    {
    case 0: *pBuf = s->bus.v[BUS_MAN]; break;
    case 1: *pBuf = s->bus.v[BUS_ID]; break;
    case 2: *pBuf = s->bus.v[BUS_REV]; break;
    case 3: case 14: case 15: return 0; /* name, outputs and inputs are not numbers */
    case 4: *pBuf = 0x1001 + slave; break;
    case 6: *pBuf = s->state; break;
    case 10: *pBuf = s->bus.v[BUS_HASDC]; break;
    case 18: *pBuf = s->bus.v[BUS_ITYPE]; break;
    case 37: *pBuf = s->bus.v[BUS_BLOCKLRW]; break;
    case 40: *pBuf = s->bus.v[BUS_MBX_PROTO]; break;
    default:
        if (info > 40)
            return 0;
        *pBuf = 0;
        break;
    }
    return 1;
}

int32_t ECM_EcatStateGet(uint8_t slave, uint8_t *pu8State)
{
    slave_t *s = slave_at(slave);

    if (s == NULL)
        return 0;
    *pu8State = s->state;
    return 1;
}

int32_t ECM_StateCheck(uint8_t slave, uint8_t expectState, int32_t timeOutMS)
{
    slave_t *s = slave_at(slave);

    if (s == NULL)
        return 0;
    s->state = expectState;
    return 1;
}

int32_t ECM_EcatSdoWrite(uint8_t Slave, uint16_t Index, uint8_t SubIndex, uint16_t size, int32_t Timeout, const uint8_t *Data)
{
    slave_t *s = slave_at(Slave);
    sdo_object *o;

    if (s == NULL || size == 0 || size > 4)
        return 0;
    o = find_object(s, Index, SubIndex);
    if (o == NULL)
    {
        if (s->objectCount == MAX_OBJECTS)
            return 0;
        o = &s->objects[s->objectCount++];
        o->index = Index;
        o->subIndex = SubIndex;
    }
    memset(o->bytes, 0, 4);
    memcpy(o->bytes, Data, size);
    return 1;
}

int32_t ECM_EcatSdoRead(uint8_t Slave, uint16_t Index, uint8_t SubIndex, uint16_t size, int32_t Timeout, uint8_t *Data)
{
    slave_t *s = slave_at(Slave);
    sdo_object *o = s == NULL ? NULL : find_object(s, Index, SubIndex);

    if (o == NULL || size == 0 || size > 4)
        return 0;
    memcpy(Data, o->bytes, size);
    return 1;
}

int32_t ECM_EcatEepromReq(uint16_t OP, uint16_t slave, uint16_t eeproma, uint16_t data, uint32_t timeout)
{
    slave_t *s = slave_at(slave);

    eepromReady = 0;
    if (s == NULL || eeproma >= 256)
        return 0;
    if (OP == 1)
    {
        s->eeprom[eeproma] = data;
        s->eepromUsed[eeproma] = 1;
        return 1;
    }
    if (!s->eepromUsed[eeproma])
        return 0;
    eepromResult = s->eeprom[eeproma];
    eepromReady = 1;
    return 1;
}

int32_t ECM_EcatEepromGet(uint64_t *pu64Data)
{
    if (!eepromReady)
        return 0;
    *pu64Data = eepromResult;
    return 1;
}

int32_t ECM_InitFIFO(void)
{
    if (!libOpen)
        return 0;
    fifoInit = 1;
    txFifoCnt = rxFifoCnt = 0;
    haveOutputs = 0;
    return 1;
}

int32_t ECM_EnableFIFO(uint8_t enable)
{
    if (!fifoInit)
        return 0;
    fifoEnabled = enable != 0;
    return 1;
}

int32_t ECM_ClearFIFO(uint8_t TxRx)
{
    int pairs = haveOutputs;

    if (!fifoInit)
        return 0;
    if (TxRx & 0x03)
        haveOutputs = 0;
    return pairs;
}

int32_t ECM_SetTxFIFOCnt(uint8_t u8TxCnt)
{
    txFifoCnt = u8TxCnt;
    return fifoInit;
}

int32_t ECM_SetRxFIFOCnt(uint8_t u8RxCnt)
{
    rxFifoCnt = u8RxCnt;
    return fifoInit;
}

int32_t ECM_GetTxFIFOCnt(uint8_t *pu8Cnt)
{
    *pu8Cnt = txFifoCnt;
    return fifoInit;
}

int32_t ECM_GetRxFIFOCnt(uint8_t *pu8Cnt)
{
    *pu8Cnt = rxFifoCnt;
    return fifoInit;
}

int32_t ECM_FifoRxPdoSizeGet(void)
{
    return haveOutputs;
}

int32_t ECM_FifoTxPdoSizeGet(void)
{
    return 0;
}

int ECM_EcatPdoFifoIsFull(uint8_t u8FifoThreshold)
{
    return haveOutputs > u8FifoThreshold;
}

/* One cycle: the outputs of the previous cycle come back as inputs, and these outputs are kept
   for the next one. Returns 0 when there was no previous cycle. */
static int exchange(const uint8_t *outputs, uint8_t *inputs, int size, int read, int write)
{
    int had = haveOutputs;

    if (size > dataSize)
        size = dataSize;
    if (read && had)
        memcpy(inputs, lastOutputs, size);
    if (write)
    {
        memcpy(lastOutputs, outputs, size);
        haveOutputs = 1;
    }
    return had;
}

uint8_t ECM_EcatPdoDataExchange(uint8_t u8OP, const uint8_t *pRxData, uint8_t *pTxData, uint16_t *pu16DataSize)
{
    if (!libOpen || u8OP < 5 || u8OP > 7)
        return 0;
    if (*pu16DataSize > dataSize)
        *pu16DataSize = dataSize;
    exchange(pRxData, pTxData, *pu16DataSize, u8OP & 2, u8OP & 1);
    return 1;
}

int ECM_EcatPdoFifoDataExchange(uint8_t u8FifoThreshold, const uint8_t *pRxData, uint8_t *pTxData, uint16_t u16DataSize,
                                uint8_t *pRxPDOFifoCnt, uint8_t *CrcErrCnt, uint8_t *WkcErrCnt)
{
    int had;

    if (!fifoEnabled)
        return 0;
    if (haveOutputs > u8FifoThreshold)
        return XF_ERR_FIFO_FULL;
    had = exchange(pRxData, pTxData, u16DataSize, 1, 1);
    *pRxPDOFifoCnt = haveOutputs;
    *CrcErrCnt = 0;
    *WkcErrCnt = 0;
    return had ? XF_SUCCESS : XF_ERR_PDO_EX;
}

int ECM_EcatPdoFifoDataExchangeAdv(uint8_t u8Op, uint8_t u8Cnt, const uint8_t *pRxData, uint8_t *pTxData, uint16_t u16DataSize,
                                   uint8_t *pu8RxPdoFifoCnt, uint8_t *CrcErrCnt, uint8_t *WkcErrCnt, uint8_t *IsSlvAlive)
{
    int had;

    if (!fifoEnabled || u8Op < 5 || u8Op > 7)
        return 0;
    had = exchange(pRxData, pTxData, u16DataSize, u8Op & 2, u8Op & 1);
    *pu8RxPdoFifoCnt = haveOutputs;
    *CrcErrCnt = 0;
    *WkcErrCnt = 0;
    *IsSlvAlive = 0;
    return had ? XF_SUCCESS : XF_ERR_PDO_EX;
}

int32_t ECM_Drv402SM_AdvConfig(uint8_t TblIdx, uint8_t SlvIdx, uint8_t ContrlWordOffset, uint8_t StateWordOffset)
{
    if (TblIdx >= MAX_DRIVES || slave_at(SlvIdx) == NULL)
        return 0;
    drives[TblIdx].used = 1;
    drives[TblIdx].slave = SlvIdx;
    drives[TblIdx].state = 0x40;
    return 1;
}

int32_t ECM_Drv402SM_StateSet(uint8_t TblIdx, uint8_t State)
{
    if (TblIdx >= MAX_DRIVES || !drives[TblIdx].used)
        return 0;
    drives[TblIdx].state = State;
    return 1;
}

int32_t ECM_Drv402SM_StateGet(uint8_t TblIdx, uint8_t *pState)
{
    if (TblIdx >= MAX_DRIVES || !drives[TblIdx].used)
        return 0;
    *pState = drives[TblIdx].state;
    return 1;
}

int32_t ECM_Drv402SM_StateCheck(uint8_t TblIdx, uint8_t ExceptState, int32_t TimeOutMS)
{
    if (TblIdx >= MAX_DRIVES || !drives[TblIdx].used)
        return 0;
    return (drives[TblIdx].state & STATE_MASK) == (ExceptState & STATE_MASK);
}

int32_t ECM_GetPDOConfig(int32_t Slave, int32_t SmaIdx, PDO_CONFIG_HEAD *pPdoConfigBuf)
{
    if (slave_at(Slave) == NULL || SmaIdx < 0 || SmaIdx > 3)
        return 0;
    *pPdoConfigBuf = slaves[Slave].pdo[SmaIdx];
    return 1;
}

int32_t ECM_ShowPDOConfig(int32_t Slave, int32_t SmaIdx)
{
    PDO_CONFIG_HEAD h;
    int m, e;

    if (!ECM_GetPDOConfig(Slave, SmaIdx, &h))
        return 0;
    printf("slave %d, sm %d: %d PDO(s)\n", h.slave, h.SmaIdx, h.PDOCnt);
    for (m = 0; m < h.PDOCnt; m++)
    {
        printf("  PDO 0x%04X: %d object(s)\n", h.MapIdx[m], h.ObjsCnt[m]);
        for (e = 0; e < h.ObjsCnt[m]; e++)
            printf("    0x%04X:%02X, %d bit(s)\n", h.Table[m][e].u16Idx, h.Table[m][e].u8SubIdx, h.Table[m][e].u8BitSize);
    }
    return 1;
}
