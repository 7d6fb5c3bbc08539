using System;
using System.IO;
using System.Xml;
using AlmeTra;

namespace AlmeTra.Tests
{
    /// <summary>
    /// Loads the test descriptions and makes the EEPROM data a scan would give. The working
    /// directory is the output folder, where defaultDictionary.xml lies, as in the start command.
    /// </summary>
    static class Esi
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        static Esi()
        {
            Environment.CurrentDirectory = Dir;
        }

        public static XmlDocument Load(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Dir, "data", name));
            return doc;
        }

        public static SlaveInfo Slave(string productCode, soemLib.ec_slavet eeprom)
        {
            XmlDocument doc = Load("esi.xml");
            XmlNode device = doc.SelectSingleNode("EtherCATInfo/Descriptions/Devices/Device[Type/@ProductCode='" + productCode + "']");
            return new SlaveInfo(doc, device, eeprom);
        }

        public static soemLib.ec_slavet Eeprom(uint man, uint id)
        {
            soemLib.ec_slavet s = new soemLib.ec_slavet();
            s.eep_man = man;
            s.eep_id = id;
            s.SM = new soemLib.ec_smt[8];
            s.SMtype = new byte[8];
            return s;
        }
    }
}
