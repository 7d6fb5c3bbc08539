using System;
using System.Runtime.InteropServices;

namespace AlmeTra
{
   /// <summary>
   /// All imports here use Cdecl, so the caller cleans the stack. Declaring any of them with
   /// another convention corrupts the stack after the call.
   /// </summary>
   class VALMETOLib
    {
        internal const string dllFilePath = @"EcmValmeToDrv.dll";

        #region The State of soem Library
        /// <summary>
        /// State values are individual bits for INIT, PRE_OP, SAFE_OP and OP (1, 2, 4, 8), so OP is
        /// 8, not 5. BOOT is 3, which overlaps the bits of INIT and PRE_OP, so test it by equality
        /// rather than by bit mask.
        /// </summary>
        public const byte EC_STATE_NONE = 0;
        public const byte EC_STATE_INIT = 1;
        public const byte EC_STATE_PRE_OP = 2;
        public const byte EC_STATE_BOOT = 3;
        public const byte EC_STATE_SAFE_OP = 4;
        public const byte EC_STATE_OPERATIONAL = 8;
        #endregion

        #region The consts of XF_Lib Library
        /// <summary>
        /// This is the same 992-byte upper bound stated for the PDO exchange buffers below. Buffers
        /// passed to the exchange calls should be at least this large when the full size is used.
        /// </summary>
        public const int PKG_DATA_DEFAULT_SIZE = 992;
        /// <summary>
        /// These are bit flags that can be ORed for ECM_ClearFIFO. For example, ECM_FIFO_WR |
        /// ECM_FIFO_RD = 0x03 clears both FIFOs in one call.
        /// </summary>
        public const byte ECM_FIFO_WR = 0x01;
        public const byte ECM_FIFO_RD = 0x02;
        public const byte ECM_FIFO_WR_DIR = 0x04;
        public const byte ECM_FIFO_RD_DIR = 0x08;
        #endregion


        /// <summary>
        /// Values are numbered implicitly from 0 and are sent to native code as a byte. Inserting
        /// or reordering a member renumbers every member after it. For reference, name is 3, islost
        /// is 16, and mbx_proto is 40.
        /// </summary>
        public enum ECM_SLV_INFO : byte
        {
            vid = 0,
            pid,
            rev,
            name,
            configadr,
            aliasadr,
            state,
            ALstatuscode,
            Obytes,
            Ibytes,
            hasdc,
            DCcycle,
            DCshift,
            DCactive,
            outputs,
            inputs,
            islost,
 
            /// <summary>
            /// The gaps in this list are blank lines only and do not skip any numbers; eep_8byte
            /// follows islost as 17.
            /// </summary>
            eep_8byte,
        
            Itype,
            Dtype,
            Obits,
            Ostartbit,
            Ibits,
            Istartbit,
            ptype,
            topology,
            pdelay,
            DCnext,
            DCprevious,
 
            configindex,
            SIIindex,
            
            eep_pdi,
 
            CoEdetails,
            FoEdetails,
            EoEdetails,
            SoEdetails,
            Ebuscurrent,
            blockLRW,
            group,
            FMMUunused,
            mbx_proto,
        }

        #region DPM410Lib.CS
        /// <summary>
        /// Configures the IO-Expander faardware type, i.g. XFUE1 or XFUE2.
        /// </summary>
        /// <param name="nType">IO0to3 = 1，IO0to5out=2. </param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "XF_SetDevType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int XF_SetDevType(int nType);


