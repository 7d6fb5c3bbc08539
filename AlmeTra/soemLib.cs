using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;


namespace AlmeTra
{
    public class soemLib
    {
        /// <summary>
        /// The relative path is resolved by the Windows loader on the first call into any import
        /// below, not when the class loads, so a missing file only shows up at that first call.
        /// </summary>
        internal const string dllFilePath = @".\lib.dll";

        /// <summary>
        /// These sizes mirror the native library's compile-time limits. EC_MAXIOSEGMENTS sizes the
        /// IOsegment array of ec_groupt, so changing it changes that struct's layout and breaks
        /// marshalling of every group.
        /// </summary>
        private const Int32 EC_MAXIOSEGMENTS = 64;
        public const Int32 EC_MAXGROUP = 2;
        public const Int32 EC_MAXBUF = 16;
        public const Int32 EC_MAXECATFRAME = 1518;
        public const Int32 EC_BUFSIZE = 1518;
        public const Int32 EC_MAXSM = 8;
        public const Int32 EC_MAXFMMU = 4;
        /// <summary>
        /// A slave name holds at most EC_MAXNAME characters; the name field in ec_slavet reserves
        /// one more for the terminating null (40 + 1 = 41).
        /// </summary>
        public const Int32 EC_MAXNAME = 40;
        /// <summary>
        /// The native slave list holds EC_MAXSLAVE entries. Any index passed to native code must
        /// stay below this.
        /// </summary>
        public const Int32 EC_MAXSLAVE = 200;

        [DllImport(dllFilePath, EntryPoint = "ec_test")]
        public static extern void ec_test();

        /// <summary>
        /// The StringBuilder is marshalled as a writable ANSI character buffer, since no CharSet is
        /// given. Its content is the adapter name the native side opens.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ec_init")]
        public static extern Int32 ec_init(System.Text.StringBuilder ifname);

        [DllImport(dllFilePath, EntryPoint = "ec_config_init")]
        public static extern Int32 ec_config_init(bool usetable);

        /// <summary>
        /// The context is passed by reference, so native code reads and may write every field. The
        /// field order of ecx_contextt must therefore match the native struct exactly.
        /// </summary>
        [DllImport(dllFilePath, EntryPoint = "ecx_config_init")]
        public static extern Int32 ecx_config_init(ref ecx_contextt context, bool usetable );

        /// <summary>
        /// SOEM lib 初始化
        /// </summary>
        /// <param name="data"> 实际有效从站数量，一般传入 ec_slavecount</param>
        /// <param name="usetable"></param>
        /// <param name="slave1">是否需要各个从站的适配？如需要要提供空间。</param>
        /// <param name="slave2"></param>
        /// <param name="slave3"></param>
        /// <param name="slave4"></param>
        /// <param name="slave5"></param>
        /// <param name="slave6"></param>
        /// <param name="slave7"></param>
        /// <param name="slave8"></param>
        /// <param name="slave9"></param>
        /// <param name="slave10"></param>
        /// <param name="slave11"></param>
        /// <param name="slave12"></param>
        /// <param name="slave13"></param>
        /// <param name="slave14"></param>
        /// <param name="slave15"></param>
        /// <param name="slave16"></param>
        /// <param name="slave17"></param>
        /// <param name="slave18"></param>
        /// <param name="slave19"></param>
        /// <param name="slave20"></param>
        /// <param name="slave21"></param>
        /// <param name="slave22"></param>
        /// <param name="slave23"></param>
        /// <param name="slave24"></param>
        /// <param name="slave25"></param>
        /// <param name="slave26"></param>
        /// <param name="slave27"></param>
        /// <param name="slave28"></param>
        /// <param name="slave29"></param>
        /// <param name="slave30"></param>
        /// <param name="slave31"></param>
        /// <param name="slave32"></param>
        /// <returns></returns>
        [DllImport(dllFilePath, EntryPoint = "ec_config_init_data")]
        public static extern Int32 ec_config_init_data(ref Int32 data,bool usetable,ref ec_slavet slave1, ref ec_slavet slave2, ref ec_slavet slave3, ref ec_slavet slave4, ref ec_slavet slave5, ref ec_slavet slave6, ref ec_slavet slave7, ref ec_slavet slave8, ref ec_slavet slave9, ref ec_slavet slave10, ref ec_slavet slave11, ref ec_slavet slave12, ref ec_slavet slave13, ref ec_slavet slave14, ref ec_slavet slave15, ref ec_slavet slave16, ref ec_slavet slave17, ref ec_slavet slave18, ref ec_slavet slave19, ref ec_slavet slave20, ref ec_slavet slave21, ref ec_slavet slave22, ref ec_slavet slave23, ref ec_slavet slave24, ref ec_slavet slave25, ref ec_slavet slave26, ref ec_slavet slave27, ref ec_slavet slave28, ref ec_slavet slave29, ref ec_slavet slave30, ref ec_slavet slave31, ref ec_slavet slave32);


