using System;

namespace AlmeTra
{
    /// <summary>
    /// What XmlGenerator.generateENI takes from its caller besides the slaves.
    /// </summary>
    public class ENIInfo
    {
        /// <summary>
        /// The master's MAC address as 12 hex digits, written to Master/Info/Source.
        /// </summary>
        public string masterMac;
        /// <summary>
        /// The file the configuration is saved to.
        /// </summary>
        public string ENIPath;
    }
}
