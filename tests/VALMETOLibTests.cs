/*
 * Exercises the VALMETOLib calls against the bus file named by ALMETRA_BUS: SDO writes and reads,
 * slave info, cyclic and FIFO PDO exchange, PDO mapping read back after reconfiguration, and the
 * CiA 402 state machine. The asserts expect 1 on success and 0 for a missing slave or object, and
 * each test relies on the setup the constructor runs first.
 */
using System;
using System.IO;
using AlmeTra;
using Xunit;

namespace AlmeTra.Tests
{
    /// <summary>
    /// Each declared call reaches the driver (its stand-in) with its arguments and results in the
    /// right width and layout. The bus is the sample one: slave 0 a drive, slave 1 an I/O.
    /// </summary>
    public class VALMETOLibTests
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so this setup runs before every test, in the
        /// order system, library, then EtherCAT init.
        /// </summary>
        public VALMETOLibTests()
        {
            // The variable must be set before the first library call; the path climbs four levels
            // up from Esi.Dir.
            Environment.SetEnvironmentVariable("ALMETRA_BUS", Path.Combine(Esi.Dir, "../../../../stubs/soem/bus.txt"));
            ushort size = 0;
            Assert.Equal(1, VALMETOLib.UserSys_Init(18000000));
            Assert.Equal(1, VALMETOLib.ECM_InitLibrary(ref size));
            Assert.Equal(VALMETOLib.PKG_DATA_DEFAULT_SIZE, size);
            Assert.Equal(1, VALMETOLib.ECM_EcatInit(0, 1000000));
        }