        #region Structuren
        /// <summary>
        /// EtherCAT主文件
        /// </summary>
        public struct ecx_contextt
        {
            /// <summary>
            /// pointer to ecx_port
            /// </summary>
            public IntPtr port;    
            /// <summary>
            /// pointer to ec_slave[EC_MAXSLAVE]
            /// </summary>
            public IntPtr slavelist; 
            /// <summary>
            /// number of slaves found on the network
            /// </summary>
            public IntPtr slavecount; 
            /// <summary>
            /// max slaves
            /// </summary>
            private Int32 maxslave;
            /// <summary>
            /// pointer to ec_group[EC_MAXGROUP]
            /// </summary>
            public IntPtr grouplist;       
            /// <summary>
            /// max groups
            /// </summary>
            private Int32  maxgroup;       
            /// <summary>
            /// The private fields still take up space in the layout even though managed code cannot
            /// read them. Removing one shifts every later pointer, so keep them in place.
            /// </summary>
            public IntPtr esibuf;            /** internal EEPROM byte buffer                */
            public IntPtr esimap;            /** internal EEPROM bitmap buffer              */
            private UInt16 esislave;	     /** current slave in processing of internal EEPROM */
            public IntPtr elist;             /** internal list                              */
            public IntPtr idxstack;          /** index stack of mailbox transactions        */
            public IntPtr ecaterror;         /** cyclic error counter in OP                 */
            private UInt16 DCtO;             /** delta time of DC vs system time            */
            private UInt16 DCl;              /** diference of read DC vs master time        */
            public IntPtr DCtime;           /** realtime in range of 0 - dccycle of clock  */
            public IntPtr SMcommtype;       /** map of SM commtypes needed for slave       */
            public IntPtr PDOassign;        /** map of PDO assign objects needed for slave */
            public IntPtr PDOdesc;          /** map of PDO description objects needed for slave */
            public IntPtr eepSM;                /** SM data from slave eeprom*/
            public IntPtr eepFMMU;               /** FMMU data from slave eeprom */
            /// <summary>
            /// A nested delegate declaration is a type, not a field, so it adds nothing to the
            /// struct layout.
            /// </summary>
            public delegate int HookProc(UInt16 slave, int packetnumber,int datasize);      
        }

        /// <summary>
        /// ec_slavet 或 ec_smt 中嵌套的结构体
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ec_fmmut
        {
            /// <summary>
            /// With Pack = 1 this struct is 16 bytes (4+2+1+1+2+1+1+1+1+2). The four-element FMMU
            /// array in ec_slavet takes 64 bytes on that basis.
            /// </summary>
            public UInt32 LogStart;
            public UInt16 LogLength; // 逻辑地址
            public Byte LogStartbit;
            public Byte LogEndbit;
            public UInt16 PhysStart; // 物理地址
            public Byte PhysStartBit;
            public Byte FMMUtype;
            public Byte FMMUactive;
            /// <summary>
            /// These padding fields keep the size at 16 bytes; they are needed even though nothing
            /// reads them.
            /// </summary>
            public Byte unused1;
            public UInt16 unused2;
        }

        /// <summary>
        /// 群组结构体
        /// </summary>
        public struct ec_groupt
        {
            /// <summary>
            /// Logical start address for this group 总小段
            /// </summary>
            public UInt32 logstartaddr;   

            /// <summary>
            /// Total number of bytes needed in outputs，Obytes &gt; 0的从站总和 
            /// </summary>
            public UInt32 Obytes;		

            /// <summary>
            ///  Pointer to logical process output image
            /// </summary>
            public IntPtr outputs;     

            /// <summary>
            /// Total number of bytes needed in inputs
            /// </summary>
            public UInt32 Ibytes;      

            /// <summary>
            ///  Pointer to logical process input image
            /// </summary>
            public IntPtr inputs;     

