/*
 * Runs Program.Main in-process with the bus file named by ALMETRA_BUS and checks its exit code,
 * what it prints and the ENI file it writes. Run sends both Console.Out and Console.Error into one
 * StringWriter and restores them in finally. This way the output is captured and the console comes
 * back even when Main throws. Because the variable is process-wide, every call sets it afresh.
 */
using System;
using System.IO;
using System.Xml;
using AlmeTra;
using Xunit;

namespace AlmeTra.Tests
{
    /// <summary>
    /// The start on the SOEM stand-in, with the sample bus and descriptions the README runs.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Four folders up from the output folder lie the sample bus.txt and devices.xml.
        /// </summary>
        static readonly string Sample = Path.GetFullPath(Path.Combine(Esi.Dir, "../../../../stubs/soem"));

        static int Run(string bus, out string output, params string[] args)
        {
            Environment.SetEnvironmentVariable("ALMETRA_BUS", bus);
            StringWriter writer = new StringWriter();
            TextWriter stdout = Console.Out, stderr = Console.Error;
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
                output = writer.ToString();
            }
        }

        [Fact]
        public void ScansTheBusAndWritesTheEni()
        {
            string eni = Path.Combine(Esi.Dir, "eni-start.xml");
            string output;
            // The arguments are the interface, the address string, the ENI path to write and the
            // ESI file.
            int rc = Run(Path.Combine(Sample, "bus.txt"), out output, "eth0", "00E04C680001", eni, Path.Combine(Sample, "devices.xml"));

            Assert.Equal(0, rc);
            // A slave the ESI does not support is still listed and still named in the ENI.
            Assert.Contains("Slave 1: SampleDrive, vendor 0x1DD, product 0x10305070, supported", output);
            Assert.Contains("Slave 2: SampleIO, vendor 0x1DD, product 0x1001, not supported", output);
            XmlDocument doc = new XmlDocument();
            doc.Load(eni);
            XmlNodeList names = doc.SelectNodes("EtherCATConfig/Config/Slave/Info/Name");
            Assert.Equal("Slave 1 (SampleDrive)", names[0].InnerText);
            Assert.Equal("Slave 2 (SampleIO)", names[1].InnerText);
        }

        [Fact]
        public void AnUnknownSlaveWritesNoFile()
        {
            string bus = Path.Combine(Esi.Dir, "unknown-bus.txt");
            // Revision 0x7 on the second line has no description in devices.xml, so Main returns 1
            // without writing the ENI.
            File.WriteAllText(bus, "0x1DD 0x10305070 0x1 SampleDrive 0 0x1000 0x80 0x10026 0x1080 0x80 0x10022 0x1100 6 0x10064 0x1180 6 0x10020 1 2 3 0 0x80 0x1000 0x80 0x1080 0x4 1 0 0 3\n"
                + "0x1DD 0x1001 0x7 NewerIO 0 0x0F00 1 0x10044 0x1000 1 0x10000 0 0 0 0 0 0 1 2 0 0 0 0 0 0 0 0 0 1 1\n");
            string eni = Path.Combine(Esi.Dir, "eni-unknown.xml");
            // Removing the file first lets the File.Exists check prove that Main wrote nothing,
            // rather than finding a leftover from an earlier run.
            File.Delete(eni);
            string output;

            Assert.Equal(1, Run(bus, out output, "eth0", "00E04C680001", eni, Path.Combine(Sample, "devices.xml")));
            Assert.Contains("Slave 2 (NewerIO): no description for vendor 0x1DD, product 0x1001, revision 0x7", output);
            Assert.False(File.Exists(eni));
        }

        [Fact]
        public void StopsBeforeTheBusOnBadArguments()
        {
            string output;
            string esi = Path.Combine(Sample, "devices.xml");
            // Each failing case returns 1: too few arguments, an unreadable ESI, an empty
            // interface name, and an empty bus variable that yields no slaves.
            Assert.Equal(1, Run("", out output, "eth0", "00E04C680001"));
            Assert.Contains("usage", output);
            Assert.Equal(1, Run("", out output, "eth0", "00E04C680001", "x.xml", "missing.xml"));
            Assert.Contains("cannot read ESI file missing.xml", output);
            Assert.Equal(1, Run("", out output, "", "00E04C680001", "x.xml", esi));
            Assert.Contains("could not be opened", output);
            Assert.Equal(1, Run("", out output, "eth0", "00E04C680001", "x.xml", esi));
            Assert.Contains("no slaves found", output);
        }
    }
}