        [Fact]
        public void SdoWritesAndReadsAtEachWidth()
        {
            byte b = 8, rb = 0;
            ushort w = 0x1234, rw = 0;
            // The 32-bit value has its top bit set, so reading it back also checks that no sign or
            // width is lost.
            uint d = 0x89ABCDEF, rd = 0;
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoWrite(1, 0x6060, 0, 1, 100, ref b));
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoWrite(1, 0x6040, 0, 2, 100, ref w));
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoWrite(1, 0x607A, 0, 4, 100, ref d));
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoRead(1, 0x6060, 0, 1, 100, ref rb));
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoRead(1, 0x6040, 0, 2, 100, ref rw));
            Assert.Equal(1, VALMETOLib.ECM_EcatSdoRead(1, 0x607A, 0, 4, 100, ref rd));
            Assert.Equal(new uint[] { 8, 0x1234, 0x89ABCDEF }, new uint[] { rb, rw, rd });
            // Another slave or subindex is another object, never written.
            Assert.Equal(0, VALMETOLib.ECM_EcatSdoRead(0, 0x607A, 0, 4, 100, ref rd));
            Assert.Equal(0, VALMETOLib.ECM_EcatSdoRead(1, 0x607A, 1, 4, 100, ref rd));
        }

        [Fact]
        public void SlaveInfoGetAnswersEachItem()
        {
            uint value = 0;
            Assert.Equal(1, VALMETOLib.ECM_SlaveInfoGet(1, VALMETOLib.ECM_SLV_INFO.pid, ref value));
            Assert.Equal(0x1001u, value);
            Assert.Equal(1, VALMETOLib.ECM_SlaveInfoGet(0, VALMETOLib.ECM_SLV_INFO.vid, ref value));
            Assert.Equal(0x1DDu, value);
            Assert.Equal(1, VALMETOLib.ECM_SlaveInfoGet(0, VALMETOLib.ECM_SLV_INFO.mbx_proto, ref value));
            Assert.Equal(4u, value);
            // Only slaves 0 and 1 exist, so slave 2 gives 0 and the count is 2.
            Assert.Equal(0, VALMETOLib.ECM_SlaveInfoGet(2, VALMETOLib.ECM_SLV_INFO.vid, ref value));
            Assert.Equal(2, VALMETOLib.ECM_EcatSlvCntGet());
        }

        [Fact]
        public void PdoExchangeHandsBackThePreviousOutputs()
        {
            byte[] outputs = { 1, 2, 3, 4 }, inputs = new byte[4];
            ushort size = 4;
            Assert.Equal(1, VALMETOLib.ECM_EcatPdoDataExchange(VALMETOLib.ECM_PDO.WR_OP, ref outputs[0], ref inputs[0], ref size));
            outputs[0] = 9;
            // The read side hands back what the previous call wrote, {1, 2, 3, 4}, not the 9 just
            // set.
            Assert.Equal(1, VALMETOLib.ECM_EcatPdoDataExchange(VALMETOLib.ECM_PDO.RW_OP, ref outputs[0], ref inputs[0], ref size));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, inputs);

            byte count = 0, crc = 9, wkc = 9, lost = 9;
            Assert.Equal(1, VALMETOLib.ECM_InitFIFO());
            Assert.Equal(1, VALMETOLib.ECM_EnableFIFO(1));
            // The FIFO has to be inited and enabled first. This unchecked call queues outputs {9,
            // 2, 3, 4}, and the next call returns them even though byte 1 has since become 7; the
            // counters go from 9 to 1, 0, 0, 0.
            VALMETOLib.ECM_EcatPdoFifoDataExchangeAdv(7, 1, outputs, inputs, 4, ref count, ref crc, ref wkc, ref lost);
            outputs[1] = 7;
            Assert.Equal(1, VALMETOLib.ECM_EcatPdoFifoDataExchangeAdv(7, 1, outputs, inputs, 4, ref count, ref crc, ref wkc, ref lost));
            Assert.Equal(new byte[] { 9, 2, 3, 4 }, inputs);
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, new[] { count, crc, wkc, lost });
        }

        [Fact]
        public void GetPdoConfigFillsTheHead()
        {
            uint[] entries = { 0x60400010, 0x607A0020 };
            uint two = 2, one = 1, map = 0x1600;
            // Each entry packs index, subindex and bit length: 0x60400010 is 0x6040:00 at 16 bits
            // and 0x607A0020 is 0x607A:00 at 32 bits, as the Table check shows. The counts in
            // subindex 0 are written after the entries, and ECM_EcatReconfig applies them.
            VALMETOLib.ECM_EcatSdoWrite(0, 0x1600, 1, 4, 100, ref entries[0]);
            VALMETOLib.ECM_EcatSdoWrite(0, 0x1600, 2, 4, 100, ref entries[1]);
            VALMETOLib.ECM_EcatSdoWrite(0, 0x1600, 0, 4, 100, ref two);
            VALMETOLib.ECM_EcatSdoWrite(0, 0x1C12, 1, 4, 100, ref map);
            VALMETOLib.ECM_EcatSdoWrite(0, 0x1C12, 0, 4, 100, ref one);
            Assert.Equal(1, VALMETOLib.ECM_EcatReconfig());

            VALMETOLib.PDO_CONFIG_HEAD head = new VALMETOLib.PDO_CONFIG_HEAD();
            // The second argument picks sync manager 2, which comes back in head.SmaIdx.
            Assert.Equal(1, VALMETOLib.ECM_GetPDOConfig(0, 2, ref head));
            Assert.Equal(new int[] { 0, 1, 2, 0x1600, 2 }, new int[] { head.slave, head.PDOCnt, head.SmaIdx, head.MapIdx[0], head.ObjsCnt[0] });
            Assert.Equal(new int[] { 0x607A, 0, 32 }, new int[] { head.Table[1].u16Idx, head.Table[1].u8SubIdx, head.Table[1].u8BitSize });
        }

        [Fact]
        public void Drive402StateGetAnswersTheEnum()
        {
            // Starting from FAULT means a StateGet that wrote nothing would fail the check.
            VALMETOLib.CIA402_SW state = VALMETOLib.CIA402_SW.FAULT;
            Assert.Equal(1, VALMETOLib.ECM_Drv402SM_AdvConfig(0, 0, 0, 2));
            Assert.Equal(1, VALMETOLib.ECM_Drv402SM_StateSet(0, VALMETOLib.CIA402_SW.OPERATIONENABLED));
            Assert.Equal(1, VALMETOLib.ECM_Drv402SM_StateGet(0, ref state));
            Assert.Equal(VALMETOLib.CIA402_SW.OPERATIONENABLED, state);
            Assert.Equal(1, VALMETOLib.ECM_Drv402SM_StateCheck(0, VALMETOLib.CIA402_SW.OPERATIONENABLED, 100));
        }
    }
}
