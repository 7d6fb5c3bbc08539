/*
 * Builds a two-slave network from EEPROM data, a CoE drive with distributed clocks and a coupler
 * without a mailbox, has XmlGenerator write its ENI file, and checks the loaded XML. The checks
 * cover addressing, process data offsets, PDO mapping init commands, cyclic commands and the
 * process image. Generate(true) repeats this with the coupler barred from LRW and the drive's
 * eep_man changed, which splits the cyclic data into separate commands.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using AlmeTra;
using Xunit;

namespace AlmeTra.Tests
{
    public class XmlGeneratorTests
    {
        static XmlDocument Generate(bool apart = false)
        {
            soemLib.ec_slavet drive = Esi.Eeprom(0x1DD, 0x10305070);
            drive.SM[0] = new soemLib.ec_smt { StartAddr = 0x1000, SMlength = 128, SMflags = 0x10026 };
            drive.SM[1] = new soemLib.ec_smt { StartAddr = 0x1080, SMlength = 128, SMflags = 0x10022 };
            drive.SM[2] = new soemLib.ec_smt { StartAddr = 0x1100, SMflags = 0x10064 };
            drive.SM[3] = new soemLib.ec_smt { StartAddr = 0x1180, SMflags = 0x10020 };
            drive.FMMU0func = 1; drive.FMMU1func = 2; drive.FMMU2func = 3;
            // The mailbox offsets and lengths match SM0 and SM1, and mbx_proto 4 is the CoE bit.
            drive.mbx_l = 128; drive.mbx_wo = 0x1000; drive.mbx_rl = 128; drive.mbx_ro = 0x1080; drive.mbx_proto = 4;
            // Only the drive has hasdc set, and only it gets ReferenceClock 1 and the DC cycle
            // time command checked below.
            drive.hasdc = 1; drive.activeports = 3;
            soemLib.ec_slavet coupler = Esi.Eeprom(0x1DD, 0x2000);
            coupler.SM[0] = new soemLib.ec_smt { StartAddr = 0x0F00, SMflags = 0x10044 };
            coupler.SM[1] = new soemLib.ec_smt { StartAddr = 0x1000, SMflags = 0x10000 };
            coupler.FMMU0func = 1; coupler.FMMU1func = 2;
            coupler.activeports = 1;
            if (apart)
            {
                drive.eep_man = 0x2;
                coupler.blockLRW = 1;
            }
            List<SlaveInfo> slaves = new List<SlaveInfo> { Esi.Slave("#x10305070", drive), Esi.Slave("#x2000", coupler) };
            slaves[1].UseLrdLwr = apart;
            // Send and receive lengths are counted on each slave before generateENI lays out the
            // process image.
            slaves.ForEach(s => s.countSendRecvLength());
            string path = Path.Combine(Esi.Dir, "eni-test.xml");
            XmlGenerator.generateENI(slaves, new ENIInfo { masterMac = "00E04C680001", ENIPath = path });
            XmlDocument eni = new XmlDocument();
            eni.Load(path);
            return eni;
        }

        static string[] Texts(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void WritesTheNetworkOfAMailboxDriveAndAModularCoupler()
        {
            XmlDocument eni = Generate();
            XmlNode config = eni.SelectSingleNode("EtherCATConfig/Config");
            XmlNode[] slaves = config.SelectNodes("Slave").Cast<XmlNode>().ToArray();

            Assert.Equal("00E04C680001", config.SelectSingleNode("Master/Info/Source").InnerText);
            Assert.Equal("1", config.SelectSingleNode("Master/MailboxStates/Count").InnerText);
            Assert.Equal(new[] { "Slave 1 (TestDrive)", "Slave 2 (TestCoupler)" }, Texts(config, "Slave/Info/Name"));
            Assert.Equal(new[] { "1001", "1002" }, Texts(config, "Slave/Info/PhysAddr"));
            // 65535 is -1 as a 16-bit address, since auto-increment addresses count 0, -1, and so
            // on along the bus.
            Assert.Equal(new[] { "0", "65535" }, Texts(config, "Slave/Info/AutoIncAddr"));

            // Both slaves share one LRW command: the coupler starts after the drive's larger direction.
            Assert.Equal(new[] { "0", "80", "0", "48" }, Texts(slaves[0], "ProcessData/*[self::Send or self::Recv]/*"));
            // The pairs are offset and length in bits: the drive sends 80 and receives 48, so the
            // coupler starts at max(80, 48) = 80 in both directions.
            Assert.Equal(new[] { "80", "32", "80", "16" }, Texts(slaves[1], "ProcessData/*[self::Send or self::Recv]/*"));
            // PDO indexes print in decimal: 5632 = 0x1600 and 6656 = 0x1A00.
            Assert.Equal(new[] { "5632", "5633" }, Texts(slaves[0], "ProcessData/Sm2/Pdo"));
            Assert.Equal(new[] { "6656" }, Texts(slaves[0], "ProcessData/Sm3/Pdo"));
            Assert.Equal(new[] { "6656", "6657" }, Texts(slaves[1], "ProcessData/Sm1/Pdo"));
            Assert.Equal(new[] { "#x6000", "#x6010" }, Texts(slaves[1], "ProcessData/TxPdo/Entry/Index"));
            Assert.Equal(new[] { "Statusword", "Position actual value" }, Texts(slaves[0], "ProcessData/TxPdo/Entry/Name"));

            // The drive's PDO mapping over CoE; the coupler has no mailbox.
            XmlNode[] coe = slaves[0].SelectNodes("Mailbox/CoE/InitCmds/InitCmd").Cast<XmlNode>().ToArray();
            XmlNode entry = coe.First(c => c["Comment"].InnerText == "download pdo 0x1600 entry" && c["SubIndex"].InnerText == "2");
            // Data is the mapping value in little-endian byte order, so 0x607A0020 becomes 20 00
            // 7A 60; 0x1600 likewise becomes 0016.
            Assert.Equal(new[] { "5632", "20007A60" }, new[] { entry["Index"].InnerText, entry["Data"].InnerText });
            XmlNode assign = coe.First(c => c["Comment"].InnerText == "download pdo 0x1C12:01 index");
            Assert.Equal("0016", assign["Data"].InnerText);
            Assert.Null(slaves[1].SelectSingleNode("Mailbox"));
            Assert.Equal("1", slaves[0].SelectSingleNode("DC/ReferenceClock").InnerText);
            Assert.Contains("set DC cycle time", Texts(slaves[0], "InitCmds/InitCmd/Comment"));
            Assert.DoesNotContain("set DC cycle time", Texts(slaves[1], "InitCmds/InitCmd/Comment"));

            XmlNode lrw = config.SelectSingleNode("Cyclic/Frame/Cmd[Cmd='12']");
            // Command 12 is LRW at logical 0x10000000. Its 14 bytes are (80 + 32) / 8, and the
            // count of 6 is two slaves each adding 3 for a read plus a write.
            Assert.Equal(new[] { "268435456", "14", "6" }, new[] { lrw["Addr"].InnerText, lrw["DataLength"].InnerText, lrw["Cnt"].InnerText });
            Assert.Contains("DC; ARMW; System Time Register", Texts(config, "Cyclic/Frame/Cmd/Comment"));
            Assert.Contains("MISC; LRD; Poll Mailbox State", Texts(config, "Cyclic/Frame/Cmd/Comment"));

            Assert.Equal(new[] { "0", "16", "80", "88" }, Texts(config, "ProcessImage/Inputs/Variable/BitOffs"));
            // The drive outputs UINT, DINT and DINT fill bits 0 to 80, so the coupler's two UINTs
            // sit at 80 and 96; the inputs likewise put the coupler at 80.
            Assert.Equal(new[] { "0", "16", "48", "80", "96" }, Texts(config, "ProcessImage/Outputs/Variable/BitOffs"));
            Assert.Equal(new[] { "UINT", "DINT", "DINT", "UINT", "UINT" }, Texts(config, "ProcessImage/Outputs/Variable/DataType"));

            // The coupler split into a write and a read command, the drive as a vendor-specific device in two more.
            XmlNode[] cmds = Generate(true).SelectNodes("EtherCATConfig/Config/Cyclic/Frame/Cmd[Addr >= 268435456]").Cast<XmlNode>().ToArray();
            // 11 is LWR and 10 is LRD, each command 0x800 further on (268437504 = 0x10000800).
            // Byte lengths follow the bit lengths above: the coupler's 32 / 8 = 4 and 16 / 8 = 2,
            // and the drive's 80 / 8 = 10 and 48 / 8 = 6.
            Assert.Equal(new[] { "11 268435456 4", "10 268437504 2", "11 268439552 10", "10 268441600 6" },
                cmds.Select(c => c["Cmd"].InnerText + " " + c["Addr"].InnerText + " " + c["DataLength"].InnerText));
        }
    }
}
