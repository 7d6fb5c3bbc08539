using System;

namespace AlmeTra
{
    /// <summary>
    /// One sync manager of a device description. SlaveInfo fills the attribute strings (decimal
    /// text, "#x" values already converted) and countSendRecvLength fills pdoIndex and bitLength;
    /// XmlGenerator reads them.
    /// </summary>
    public class smData
    {
        public string Type;
        public string MinSize;
        public string MaxSize;
        public string DefaultSize;
        public string StartAddress;
        public string ControlByte;
        public string Enable;
        public string[] pdoIndex;
        public int bitLength;
    }
}
