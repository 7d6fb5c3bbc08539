/*
 * Checks that a PDO entry table gets running bit offsets and a total size, and that device support
 * is decided by vendor and product pairs. Table builds the input with every Offset at 0, so
 * countPDOContentOffset has to fill them in.
 */
using System.Data;
using AlmeTra;
using Xunit;

namespace AlmeTra.Tests
{
    public class ToolsTests
    {
        static DataTable Table(params int[] sizes)
        {
            DataTable t = new DataTable();
            t.Columns.Add("Size", typeof(int));
            t.Columns.Add("Offset", typeof(int));
            foreach (int size in sizes)
                t.Rows.Add(size, 0);
            return t;
        }

        [Fact]
        public void PdoSizeIsTheEndOfTheLastEntry()
        {
            DataTable t = Table(16, 32, 8);
            // 56 is where the last entry ends: offsets come out 0, 16 and 16 + 32 = 48, and 48 + 8
            // = 56.
            Assert.Equal(56, SlaveInfo.countPDOContentOffset(t));
            Assert.Equal(new object[] { 0, 16, 48 }, new[] { t.Rows[0]["Offset"], t.Rows[1]["Offset"], t.Rows[2]["Offset"] });
            Assert.Equal(56, Tools.getPDOSize(t));
            Assert.Equal(0, Tools.getPDOSize(Table()));
            Assert.Equal(1, Tools.getPDOSize(Table(0)));
        }

        [Fact]
        public void CheckSupportKnowsListedDevicesOnly()
        {
            Assert.True(Tools.checkSupport(0x1DD, 0x10305070));
            Assert.True(Tools.checkSupport(0x13FE, 0x35074));
            Assert.False(Tools.checkSupport(0x1DD, 0x1001));
            Assert.False(Tools.checkSupport(0x9A, 0x10305070));
        }
    }
}
