/*
 * Builds SlaveInfo objects from data/esi.xml, one device per product code, and checks their sync
 * managers, PDO tables, dictionary lookups and the bit totals from countSendRecvLength. Device
 * #x10305070 has its own PDOs and dictionary. Devices #x2000 and #x3000 build their PDOs slot by
 * slot, and #x4000 has neither PDOs nor slots. PDOIndex numbers the tx tables before the rx
 * tables, and txPDOSM and rxPDOSM give each PDO's sync manager, -1 when it has none.
 */
using System.Data;
using System.Linq;
using AlmeTra;
using Xunit;

namespace AlmeTra.Tests
{
    public class SlaveInfoTests
    {
        [Fact]
        public void ReadsADeviceWithItsOwnPdos()
        {
            SlaveInfo s = Esi.Slave("#x10305070", Esi.Eeprom(0x1DD, 0x10305070));

            Assert.Equal("TestDrive", s.SlaveName);
            // The hex attributes come back as decimal strings: 0x1DD is 477 and 0x10305070 is
            // 271601776.
            Assert.Equal(new[] { "477", "271601776", "2", "0" }, new[] { s.VendorId, s.ProductCode, s.RevisionNo, s.SerialNo });
            Assert.False(s.UseLrdLwr);
            Assert.Equal(new[] { "2000", "10000" }, new[] { s.PreopTimeout, s.SafeopOpTimeout });
            Assert.Equal(new[] { "MBoxOut", "MBoxIn", "Outputs", "Inputs" }, s.sm.Select(m => m.Type));
            Assert.Equal(new[] { "4352", "100", "1" }, new[] { s.sm[2].StartAddress, s.sm[2].ControlByte, s.sm[2].Enable });
            Assert.NotNull(s.slaveMBAtts);
            // Tx tables first, then rx tables.
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { "#x1a00", "#x1600", "#x1601", "#x1602" }.Select(i => s.PDOIndex[i]));
            // #x1a00 uses sync manager 3; #x1600 and #x1601 use 2, and #x1602 has none.
            Assert.Equal(new[] { 3 }, s.txPDOSM);
            Assert.Equal(new[] { 2, 2, -1 }, s.rxPDOSM);
            DataTable t = s.PDOContent[1];
            // In row 1 of the #x1600 table, index and subindex stay strings while 32 and 16 are
            // stored as numbers.
            Assert.Equal(new object[] { "#x607A", "0", 32, 16, "Target position", "DINT" }, t.Rows[1].ItemArray.Take(6));
        }

        [Fact]
        public void ReadsAModularDeviceSlotBySlot()
        {
            SlaveInfo s = Esi.Slave("#x2000", Esi.Eeprom(0x1DD, 0x2000));
            s.countSendRecvLength();

            Assert.Equal(new[] { "#x1a00", "#x1a01" }, s.txPDOs.Cast<System.Xml.XmlNode>().Select(n => n["Index"].InnerText));
            Assert.Equal(new[] { "#x1600", "#x1601" }, s.rxPDOs.Cast<System.Xml.XmlNode>().Select(n => n["Index"].InnerText));
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { "#x1a00", "#x1a01", "#x1600", "#x1601" }.Select(i => s.PDOIndex[i]));
            // Entry indices move by SlotIndexIncrement (#x10) per slot.
            Assert.Equal("#x6010", s.PDOContent[1].Rows[0]["Index"]);
            Assert.Equal("#x7010", s.PDOContent[3].Rows[0]["Index"]);
            // Rx PDOs sit on sync manager 0 and tx PDOs on 1.
            Assert.Equal(new[] { 0, 0 }, s.rxPDOSM);
            Assert.Equal(new[] { 1, 1 }, s.txPDOSM);
            // Rx PDOs add to sendLength and tx PDOs to recvLength: sm[0] holds both rx tables and
            // totals 32, matching sendLength, while sm[1] totals 16.
            Assert.Equal(16, s.recvLength);
            Assert.Equal(32, s.sendLength);
            // pdoIndex lists the mapped PDOs and then holds null.
            Assert.Equal(new[] { "#x1600", "#x1601", null }, s.sm[0].pdoIndex.Take(3));
            Assert.Equal(32, s.sm[0].bitLength);
            Assert.Equal(16, s.sm[1].bitLength);

