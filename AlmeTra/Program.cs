/*
 * Builds an EtherCAT network configuration from a live bus scan. Main loads every ESI file named
 * on the command line, then opens the adapter through soemLib and reads up to 32 slave records.
 * Each slave is looked up with findDevice, which compares vendor, product and revision numbers
 * read by parse, and each match becomes a SlaveInfo with its lengths counted. Unmatched slaves are
 * reported, and any of them stops the run with 1 once all have been checked. Only when every slave
 * matched does XmlGenerator.generateENI write the file, and Main returns 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace AlmeTra
{
    /// <summary>
    /// The program's start: scans the bus through soemLib, matches every slave found to a device
    /// of the given ESI files, and writes the network configuration with XmlGenerator.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // At least one ESI file is required after the adapter, MAC and ENI path, so fewer than
            // four arguments ends the run before the bus is touched.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: mono AlmeTra.exe <adapter> <master MAC> <ENI file> <ESI file>...");
                return 1;
            }
            List<XmlDocument> esiFiles = new List<XmlDocument>();
            // The first ESI file that fails to load ends the run with 1, so slaves are never
            // matched against a partial set of descriptions.
            for (int i = 3; i < args.Length; i++)
            {
                try
                {
                    XmlDocument esiFile = new XmlDocument();
                    esiFile.Load(args[i]);
                    esiFiles.Add(esiFile);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("cannot read ESI file " + args[i] + ": " + e.Message);
                    return 1;
                }
            }
            if (soemLib.ec_init(new StringBuilder(args[0])) <= 0)
            {
                Console.Error.WriteLine("the adapter " + args[0] + " could not be opened");
                return 1;
            }
            int count = soemLib.ec_config_init(false);
            if (count <= 0)
            {
                Console.Error.WriteLine("no slaves found on " + args[0]);
                return 1;
            }
            // Each of the 32 records is passed by ref on its own. count is also passed by ref, and
            // the loop below uses its value after the call.
            soemLib.ec_slavet[] s = new soemLib.ec_slavet[32];
            soemLib.ec_config_init_data(ref count, false, ref s[0], ref s[1], ref s[2], ref s[3], ref s[4], ref s[5], ref s[6], ref s[7],
                ref s[8], ref s[9], ref s[10], ref s[11], ref s[12], ref s[13], ref s[14], ref s[15], ref s[16], ref s[17], ref s[18],
                ref s[19], ref s[20], ref s[21], ref s[22], ref s[23], ref s[24], ref s[25], ref s[26], ref s[27], ref s[28], ref s[29],
                ref s[30], ref s[31]);
            List<SlaveInfo> slaves = new List<SlaveInfo>();
            bool allFound = true;
            // With only 32 records, a count of 40 still processes just slaves 1 to 32.
            for (int i = 0; i < count && i < 32; i++)
            {
                XmlDocument esiFile;
                XmlNode deviceNode = findDevice(esiFiles, s[i], out esiFile);
                if (deviceNode == null)
                {
                    Console.Error.WriteLine("Slave " + (i + 1) + " (" + s[i].name + "): no description for vendor 0x" + s[i].eep_man.ToString("X")
                        + ", product 0x" + s[i].eep_id.ToString("X") + ", revision 0x" + s[i].eep_rev.ToString("X"));
                    // The loop goes on after a miss so every undescribed slave is listed, not just
                    // the first.
                    allFound = false;
                    continue;
                }
                SlaveInfo slave = new SlaveInfo(esiFile, deviceNode, s[i]);
                // Fills each sync manager's pdoIndex and bitLength (see smData) before the slave
                // can reach generateENI.
                slave.countSendRecvLength();
                slaves.Add(slave);
                // The support check only changes the printed text; an unsupported slave still goes
                // into the configuration.
                Console.WriteLine("Slave " + (i + 1) + ": " + slave.SlaveName + ", vendor 0x" + s[i].eep_man.ToString("X")
                    + ", product 0x" + s[i].eep_id.ToString("X") + ", "
                    + (Tools.checkSupport(s[i].eep_man, s[i].eep_id) ? "supported" : "not supported"));
            }
            if (!allFound)
            {
                Console.Error.WriteLine("no ENI written");
                return 1;
            }
            // The MAC text is handed on exactly as typed, without any checks here.
            XmlGenerator.generateENI(slaves, new ENIInfo { masterMac = args[1], ENIPath = args[2] });
            Console.WriteLine("ENI written to " + args[2]);
            return 0;
        }

        /// <summary>
        /// The Device whose file has the slave's vendor id and whose Type has its product code, and
        /// its revision where the Type gives one.
        /// </summary>
        private static XmlNode findDevice(List<XmlDocument> esiFiles, soemLib.ec_slavet slave, out XmlDocument esiFile)
        {
            // Files are tried in command-line order and the first matching Device wins, so an
            // earlier file takes precedence over a later one that describes the same device.
            foreach (XmlDocument file in esiFiles)
            {
                XmlNode vendor = file.SelectSingleNode("EtherCATInfo/Vendor/Id");
                // A file without Vendor/Id, or with unparsable text (which gives -1), is skipped
                // whole.
                if (vendor == null || parse(vendor.InnerText) != slave.eep_man)
                    continue;
                foreach (XmlNode device in file.SelectNodes("EtherCATInfo/Descriptions/Devices/Device"))
                {
                    XmlNode type = device.SelectSingleNode("Type");
                    if (type == null || type.Attributes["ProductCode"] == null || parse(type.Attributes["ProductCode"].Value) != slave.eep_id)
                        continue;
                    // Revision only narrows the match when the Type has it: a Type without
                    // RevisionNo matches a slave of any revision.
                    if (type.Attributes["RevisionNo"] != null && parse(type.Attributes["RevisionNo"].Value) != slave.eep_rev)
                        continue;
                    esiFile = file;
                    return device;
                }
            }
            // The out parameter must be set on every path; null here pairs with the null return
            // that Main reports as a missing description.
            esiFile = null;
            return null;
        }

        /// <summary>
        /// Reads "#x" hex or decimal text, as device descriptions write numbers.
        /// </summary>
        private static long parse(string value)
        {
            long result;
            // "#x1A" drops the prefix and reads 1A as hex, giving 26, while "26" reads as decimal,
            // also 26. Text that fits neither form gives -1.
            if (value.StartsWith("#x"))
                return long.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out result) ? result : -1;
            return long.TryParse(value, out result) ? result : -1;
        }
    }
}