        /// <summary>
        /// Returns the IO-Expander type that has been configured with XF_SetDevType function.
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "XF_GetDevType", CallingConvention = CallingConvention.Cdecl)]
        public static extern int XF_GetDevType();

        /// <summary>
        /// Initial SPI system　最大超出980(1050_-70) bytes  对应 992 128.55us
        /// </summary>
        /// <param name="u32SpiFreq"> SPI 通讯速率  default: 18000000, Max：25000000 Hz </param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "UserSys_Init", CallingConvention = CallingConvention.Cdecl)] 
        public static extern Int32 UserSys_Init(System.UInt32 u32SpiFreq);


        /// <summary>
        /// Close SPI system
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "UserSys_Close", CallingConvention = CallingConvention.Cdecl)] 
        public static extern void UserSys_Close();


        /// <summary>
        /// Request to initialize EtherCAT Master Code.
        /// </summary>
        /// <param name="pu16SpiDataSize"></param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_InitLibrary", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte ECM_InitLibrary(ref ushort pu16SpiDataSize);

        /// <summary>
        /// EtherCAT initialize程式
        /// </summary>
        /// <param name="DCActCode">从站SYNC同步信号，0：不使能SYNC汓号，非0：使能对应的Sync信号。BIT8对应Sync0，BIT9对应Sync1</param>
        /// <param name="CycTime">从站SYNC信号周期</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatInit(System.UInt16 DCActCode, System.UInt32 CycTime);

        /// <summary>
        /// Request to Reconfig EtherCAT Slave, you must initialize EtherCAT before call this function
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatReconfig", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatReconfig();


        /// <summary>
        /// Get information of slaves.
        /// </summary>
        /// <param name="slave">slave No.</param>
        /// <param name="info">Request type for get</param>
        /// <param name="pBuf">Pointer to data(string type pointer)</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_SlaveInfoGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_SlaveInfoGet(byte slave, ECM_SLV_INFO info, ref uint pBuf);

        /// <summary>
        /// Request to get amount of EtherCAT slave
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSlvCntGet", CallingConvention = CallingConvention.Cdecl)]    
        public static extern SByte ECM_EcatSlvCntGet();

        /// <summary>
        /// Request to clear FIFO
        /// </summary>
        /// <param name="TxRx">ECM_FIFO_WR:0x01  Write FIFO. 0x02 Read FIFO. 0x04 Write DIR. 0x08 Read DIR.</param>
        /// <returns>count of FIFO paire</returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_ClearFIFO", CallingConvention = CallingConvention.Cdecl)]        
        public static extern Int32 ECM_ClearFIFO(byte TxRx);


        /// <summary>
        /// Request to Enable FIFO
        /// </summary>
        /// <param name="enable"> 0 : Disable  非0 ：Enable</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EnableFIFO", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EnableFIFO(byte enable);


        /// <summary>
        /// Request to initialize FIFO
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_InitFIFO", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_InitFIFO();


        /// <summary>
        /// Request to Get the RX PDO size in FIFO　　(从FIFO中的PDO数量，每次PDO交换前后都要拿出来判断，&lt; FIFO_SIZE)
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_FifoRxPdoSizeGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_FifoRxPdoSizeGet();

        /// <summary>
        /// Request to Get the TX PDO size in FIFO  (&lt; FIFO_SIZE)
        /// </summary>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_FifoTxPdoSizeGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_FifoTxPdoSizeGet();

        /// <summary>
        /// Request to set the Tx FIFO Count
        /// </summary>
        /// <param name="u8TxCnt">数据量</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_SetTxFIFOCnt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_SetTxFIFOCnt(byte u8TxCnt);

        /// <summary>
        /// Request to set the Rx FIFO count
        /// </summary>
        /// <param name="u8RxCnt"></param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_SetRxFIFOCnt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_SetRxFIFOCnt(byte u8RxCnt);

        /// <summary>
        /// Request to get count of Tx FIFO
        /// </summary>
        /// <param name="pu8Cnt"></param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_GetTxFIFOCnt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_GetTxFIFOCnt(ref byte pu8Cnt);

        /// <summary>
        /// Request to get count of Rx FIFO
        /// </summary>
        /// <param name="pu8Cnt"></param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_GetRxFIFOCnt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_GetRxFIFOCnt(ref byte pu8Cnt);

        /// <summary>
        /// Request to check slave state, if the state isn't what you want to get, system will retry it after "DELAY_TIME_MS"
        /// </summary>
        /// <param name="slave">target slave number</param>
        /// <param name="expectState">check state</param>
        /// <param name="timeOutMS">Time out value (In millisecond)</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_StateCheck", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_StateCheck(byte slave, byte expectState, Int32 timeOutMS);

        /// <summary>
        /// Request to get ESM(EtherCAT State Machine) state
        /// </summary>
        /// <param name="slave">About slave number</param>
        /// <param name="pu8State">
        /// Value of pointer include state
        ///  EC_STATE_INIT:  EC_STATE_NONE=0x00; EC_STATE_INIT=0x01; EC_STATE_PRE_OP=0x02; EC_STATE_BOOT=0x03; EC_STATE_SAFE_OP=0x04; EC_STATE_OPERATIONAL=0x08  
        /// </param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatStateGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatStateGet(byte slave, ref byte pu8State);

        /// <summary>
        /// Initial and configures drive state machine for CIA402 mode
        /// </summary>
        /// <param name="TblIdx">索引表index，指示本驱动器从站IO对应在目标索引表的位置，从0开始</param>
        /// <param name="SlvIdx">Indicate which Slave you want to configurate. NO.start at zero.</param>
        /// <param name="ContrlWordOffset">Offset of control work in PDO map的PDO数据，配置FMMU设备映射地址</param>
        /// <param name="StateWordOffset">Offset of state work in state的PDO数据，配置FMMU设备映射地址</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_Drv402SM_AdvConfig", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_Drv402SM_AdvConfig( byte TblIdx, byte SlvIdx, byte ContrlWordOffset, byte StateWordOffset);

        /// <summary>
        /// Request to set target state
        /// </summary>
        /// <param name="TblIdx">Indicate port index of IO Map. Start from zero</param>
        /// <param name="State">Target state</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_Drv402SM_StateSet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_Drv402SM_StateSet(byte TblIdx, CIA402_SW State);

        /// <summary>
        /// Request to read current target state of EtherCAT Master Drive State Machine
        /// </summary>
        /// <param name="TblIdx">Indicate port index of IO Map. Start from zero</param>
        /// <param name="pState">Pointer of State</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_Drv402SM_StateGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_Drv402SM_StateGet(byte TblIdx, ref CIA402_SW pState);

        /// <summary>
        /// Request to check the state, if the state isn't what you want to get, system will retry it after "DELAY_TIME_MS"
        /// </summary>
        /// <param name="TblIdx">Indicate port index of IO Map. Start from zero</param>
        /// <param name="ExceptState">* expectState : * NOTREADYTOSWITCHON=0, SWITCHEDONDISABLED=64, READYTOSWITCHON=33, SWITCHEDON=35, OPERATIONENABLED=39,FAULTREACTIONACTIVE=15, FAULT=8,QUICKSTOPACTIVE=7 </param>
        /// <param name="TimeOutMS">Time out value (In millisecond)</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_Drv402SM_StateCheck", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_Drv402SM_StateCheck( byte TblIdx, CIA402_SW ExceptState, Int32 TimeOutMS);

        /// <summary>
        /// Request to PDO Data Exchange without FIFO.
        /// </summary>
        /// <param name="u8OP">Operation Type, 0: Write Only, 1: Read only, 2 Read/Write</param>
        /// <param name="pRxData">PDO size is according to PDO mapping list. 最大992bytes（包括DPM小段中的所有信息 ）. </param>
        /// <param name="pTxData">PDO size is according to PDO mapping list. 最大992bytes（包括DPM小段中的所有信息 ）. </param>
        /// <param name="pu16DataSize"> PDO size, align to 16 bit : [0 ~ 992]. </param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatPdoDataExchange", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte ECM_EcatPdoDataExchange(ECM_PDO u8OP, ref byte pRxData, ref byte pTxData, ref ushort pu16DataSize);


        /// <summary>
        /// RW_OP (0x07) equals WR_OP | RD_OP (0x05 | 0x06), so the write and read bits combine.
        /// These are the byte values actually sent to native code.
        /// </summary>
        public enum ECM_PDO : byte
        {
            WR_OP = 0x05,
            RD_OP = 0x06,
            RW_OP = 0x07
        } 

        /// <summary>
        /// Request to exchange PDO data
        /// </summary>
        /// <param name="u8FifoThreshold">Apply the threshold to control the FIFO behavior. when the amount of PDO pairs of FIFO FIFO > u8FifoThreshold, the FIFO will be operated as Full status.</param>
        /// <param name="pRxData">PDO size is according to PDO mapping list</param>
        /// <param name="pTxData">PDO size is according to PDO mapping list</param>
        /// <param name="u16DataSize">PDO size, align to 16 bit</param>
        /// <param name="pRxPDOFifoCnt">
        /// * [Return Value] Status
        /// * XF_SUCCESS: Exchange data successfully
        /// * XF_ERR_FIFO_FULL: Cannot get data before write data. 
        /// * XF_ERR_PDO_EX: NO data exchange. It could be mean PDO cycle hasn't changed or PDO FIFO is NULL.
        /// </param>
        /// <param name="CrcErrCnt">Amount of CRC error.  (可能没有)</param>
        /// <param name="WkcErrCnt">Amount of WKC error. (丢包???)</param>
        /// <returns>
        /// XF_SUCCESS
        /// XF_ERR_FIFO_FULL
        /// XF_ERR_PDO_EX
        /// </returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatPdoFifoDataExchange", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ECM_EcatPdoFifoDataExchange(byte u8FifoThreshold, ref byte pRxData, ref byte pTxData, ushort u16DataSize, ref byte pRxPDOFifoCnt, ref byte CrcErrCnt, ref byte WkcErrCnt);


        /// <summary>
        /// Advance version of ECM_EcatPdoFifoDataExchange, to avoid a specific slave error(for example LED indicator) affect entire operation.
        /// </summary>
        /// <param name="u8Op"></param>
        /// <param name="u8Cnt"></param>
        /// <param name="pRxData"></param>
        /// <param name="pTxData"></param>
        /// <param name="u16DataSize"></param>
        /// <param name="pu8RxPdoFifoCnt"></param>
        /// <param name="CrcErrCnt"></param>
        /// <param name="WkcErrCnt"></param>
        /// <param name="IsSlvAlive">Per-Slave bit set to '1' for lost.</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatPdoFifoDataExchangeAdv", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ECM_EcatPdoFifoDataExchangeAdv(byte u8Op, byte u8Cnt, byte[] pRxData, byte[] pTxData, ushort u16DataSize, ref byte pu8RxPdoFifoCnt, ref byte CrcErrCnt, ref byte WkcErrCnt, ref byte IsSlvAlive);
     
        /// <summary>
        /// Request to Check FIFO status, function will read amount of internal FIFO and then do compare.
        /// </summary>
        /// <param name="u8FifoThreshold"></param>
        /// <returns></returns>
        [DllImport(dllFilePath,EntryPoint = "ECM_EcatPdoFifoIsFull", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ECM_EcatPdoFifoIsFull(byte u8FifoThreshold);

        #endregion


        #region  PDO-Mappint.CS

        /// <summary>
        /// Without a Pack setting this struct is 4 bytes (1 + 1 + 2), which must match the native
        /// entry size.
        /// </summary>
        public struct OBJ_ENTRY_T
        {
            public byte u8BitSize;
            public byte u8SubIdx;
            public UInt16 u16Idx;
        }

        /// <summary>
        /// The three-element arrays correspond to MAX_PDO_MAP_IMG in the native declaration.
        /// Table holds the native Table[3][8] row by row, since a two-dimensional array cannot be
        /// marshalled by value: object j of map i is entry i * 8 + j of the 24.
        /// </summary>
        public struct PDO_CONFIG_HEAD
        {
            public byte slave;
            public byte PDOCnt;
            public UInt16 SmaIdx;//用于FMMU分配
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public UInt16[] MapIdx;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public UInt16[] ObjsCnt;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public OBJ_ENTRY_T[] Table;
        }

        /// <summary>
        /// Request to get PDO config information from the config buffer which is created by ECM_EcatInit
        /// </summary>
        /// <param name="Slave">Slave to get PDO Config information </param>
        /// <param name="SmaIdx">Index of SMA, including PDO index and count of PDO. </param>
        /// <param name="pPdoConfigBuf">
        /// struct PDO_CONFIG_HEAD
        ///  {
        ///      UCHAR slave;
        ///  	UCHAR  PDOCnt;
        ///  	USHORT 	SmaIdx;
        ///  	USHORT  MapIdx[MAX_PDO_MAP_IMG]; 
        ///  	USHORT  ObjsCnt[MAX_PDO_MAP_IMG]; 
        ///  	OBJ_ENTRY_T 	Table[MAX_PDO_MAP_IMG][MAX_PDO_OBJ_IMG];
        /// } 
        /// </param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_GetPDOConfig", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_GetPDOConfig(Int32 Slave, Int32 SmaIdx, ref PDO_CONFIG_HEAD pPdoConfigBuf);

        /// <summary>
        /// Show all configuration information of PDO.
        /// </summary>
        /// <param name="Slave">Choose a slave number you want to get.</param>
        /// <param name="SmaIdx">Choose a PDO index you want to get.</param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ECM_ShowPDOConfig", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_ShowPDOConfig(Int32 Slave, Int32 SmaIdx);

        #region SDO read write

        /// <summary>
        /// The three overloads share one native entry point and differ only in the width of the
        /// referenced data. The size argument must match that width: 1 for Byte, 2 for UInt16, 4
        /// for UInt32.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoWrite", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoWrite(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref Byte Data);
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoWrite", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoWrite(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref UInt16 Data);
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoWrite", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoWrite(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref UInt32 Data);



        /// <summary>
        /// Read uses the same width rule as write. A size larger than the referenced variable would
        /// let native code write past it.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoRead", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoRead(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref Byte Data);
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoRead", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoRead(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref UInt16 Data);
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatSdoRead", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatSdoRead(Byte Slave, UInt16 Index, Byte SubIndex, UInt16 size, Int32 Timeout, ref UInt32 Data);

        #endregion

        #region EEPROM read write

        /// <summary>
        /// The request and the result are separate steps; the read value is fetched afterwards
        /// through ECM_EcatEepromGet.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatEepromReq", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatEepromReq(UInt16 OP, UInt16 slave, UInt16 eeproma, UInt16 data, UInt32 timeout);

        /// <summary>
        /// The result arrives in one 8-byte value.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ECM_EcatEepromGet", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ECM_EcatEepromGet(ref UInt64 pu64Data);

        #endregion
        #endregion


        #region CIA402.cs
        /// <summary>
        /// The underlying type is byte, so each state is passed to native code as a single byte.
        /// </summary>
        public enum CIA402_SW : byte// Drive State
        {
            /********  Status Register ********/

            NOTREADYTOSWITCHON = 0x00, /**<  Not ready to switch on*/
            /// <summary>
            /// These values are meant to be compared after masking. For example, a status word of
            /// 0x0637 masked with 0x6F gives 0x27, which is OPERATIONENABLED.
            /// </summary>
            QUICKSTOPACTIVE = 0x07,  /**<  Quick stop active*/
            FAULT = 0x08, /**<  Fault*/
            FAULTREACTIONACTIVE = 0x0f, /**<  Fault reaction active*/

            READYTOSWITCHON = 0x21, /**<  Ready to switch on*/
            SWITCHEDON = 0x23,  /**<  Switched on*/
            OPERATIONENABLED = 0x27,    /**<  Operation enabled*/
            /// <summary>
            /// SWITCHEDONDISABLED is 0x40, a different bit from the 0x2x states, so it is not a
            /// step in their sequence.
            /// </summary>
            SWITCHEDONDISABLED = 0x40,  /**<  Switched on disabled*/

            /** Used as Bitmask with the ECM_402SM_StateGet function */
            STATE_MASK = 0x6f
        }


        #endregion
    }
}