            // Two slots of a two-PDO module, then a module with three: every PDO keeps its own table.
            s = Esi.Slave("#x3000", Esi.Eeprom(0x1DD, 0x3000));
            s.countSendRecvLength();
            string[] pdos = s.txPDOs.Cast<System.Xml.XmlNode>().Concat(s.rxPDOs.Cast<System.Xml.XmlNode>()).Select(n => n["Index"].InnerText).ToArray();
            // PDO indices also move by #x10 per slot: #x1a00 and #x1a01, then #x1a10 and #x1a11,
            // then the three of the second module from #x1a20.
            Assert.Equal(new[] { "#x1a00", "#x1a01", "#x1a10", "#x1a11", "#x1a20", "#x1a21", "#x1a22" }, pdos.Take(7));
            // PDOIndex numbers all 14 PDOs from 0 to 13 in this tx-then-rx order.
            Assert.Equal(Enumerable.Range(0, 14), pdos.Select(i => s.PDOIndex[i]));
            Assert.Equal(new[] { "#x6000:1", "#x6000:2", "#x6010:1", "#x6010:2", "#x6020:1", "#x6020:2", "#x6020:3",
                "#x7000:1", "#x7000:2", "#x7010:1", "#x7010:2", "#x7020:1", "#x7020:2", "#x7020:3" },
                s.PDOContent.Select(t => t.Rows[0]["Index"] + ":" + t.Rows[0]["SubIndex"]));
            // The third PDO of the three-PDO module has no sync manager in either direction.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, -1 }, s.txPDOSM);
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, -1 }, s.rxPDOSM);
            Assert.Equal(new[] { 112, 80 }, new[] { s.recvLength, s.sendLength });
            // The send total 80 equals sm[0] and the receive total 112 equals sm[1], split by
            // direction as above.
            Assert.Equal(new[] { 80, 112 }, new[] { s.sm[0].bitLength, s.sm[1].bitLength });
        }

        [Fact]
        public void GetFromDictionaryLooksInPdosThenTheDeviceThenTheDefaultFile()
        {
            SlaveInfo s = Esi.Slave("#x10305070", Esi.Eeprom(0x1DD, 0x10305070));

            // Each answer is index, subindex, bit size, name and type as strings, with the index
            // echoed as passed, uppercase X included.
            Assert.Equal(new[] { "#x6064", "0", "32", "Position actual value", "DINT" }, s.getFromDictionary("#x6064", "0", false));
            Assert.Equal(new[] { "#X6502", "0", "32", "Supported drive modes", "UDINT" }, s.getFromDictionary("#X6502", "0", false));
            // Not in the device's dictionary: the lookup is retried on defaultDictionary.xml.
            Assert.Equal(new[] { "#x6061", "0", "8", "Modes of operation display", "SINT" }, s.getFromDictionary("#x6061", "0", false));
            // The one-argument form takes any subindex, and an empty subindex never matches a PDO row.
            Assert.Equal(new[] { "#x6041", "0", "16", "Statusword", "UINT" }, s.getFromDictionary("#x6041"));
            // Found nowhere: the default file's answer with nothing filled in.
            Assert.Equal(new[] { "#x5FFF", "0", "0", "0", "0" }, s.getFromDictionary("#x5FFF", "0", false));
        }

        [Fact]
        public void GetFromDictionaryUsesTheDefaultFileForADeviceWithoutDictionary()
        {
            SlaveInfo s = Esi.Slave("#x2000", Esi.Eeprom(0x1DD, 0x2000));

            // #x2000 has PDOs but no dictionary, so #x6040 is answered from defaultDictionary.xml.
            Assert.Equal(new[] { "#x6040", "0", "16", "Controlword", "UINT" }, s.getFromDictionary("#x6040", "0", false));
            // No PDOs and no slots: no tables to search.
            s = Esi.Slave("#x4000", Esi.Eeprom(0x1DD, 0x4000));
            Assert.Equal(new[] { "#x6040", "0", "16", "Controlword", "UINT" }, s.getFromDictionary("#x6040", "0", false));
        }

        [Fact]
        public void CountsLengthsPerDirectionAndSyncManager()
        {
            SlaveInfo s = Esi.Slave("#x10305070", Esi.Eeprom(0x1DD, 0x10305070));
            s.countSendRecvLength();
            s.countSendRecvLength();

            // #x1602 has no Sm and is skipped; a second count starts again from zero.
            Assert.Equal(80, s.sendLength);
            Assert.Equal(48, s.recvLength);
            // sm[2] carries #x1600 and #x1601 for 80 bits, the send total, and sm[3] carries
            // #x1A00 for 48, the receive total; sm[0] gets no PDO.
            Assert.Equal(80, s.sm[2].bitLength);
            Assert.Equal(48, s.sm[3].bitLength);
            Assert.Equal(new[] { "#x1600", "#x1601", null }, s.sm[2].pdoIndex.Take(3));
            Assert.Equal(new[] { "#x1A00", null }, s.sm[3].pdoIndex.Take(2));
            Assert.Null(s.sm[0].pdoIndex[0]);
        }
    }
}