            /// <summary>
            /// Unlike ec_fmmut, ec_groupt has no Pack setting, so default alignment inserts padding
            /// after the Byte fields. The native struct must use matching alignment.
            /// </summary>
            public Byte hasdc;	            /** Group has DC capable slaves     */
            public UInt16 DCnext;            /** first DC slave found in this group */
            public Int16 Ebuscurrent;       /** summed up current of all slaves in this group     */
            public Byte blockLRW;           /** block use of LRW in processdata */
            public UInt16 nsegments;        /** number of used IO segments */
            public UInt16 Isegment;         /** current segment during configuration */
            public UInt16 Ioffset;          /** current offset during configuration */
            public UInt16 outputsWKC;       /** WKC count for outputs */
            public UInt16 inputsWKC;        /** WKC count for inputs */
            /// <summary>
            /// IOsegment is marshalled inline as 64 × 4 = 256 bytes, not as a pointer.
            /// </summary>
            public Byte docheckstate;       /** check slaves states this cycle if 1 */
            /// <summary>
            ///  Pointer to array of 32bit words where each word contains 16bit length in low word and 16bit logical start in high word
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = EC_MAXIOSEGMENTS)]
            public UInt32[] IOsegment;      
        }

        /// <summary>
        /// 从站结构体
        /// </summary>
        [Serializable]
        public struct ec_slavet
        {
            /// <summary>
            /// ec_slavet uses default sequential layout with natural alignment, so every field,
            /// including private ones, must keep its native order and type width.
            /// </summary>
            public UInt16 state;		  /** State */
            public UInt16 ALstatuscode;	  /** AL status code */
            public UInt16 configadr;	  /** Configured station address */
            public UInt16 aliasadr;	      /** Alias station address */
            public UInt32 eep_man;	  /** Man. */
            public UInt32 eep_id;		  /** ID */
            public UInt32 eep_rev;		  /** Rev */
            public UInt16 Itype;		  /** Interface type */
            public UInt16 Dtype;		  /** Device type */
            /// <summary>
            /// Obits counts bits, while Obytes counts whole bytes covering them; for example, 12
            /// output bits need 2 bytes.
            /// </summary>
            public UInt16 Obits;		  /** Output bits. Obits = 0 if no outputs or unknown  Obits &gt; 0 %ld if outputs*/
            /// <summary>
            /// /output bit 数据总字节数
            /// </summary>
            public UInt32 Obytes;		       
            /// <summary>
            /// Pointer to the slave's outputs in the IOmap
            /// </summary>
            public IntPtr outputs;		
            /// <summary>
            /// Start bit in outputs in the IOmap
            /// </summary>      
            public Byte Ostartbit;		
            public UInt16 Ibits;		  /** Input bits. Ibits = 0 if no inputs or unknown Ibits &gt; 0 %ld if inputs*/
            public UInt32 Ibytes;		  /** Number of bytes of input data; Ibits wouldn’t suffice if some inputs are bytes. 
                                           *      Ibyte not used from SOEM */
            public IntPtr inputs;		  /** Pointer to the slave’s inputs in the IOmap */
            public Byte Istartbit;		  /** Startbit in inputs in the IOmap  */
            /// <summary>
            /// SM is marshalled inline as 8 entries of 8 bytes each (64 bytes). The count must
            /// equal EC_MAXSM, or every later field shifts.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray,SizeConst = 8)]
            public ec_smt[] SM;		      /** SM structure*/
            /// <summary>
            /// There is one SMtype byte per SM entry, so both arrays share the index range 0 to 7.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Byte[] SMtype;		  /** SM type 0=unused 1=mailbox in 2=mailbox out 3=Outputs 4=Inputs */
            /// <summary>
            ///  FMMU data: 0: unused，1: input data FMMU（传入的process data） 2: output data FMMU（和SM2搭配使用，）3: mailbox state FMMU（绑定SM1 从站发给主站发的数据?）
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]

            private ec_fmmut[] FMMU;	      
            /// <summary>
            /// FMMU0func to FMMU3func pair by position with the four FMMU entries above.
            /// </summary>
            public Byte FMMU0func;          /** FMMU function for FMMU 0 */
            public Byte FMMU1func;          /** FMMU function for FMMU 1 */
            public Byte FMMU2func;          /** FMMU function for FMMU 2 */
            public Byte FMMU3func;          /** FMMU function for FMMU 3 */
            public UInt16 mbx_l;		      /** Mailbox length in bytes  */
            public UInt16 mbx_wo;	          /** Mailbox write offset     */
            public UInt16 mbx_rl;		      /** Mailbox read length in bytes*/
            public UInt16 mbx_ro;	          /** Mailbox reeead offset*/
            public UInt16 mbx_proto;	      /** Supported mailbox protocols   能否支持SDO 和 PDO config的配置*/
            public Byte mbx_cnt;	          /** Mailbox count value   */
            public Byte hasdc;	              /** Has DC capability  */
            public Byte ptype;		          /** Physical type*/
            public Byte topology;		      /** Topology: 1 = only connected to previous slave 2 = connected to previous and next slaves 3 = split point 4 = end point (only connected to previous slave)
                                                        Only 1 and 2 are valid for Na2NA mode.  */

            public Byte activeports;	      /** Active ports bitmap : ....3210  , set if port has active carrier 铜网的连接标志 */
            public Byte consumedports;	      /** Consumed ports bitmap : ....3210, used for internally, do not use*/
            public UInt16 parent;	          /** Slave number of logical parent in the communication ring with direction Master>port0 > DownStream > last slave > Upstream> port0>master*/
            public Byte parentport;           /** Port number on the parent this slave is connected to  */
            public Byte entryport;            /** entryport, incoming port for data from master. port0=0, port1=1, port2=2 port3=3   */
            public Int32 DCrtA;		          /** Receive time on port A = port 0*/
            public Int32 DCrtB;		          /** Receive time on port B = port 3*/
            public Int32 DCrtC;		          /** Receive time on port C = port 1*/
            public Int32 DCrtD;		          /** Receive time on port D = port 2*/
            public Int32 pdelay;	          /** Propagation delay   */
            public UInt16 DCnext;	          /** Next DC slave   */
            public UInt16 DCprevious;	      /** Previous DC slave   */
            public Int32 DCcycle;	          /** DC cycle time in ns */
            public Int32 DCshift;	          /** DC shift from clock modulus boundary    */
            public Byte DCactive;	          /** DC sync activation, has priority over DC mode settings   */
            public UInt16 configindex;	      /** Configuration index found during mapping    */
            public UInt16 SIIindex;	          /** Index in SII    */
            public Byte eep_8byte;	          /** Eeprom address size 0=4bit 1=8bit */
            public Byte eep_pdi;	          /** Eeprom PDI access; 0=available 1=controlled by PDI  */
            public Byte CoEdetails;	          /** CoE detailsEeprom PDI access; 0=available 1=controlled by PDI   */
            public Byte FoEdetails;	          /** FoE details，Eeprom PDI access; 0=available 1=controlled by PDI   */
            public Byte EoEdetails;	          /** EoE details，Eeprom PDI access; 0=available 1=controlled by PDI   */
            public Byte SoEdetails;	          /** SoE details，Eeprom PDI access; 0=available 1=controlled by PDI   */
            /// <summary>
            /// A negative value means the slave draws current rather than supplying it.
            /// </summary>
            public Int16 Ebuscurrent;	      /** Ebuscurrent 消耗电流信息，从sii数据中读取，对于消耗电流的从站，数值为负值，12c/ebus    */
            public Byte blockLRW;	          /** Use of LRW (blockLRW) ，设置有IO数据的从站总数 */
            public Byte group;	              /** group ，slave assigned to group，初始值都为0    */
            public Byte FMMUunused;           /** unused FMMU将固定的从站对应的PDO传入 （从site的FMMU的channel 0 ）   */
            public Byte islost;	              /** Flag to determine if slave is lost   */
            /// <summary>
            /// This private field still reserves 4 bytes in the layout before name, so it must
            /// stay.
            /// </summary>
            private Int32 xxx;
           /// <summary>
           /// ByValTStr embeds a fixed 41-byte ANSI buffer. Longer text is truncated on
           /// marshalling, and the last byte holds the terminator.
           /// </summary>
           [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
            public string name;		          /** Name from CoE or override */
            /// <summary>
            /// As in ecx_contextt, the nested delegate type adds no bytes to the struct.
            /// </summary>
            public delegate int PO2SOconfig(UInt16 slave);
        }

        /// <summary>
        /// Sync manager structure Sync Manager Channel: Communication object between master and slave. 每个spi通讯方式对应一个SM，一一对应。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [Serializable]
        public struct ec_smt
        {
            /// <summary>
            /// With Pack = 1 each entry is exactly 8 bytes (2+2+4), which the SM array size in
            /// ec_slavet depends on.
            /// </summary>
            public UInt16       StartAddr;
            public UInt16       SMlength;
            public UInt32       SMflags;
        }

        #endregion
    }
}
