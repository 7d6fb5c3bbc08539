/*
 * Builds an in-memory description of one EtherCAT slave from its ESI XML device description. It
 * reads identity fields, state-machine timeouts and sync-manager settings, and for each process
 * data object it builds a DataTable of its entries with bit offsets. The constructor handles two
 * layouts: a device that lists TxPdo/RxPdo directly, and a modular device whose default slot
 * modules supply them, in which case it builds a new flattened PDO document with slot-adjusted
 * indices. Both paths fill PDOContent with tx tables before rx tables, and fill PDOIndex with each
 * PDO index mapped to its table. countSendRecvLength must run after construction: it walks txPDOs
 * and rxPDOs and uses txPDOSM, rxPDOSM and PDOIndex to total sizes per sync manager.
 * getFromDictionary looks an object up in those tables first, then in the device dictionary, then
 * in a default dictionary file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using System.Data;
namespace AlmeTra
{
    /// <summary>
    /// Holds one slave's parsed settings in public fields filled by the constructor; attribute
    /// values written in #x hex form are stored as decimal text.
    /// </summary>
    public class SlaveInfo
    {
        public string SlaveName;
        public string Physics;
        public string VendorId;
        public string ProductCode;
        public string RevisionNo;
        public string SerialNo;
        public string PreopTimeout;
        public string SafeopOpTimeout;
        public string BackToInitTimeout;
        public string BackToSafeopTimeout;
        /// <summary>
        /// Fixed default string that the constructor does not change.
        /// </summary>
        public string DCCycleTime_ns = "1000000";
        public string ProfileNo;
        public XmlDocument esiFile;
        public XmlNode deviceNode;
        public soemLib.ec_slavet EEPROM;
        /// <summary>
        /// Attributes of the device's Mailbox element, or null when the device has none.
        /// </summary>
        public XmlAttributeCollection slaveMBAtts;
        /// <summary>
        /// Totals computed by countSendRecvLength: sendLength from rx PDOs and recvLength from tx
        /// PDOs. Both stay 0 until it runs.
        /// </summary>
        public int sendLength = 0;
        public int recvLength = 0;
        /// <summary>
        /// One entry per Sm element of the device, in document order, so the Sm number stored for a
        /// PDO is a position in this array.
        /// </summary>
        public smData[] sm;
        /// <summary>
        /// After construction these hold the PDO nodes that countSendRecvLength walks. They are the
        /// device's own TxPdo/RxPdo nodes, or, for a modular device, the rebuilt nodes whose Index
        /// holds the slot-adjusted index.
        /// </summary>
        public XmlNodeList txPDOs;
        public XmlNodeList rxPDOs;
        /// <summary>
        /// Sm number for each PDO, at the same position as in txPDOs/rxPDOs; -1 marks a PDO without
        /// an Sm attribute.
        /// </summary>
        public int[] txPDOSM;
        public int[] rxPDOSM;
        public bool UseLrdLwr;
        /// <summary>
        /// One table per PDO, tx tables first and then rx tables, with columns Index, SubIndex,
        /// Size (from BitLen), Offset, Name, Type and Default.
        /// </summary>
        public DataTable[] PDOContent;
        /// <summary>
        /// Maps a lowercased PDO index string to its position in PDOContent. Keys must be unique,
        /// or Add throws.
        /// </summary>
        public Dictionary<String, int> PDOIndex;
        /// <summary>
        /// With a null esiFile, only esiFile, deviceNode and EEPROM are set, and every parsed field
        /// keeps its default. A null deviceNode falls back to the first Device in the document.
        /// </summary>
        public SlaveInfo(XmlDocument esiFile, XmlNode deviceNode, soemLib.ec_slavet EEP)
        {
            this.esiFile = esiFile;
            if (deviceNode != null)
            {
                this.deviceNode = deviceNode;
            }
            else if (esiFile != null)
            {
                // SelectSingleNode returns only the first Device, so for a file with several
                // devices the caller must pass the node.
                this.deviceNode = esiFile.SelectSingleNode("EtherCATInfo/Descriptions/Devices/Device");
            }
            EEPROM = EEP;
            if (esiFile != null && this.deviceNode != null)
            {
                // The code expects the device to have a Type child, a Physics attribute and an
                // EtherCATInfo/Vendor/Id element; the reads below use them without a null check.
                XmlNode node = this.deviceNode.SelectSingleNode("Type");
                SlaveName = node.InnerText;
                // Identity fields start at "0", so any attribute missing from Type keeps that
                // value.
                VendorId = ProductCode = RevisionNo = SerialNo = "0";
                foreach (XmlAttribute att in node.Attributes)
                {
                    // Values written as #x are parsed as hex and stored in decimal, so #x1A
                    // becomes 26. Other values are kept as written.
                    string str = att.Value.StartsWith("#x") ? 
                        uint.Parse(att.Value.Substring(2), NumberStyles.HexNumber).ToString() : 
                        att.Value;
                    switch (att.Name)
                    {
                        case "ProductCode": ProductCode = str; break;
                        case "RevisionNo": RevisionNo = str; break;
                        case "SerialNo": SerialNo = str; break;
                        // Any value except "false" (in any case) or "0" turns LrdLwr on. Without
                        // the attribute the field stays false.
                        case "UseLrdLwr": UseLrdLwr = str.ToLower()=="false" || str=="0"? false : true; break;
                    }
                }
                node = this.deviceNode;
                Physics = node.Attributes["Physics"].Value;
                node  = esiFile.SelectSingleNode("EtherCATInfo/Vendor/Id");
                // Vendor Id follows the same rule: a #x value is stored as decimal text, and
                // anything else is kept as written.
                VendorId = node.InnerText.StartsWith("#x") ?
                        uint.Parse(node.InnerText.Substring(2), NumberStyles.HexNumber).ToString() :
                        node.InnerText;
                // SelectSingleNode runs twice here; the first call only tests that the Mailbox
                // element is present.
                slaveMBAtts = this.deviceNode.SelectSingleNode("Mailbox") != null ? this.deviceNode.SelectSingleNode("Mailbox").Attributes : null;
                // Each timeout is the text of its element, or a fixed default when the element is
                // missing; the text is not parsed here.
                node = this.deviceNode.SelectSingleNode("Info/StateMachine/Timeout/PreopTimeout");
                PreopTimeout = node != null ? node.InnerText : "3000";
                node = this.deviceNode.SelectSingleNode("Info/StateMachine/Timeout/SafeopOpTimeout");
                SafeopOpTimeout = node != null ? node.InnerText : "10000";
                node = this.deviceNode.SelectSingleNode("Info/StateMachine/Timeout/BackToInitTimeout");
                BackToInitTimeout = node != null ? node.InnerText : "5000";
                node = this.deviceNode.SelectSingleNode("Info/StateMachine/Timeout/BackToSafeopTimeout");
                BackToSafeopTimeout = node != null ? node.InnerText : "200";
                // ProfileNo falls back to "402" when the device has no
                // Profile/ChannelInfo/ProfileNo.
                node = this.deviceNode.SelectSingleNode("Profile/ChannelInfo/ProfileNo");
                ProfileNo = node != null ? node.InnerText : "402";
                // Sm attributes go through the same #x-to-decimal conversion; attributes not named
                // in the switch are ignored.
                XmlNodeList smList = this.deviceNode.SelectNodes("Sm");
                sm = new smData[smList.Count];
                for (int i = 0; i < smList.Count; i++)
                {
                    sm[i] = new smData();
                    sm[i].Type = smList[i].InnerText;
                    // Sixteen slots for the PDO indices that countSendRecvLength records on this
                    // sync manager.
                    sm[i].pdoIndex = new string[16];
                    foreach (XmlAttribute att in smList[i].Attributes)
                    {
                        string str = att.Value.StartsWith("#x") ?
                        uint.Parse(att.Value.Substring(2), NumberStyles.HexNumber).ToString() :
                        att.Value;
                        switch (att.Name)
                        {
                            case "MinSize": sm[i].MinSize = str; break;
                            case "MaxSize": sm[i].MaxSize = str; break;
                            case "DefaultSize": sm[i].DefaultSize = str; break;
                            case "StartAddress": sm[i].StartAddress = str; break;
                            case "ControlByte": sm[i].ControlByte = str; break;
                            case "Enable": sm[i].Enable = str; break;
                        }
                    }
                }
                PDOIndex = new Dictionary<string, int>();
                txPDOs = this.deviceNode.SelectNodes("TxPdo");
                rxPDOs = this.deviceNode.SelectNodes("RxPdo");
                txPDOSM = new int[txPDOs.Count];
                rxPDOSM = new int[rxPDOs.Count];
                // Starts empty so that getFromDictionary can loop over it even when neither path
                // below fills it.
                PDOContent = new DataTable[0];
                    // A device with its own PDOs is handled here and the method then returns. The
                    // Slots layout is therefore read only when the device lists no TxPdo or RxPdo.
                    if (txPDOs.Count + rxPDOs.Count > 0)
                    {
                        PDOContent = new DataTable[txPDOs.Count + rxPDOs.Count];
                        for (int i = 0; i < txPDOs.Count; i++)
                        {
                            // Tx PDO i gets table i. The key keeps its #x prefix and is
                            // lowercased, the same form countSendRecvLength looks up.
                            PDOIndex.Add(txPDOs[i]["Index"].InnerText.ToLower(), i);
                            PDOContent[i] = new DataTable();
                            PDOContent[i].Columns.Add("Index", typeof(String));
                            PDOContent[i].Columns.Add("SubIndex", typeof(String));
                            PDOContent[i].Columns.Add("Size", typeof(Int32));
                            PDOContent[i].Columns.Add("Offset", typeof(Int32));
                            PDOContent[i].Columns.Add("Name", typeof(String));
                            PDOContent[i].Columns.Add("Type", typeof(String));
                            PDOContent[i].Columns.Add("Default", typeof(String));
                            XmlNodeList fixedPDOList = txPDOs[i].SelectNodes("Entry");
                            foreach (XmlNode fixedItem in fixedPDOList)
                            {
                                // Each Entry becomes a row. countPDOContentOffset parses Size, so
                                // every Entry is expected to carry a BitLen.
                                DataRow row = PDOContent[i].NewRow();
                                foreach (XmlNode cNode in fixedItem.ChildNodes)
                                {    
                                    switch (cNode.Name)
                                    {
                                        case "Index": row["Index"] = cNode.InnerText; break;
                                        case "SubIndex": row["SubIndex"] = cNode.InnerText; break;
                                        case "BitLen": row["Size"] = int.Parse(cNode.InnerText); break;
                                        case "Name": row["Name"] = cNode.InnerText; break;
                                        case "DataType": row["Type"] = cNode.InnerText; break;
                                    }
                                }
                                PDOContent[i].Rows.Add(row);
                            }
                            // Fills the Offset column with each entry's starting bit within this
                            // PDO.
                            countPDOContentOffset(PDOContent[i]);
                            // A PDO without an Sm attribute gets -1 and is skipped when lengths
                            // are counted.
                            if (txPDOs[i].Attributes.GetNamedItem("Sm") != null)
                                txPDOSM[i] = int.Parse(txPDOs[i].Attributes["Sm"].Value);
                            else
                                txPDOSM[i] = -1;
                        }
                        // Rx PDOs take the table positions after all tx ones, while rxPDOSM stays
                        // indexed from 0. With 3 tx and 2 rx PDOs, rx 0 and rx 1 use tables 3 and
                        // 4.
                        for (int i = txPDOs.Count; i < txPDOs.Count + rxPDOs.Count; i++)
                        {
                            PDOIndex.Add(rxPDOs[i - txPDOs.Count]["Index"].InnerText.ToLower(), i);
                        PDOContent[i] = new DataTable();
                            PDOContent[i].Columns.Add("Index", typeof(String));
                            PDOContent[i].Columns.Add("SubIndex", typeof(String));
                            PDOContent[i].Columns.Add("Size", typeof(Int32));
                            PDOContent[i].Columns.Add("Offset", typeof(Int32));
                            PDOContent[i].Columns.Add("Name", typeof(String));
                            PDOContent[i].Columns.Add("Type", typeof(String));
                            PDOContent[i].Columns.Add("Default", typeof(String));
                            XmlNodeList fixedPDOList = rxPDOs[i - txPDOs.Count].SelectNodes("Entry");
                            foreach (XmlNode fixedItem in fixedPDOList)
                            {
                                DataRow row = PDOContent[i].NewRow();
                                foreach (XmlNode cNode in fixedItem.ChildNodes)
                                {
                                    switch (cNode.Name)
                                    {
                                        case "Index": row["Index"] = cNode.InnerText; break;
                                        case "SubIndex": row["SubIndex"] = cNode.InnerText; break;
                                        case "BitLen": row["Size"] = int.Parse(cNode.InnerText); break;
                                        case "Name": row["Name"] = cNode.InnerText; break;
                                        case "DataType": row["Type"] = cNode.InnerText; break;
                                    }
                                }
                                PDOContent[i].Rows.Add(row);
                            }
                            countPDOContentOffset(PDOContent[i]);
                            if (rxPDOs[i - txPDOs.Count].Attributes.GetNamedItem("Sm") != null)
                                rxPDOSM[i-txPDOs.Count] = int.Parse(rxPDOs[i - txPDOs.Count].Attributes["Sm"].Value);
                            else
                                rxPDOSM[i - txPDOs.Count] = -1;
                        }
                        return;
                        }
                //如果是模块化slave
                if (this.deviceNode.SelectSingleNode("Slots") != null)
                {
                    // For a modular device, a new Pdos/TxPdos/RxPdos document collects a copy of
                    // each PDO used, with its slot-adjusted indices; it replaces txPDOs and rxPDOs
                    // at the end.
                    XmlDocument tempXmlDoc = new XmlDocument();
                    XmlElement root = tempXmlDoc.CreateElement("Pdos");
                    tempXmlDoc.AppendChild(root);
                    XmlElement txPDOsElement = tempXmlDoc.CreateElement("TxPdos");
                    root.AppendChild(txPDOsElement);
                    XmlElement rxPDOsElement = tempXmlDoc.CreateElement("RxPdos");
                    root.AppendChild(rxPDOsElement);
                    // Both increments default to 0, which leaves DependOnSlot indices unchanged.
                    int slotPDOIncrement=0, slotIndexIncrement=0;
                    foreach (XmlAttribute att in this.deviceNode.SelectSingleNode("Slots").Attributes)
                    {
                        string str = att.Value.StartsWith("#x") ?
                        uint.Parse(att.Value.Substring(2), NumberStyles.HexNumber).ToString() :
                        att.Value;
                        switch (att.Name)
                        {
                            case "SlotPdoIncrement": slotPDOIncrement = int.Parse(str); break;
                            case "SlotIndexIncrement": slotIndexIncrement = int.Parse(str); break;
                        }
                    }
                    XmlNodeList slotList = this.deviceNode.SelectNodes("Slots/Slot");
                    // cnt counts the modules matched so far and scales both increments.
                    int cnt = 0;
                    // txCnt and rxCnt count the PDOs of the earlier slots. The rx tables are kept
                    // apart until every slot is read, and then put after all the tx tables.
                    int txCnt = 0, rxCnt = 0;
                    DataTable[] rxContent = new DataTable[0];
                    for (int i = 0; i < slotList.Count; i++)
                    {
                        foreach (XmlNode n in slotList[i].ChildNodes)
                        {
                            // Only the slot's ModuleIdent marked Default with "1" or "true" (in
                            // any case) is used; the other choices in the slot are passed over.
                            if (n.Name.ToUpper() == "MODULEIDENT")
                            {
                                foreach (XmlAttribute att in n.Attributes)
                                {
                                if (att.Name.ToUpper() == "DEFAULT" && (att.Value == "1" || att.Value.ToUpper() == "TRUE"))
                                {
                                    string curModule = n.InnerText.ToLower();
                                    // The chosen ident is compared case-insensitively with the
                                    // ModuleIdent attribute on each Module's Type element.
                                    XmlNodeList modulesList = esiFile.SelectNodes("EtherCATInfo/Descriptions/Modules/Module");
                                    for (int j = 0; j < modulesList.Count; j++)
                                    {
                                        foreach(XmlNode tn in modulesList[j].ChildNodes)
                                        {
                                            if (tn.Name.ToUpper() == "TYPE")
                                            {
                                                foreach (XmlAttribute tatt in tn.Attributes)
                                                {
                                                    if (tatt.Name.ToUpper() == "MODULEIDENT" && tatt.Value.ToLower() == curModule)
                                                    {
                                                        // These fields hold the module's own PDO nodes only
                                                        // for the moment. They are replaced by the rebuilt
                                                        // lists after all slots are read.
                                                        txPDOs = modulesList[j].SelectNodes("TxPdo");
                                                        rxPDOs = modulesList[j].SelectNodes("RxPdo");
                                                        // The arrays grow by this module's PDO counts, so
                                                        // each slot's module may have its own.
                                                        Array.Resize(ref PDOContent, txCnt + txPDOs.Count);
                                                        Array.Resize(ref rxContent, rxCnt + rxPDOs.Count);
                                                        Array.Resize(ref txPDOSM, txCnt + txPDOs.Count);
                                                        Array.Resize(ref rxPDOSM, rxCnt + rxPDOs.Count);
                                                        for (int k=0;k<txPDOs.Count;k++)
                                                        {
                                                            XmlElement pdo = tempXmlDoc.CreateElement("TxPdo");
                                                            if (txPDOs[k].Attributes["Sm"] != null)
                                                            {
                                                                pdo.SetAttribute("Sm", txPDOs[k].Attributes["Sm"].Value);
                                                                // k+txCnt is the tx position for this slot. With two
                                                                // tx PDOs per module, slot 1 writes positions 2 and 3.
                                                                txPDOSM[k + txCnt] = int.Parse(txPDOs[k].Attributes["Sm"].Value);
                                                            }
                                                            else
                                                                txPDOSM[k + txCnt] = -1;
                                                            txPDOsElement.AppendChild(pdo);
                                                            string sIndex;
                                                            // A PDO index marked DependOnSlot is shifted by
                                                            // slotPDOIncrement for each earlier module, so
                                                            // #x1a00 with increment 1 in the third matched
                                                            // module becomes #x1a02. Other indices are taken as
                                                            // written and lowercased.
                                                            if (txPDOs[k]["Index"].Attributes["DependOnSlot"]!=null)
                                                            {
                                                                if (txPDOs[k]["Index"].Attributes["DependOnSlot"].Value == "true" || txPDOs[k]["Index"].Attributes["DependOnSlot"].Value == "1")
                                                                 sIndex = "#x" + Convert.ToString(uint.Parse(txPDOs[k]["Index"].InnerText.Substring(2), NumberStyles.HexNumber) + slotPDOIncrement * cnt, 16 ).ToLower();
                                                                else
                                                                    sIndex = txPDOs[k]["Index"].InnerText.ToLower();
                                                            }
                                                            else
                                                                sIndex = txPDOs[k]["Index"].InnerText.ToLower();
                                                            XmlElement index = tempXmlDoc.CreateElement("Index");
                                                            index.InnerText = sIndex;
                                                            pdo.AppendChild(index);
                                                            //判断是否存在Name节点，如果存在，写入xml文件
                                                            if (txPDOs[k]["Name"] != null)
                                                            {
                                                                XmlElement name = tempXmlDoc.CreateElement("Name");
                                                                name.InnerText = txPDOs[k]["Name"].InnerText;
                                                                pdo.AppendChild(name);
                                                            }
                                                            // The tx key points straight at its final table,
                                                            // because tx tables stay first in PDOContent.
                                                            PDOIndex.Add(sIndex, k + txCnt);
                                                            PDOContent[k + txCnt] = new DataTable();
                                                            PDOContent[k + txCnt].Columns.Add("Index", typeof(String));
                                                            PDOContent[k + txCnt].Columns.Add("SubIndex", typeof(String));
                                                            PDOContent[k + txCnt].Columns.Add("Size", typeof(Int32));
                                                            PDOContent[k + txCnt].Columns.Add("Offset", typeof(Int32));
                                                            PDOContent[k + txCnt].Columns.Add("Name", typeof(String));
                                                            PDOContent[k + txCnt].Columns.Add("Type", typeof(String));
                                                            PDOContent[k + txCnt].Columns.Add("Default", typeof(String));
                                                            XmlNodeList fixedPDOList = txPDOs[k].SelectNodes("Entry");
                                                            foreach (XmlNode fixedItem in fixedPDOList)
                                                            {
                                                                XmlElement entry = tempXmlDoc.CreateElement("Entry");
                                                                pdo.AppendChild(entry);
                                                                DataRow row = PDOContent[k + txCnt].NewRow();
                                                                foreach (XmlNode cNode in fixedItem.ChildNodes)
                                                                {
                                                                    switch (cNode.Name)
                                                                    {
                                                                        case "Index":
                                                                            // Entry indices marked DependOnSlot shift by
                                                                            // slotIndexIncrement per module and are zero-padded
                                                                            // to four hex digits, so #x6000 with increment 16 in
                                                                            // the second module gives #x6010. Unmarked indices
                                                                            // only get the padding.
                                                                            if (cNode.Attributes["DependOnSlot"] != null)
                                                                            {
                                                                                if (cNode.Attributes["DependOnSlot"].Value == "true" || cNode.Attributes["DependOnSlot"].Value == "1")
                                                                                    sIndex = "#x" + Convert.ToString(uint.Parse(cNode.InnerText.Substring(2), NumberStyles.HexNumber) + slotIndexIncrement * cnt, 16).PadLeft(4, '0').ToLower();
                                                                                else
                                                                                    sIndex = "#x" + cNode.InnerText.Substring(2).PadLeft(4, '0').ToLower(); 
                                                                            }
                                                                            else
                                                                                sIndex = "#x" + cNode.InnerText.Substring(2).PadLeft(4, '0').ToLower(); 
                                                                            // The row and the rebuilt Entry carry the same index
                                                                            // text, so getFromDictionary matches on the adjusted
                                                                            // form.
                                                                            row["Index"] = sIndex;
                                                                            XmlElement index1 = tempXmlDoc.CreateElement("Index");
                                                                            index1.InnerText = sIndex;
                                                                            entry.AppendChild(index1);
                                                                            break;
                                                                        case "SubIndex":
                                                                            row["SubIndex"] = cNode.InnerText;
                                                                            XmlElement subIndex = tempXmlDoc.CreateElement("SubIndex");
                                                                            subIndex.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(subIndex);
                                                                            break;
                                                                        case "BitLen":
                                                                            row["Size"] = int.Parse(cNode.InnerText);
                                                                            XmlElement bitLen = tempXmlDoc.CreateElement("BitLen");
                                                                            bitLen.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(bitLen);
                                                                            break;
                                                                        case "Name": 
                                                                            row["Name"] = cNode.InnerText;
                                                                            XmlElement name = tempXmlDoc.CreateElement("Name");
                                                                            name.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(name);
                                                                            break;
                                                                        case "DataType":
                                                                            row["Type"] = cNode.InnerText;
                                                                            XmlElement dataType = tempXmlDoc.CreateElement("DataType");
                                                                            dataType.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(dataType);
                                                                            break;
                                                                    }
                                                                }
                                                                PDOContent[k + txCnt].Rows.Add(row);
                                                            }
                                                            // Same offset pass as the flat layout, run on this
                                                            // module's tx table.
                                                            countPDOContentOffset(PDOContent[k + txCnt]);
                                                        }
                        // rxPos is the rx position for this slot, counted like the tx one. It moves
                        // past every tx table once all slots are read: with 2 slots and 1 tx and 1
                        // rx PDO each, slot 0's rx goes to 2 and slot 1's rx goes to 3.
                        for (int k = txPDOs.Count*slotList.Count; k < txPDOs.Count*slotList.Count + rxPDOs.Count; k++)
                        {
                                                            int rxPos = rxCnt + k - txPDOs.Count * slotList.Count;
                                                            XmlElement pdo = tempXmlDoc.CreateElement("RxPdo");
                                                            // k minus the base is the PDO's position within this
                                                            // module, from 0 up to rxPDOs.Count minus 1.
                                                            if (rxPDOs[k-txPDOs.Count*slotList.Count].Attributes["Sm"] != null)
                                                            {
                                                                pdo.SetAttribute("Sm", rxPDOs[k-txPDOs.Count*slotList.Count].Attributes["Sm"].Value);
                                                                rxPDOSM[rxPos] = int.Parse(rxPDOs[k-txPDOs.Count*slotList.Count].Attributes["Sm"].Value);
                                                            }
                                                            else
                                                                rxPDOSM[rxPos] = -1;
                                                            rxPDOsElement.AppendChild(pdo);
                                                            string sIndex;
                                                            if (rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].Attributes["DependOnSlot"] != null)
                                                            {
                                                                if (rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].Attributes["DependOnSlot"].Value == "true" || rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].Attributes["DependOnSlot"].Value == "1")
                                                                    sIndex = "#x" + Convert.ToString(uint.Parse(rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].InnerText.Substring(2), NumberStyles.HexNumber) + slotPDOIncrement * cnt, 16).ToLower();
                                                                else
                                                                    sIndex = rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].InnerText.ToLower();
                                                            }
                                                            else
                                                                sIndex = rxPDOs[k-txPDOs.Count*slotList.Count]["Index"].InnerText.ToLower();
                                                            XmlElement index = tempXmlDoc.CreateElement("Index");
                                                            index.InnerText = sIndex;
                                                            pdo.AppendChild(index);
                                                            //判断是否存在Name节点，如果存在，写入xml文件
                                                            if (rxPDOs[k-txPDOs.Count*slotList.Count]["Name"] != null)
                                                            {
                                                                XmlElement name = tempXmlDoc.CreateElement("Name");
                                                                name.InnerText = rxPDOs[k-txPDOs.Count*slotList.Count]["Name"].InnerText;
                                                                pdo.AppendChild(name);
                                                            }
                                                            // rxPos still counts within the rx tables only; the
                                                            // final pass below adds txCnt to the key.
                                                            PDOIndex.Add(sIndex, rxPos);
                                                            // rxContent was resized to rxCnt plus this module's
                                                            // rx count, so rxPos stays in range.
                                                            rxContent[rxPos] = new DataTable();
                                                            rxContent[rxPos].Columns.Add("Index", typeof(String));
                                                            rxContent[rxPos].Columns.Add("SubIndex", typeof(String));
                                                            rxContent[rxPos].Columns.Add("Size", typeof(Int32));
                                                            rxContent[rxPos].Columns.Add("Offset", typeof(Int32));
                                                            rxContent[rxPos].Columns.Add("Name", typeof(String));
                                                            rxContent[rxPos].Columns.Add("Type", typeof(String));
                                                            rxContent[rxPos].Columns.Add("Default", typeof(String));
                                                            XmlNodeList fixedPDOList = rxPDOs[k-txPDOs.Count*slotList.Count].SelectNodes("Entry");
                                                            foreach (XmlNode fixedItem in fixedPDOList)
                                                            {
                                                                XmlElement entry = tempXmlDoc.CreateElement("Entry");
                                                                pdo.AppendChild(entry);
                                                                DataRow row = rxContent[rxPos].NewRow();
                                                                foreach (XmlNode cNode in fixedItem.ChildNodes)
                                                                {
                                                                    switch (cNode.Name)
                                                                    {
                                                                        case "Index":
                                                                            if (cNode.Attributes["DependOnSlot"] != null)
                                                                            {
                                                                                if (cNode.Attributes["DependOnSlot"].Value == "true" || cNode.Attributes["DependOnSlot"].Value == "1")
                                                                                    sIndex = "#x" + Convert.ToString(uint.Parse(cNode.InnerText.Substring(2), NumberStyles.HexNumber) + slotIndexIncrement * cnt, 16).PadLeft(4, '0').ToLower();
                                                                                else
                                                                                    sIndex = "#x" + cNode.InnerText.Substring(2).PadLeft(4, '0').ToLower(); 
                                                                            }
                                                                            else
                                                                                sIndex = "#x" + cNode.InnerText.Substring(2).PadLeft(4, '0').ToLower();
                                                                            row["Index"] = sIndex;
                                                                            XmlElement index1 = tempXmlDoc.CreateElement("Index");
                                                                            index1.InnerText = sIndex;
                                                                            entry.AppendChild(index1);
                                                                            break;
                                                                        case "SubIndex":
                                                                            row["SubIndex"] = cNode.InnerText;
                                                                            XmlElement subIndex = tempXmlDoc.CreateElement("SubIndex");
                                                                            subIndex.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(subIndex);
                                                                            break;
                                                                        case "BitLen":
                                                                            row["Size"] = int.Parse(cNode.InnerText);
                                                                            XmlElement bitLen = tempXmlDoc.CreateElement("BitLen");
                                                                            bitLen.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(bitLen);
                                                                            break;
                                                                        case "Name":
                                                                            row["Name"] = cNode.InnerText;
                                                                            XmlElement name = tempXmlDoc.CreateElement("Name");
                                                                            name.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(name);
                                                                            break;
                                                                        case "DataType":
                                                                            row["Type"] = cNode.InnerText;
                                                                            XmlElement dataType = tempXmlDoc.CreateElement("DataType");
                                                                            dataType.InnerText = cNode.InnerText;
                                                                            entry.AppendChild(dataType);
                                                                            break;
                                                                    }
                                                                }
                                                                rxContent[rxPos].Rows.Add(row);
                                                            }
                                                            countPDOContentOffset(rxContent[rxPos]);
                        }
                                                        //cnt 表示从机模块的个数，每个循环结束增1
                        cnt++;
                        // Advances the totals so the next module's PDOs start after these: two tx
                        // PDOs here move the next tx position from 0 to 2.
                        txCnt += txPDOs.Count;
                        rxCnt += rxPDOs.Count;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    }
                    // From here on, txPDOs and rxPDOs are the rebuilt nodes, in the same order as
                    // txPDOSM, rxPDOSM and the tables. Their Index text equals the PDOIndex keys.
                    txPDOs = tempXmlDoc.SelectNodes("Pdos/TxPdos/TxPdo");
                    rxPDOs = tempXmlDoc.SelectNodes("Pdos/RxPdos/RxPdo");
                    // Rx keys are moved past all tx tables to match the joined array below: with
                    // txCnt 2, an rx key that pointed to 0 now points to 2.
                    foreach (XmlNode pdo in rxPDOs)
                        PDOIndex[pdo["Index"].InnerText] += txCnt;
                    // Tx tables come first and rx tables after. If no slot module matched, both
                    // arrays are empty.
                    PDOContent = PDOContent.Concat(rxContent).ToArray();
                }

            }
        }
        /// <summary>
        /// Returns [index, subIndex, size, name, type] for an object. It searches the PDO tables
        /// first, then the device's object dictionary, then defaultDictionary.xml; any field not
        /// found stays "0".
        /// </summary>
        public String[] getFromDictionary(String index, String subIndex, bool readDefault)
        {
            String tempSubIndex = "0";
            String tempSize = "0";
            String tempName = "0";
            String tempType = "0";
            bool found = false;
            // A device with neither PDOs nor a matching slot module has no tables, and the search
            // goes on to the dictionary.
            for (int n = 0; n < PDOContent.Length; n++)
            {
                // Index and subIndex are compared case-insensitively and the first matching row
                // wins. A row without a SubIndex holds an empty value, so an empty subIndex
                // matches it.
                for (int i = 0; i < PDOContent[n].Rows.Count; i++)
                {
                    if (PDOContent[n].Rows[i]["Index"].ToString().ToLower() == index.ToLower() &&
                        PDOContent[n].Rows[i]["SubIndex"].ToString().ToLower() == subIndex.ToLower())
                    {
                        tempSize = PDOContent[n].Rows[i]["Size"].ToString();
                        // A table hit returns the subIndex lowercased, while a dictionary hit
                        // returns the object's own SubIndex text.
                        tempSubIndex = subIndex.ToLower();
                        tempName = PDOContent[n].Rows[i]["Name"].ToString();
                        tempType = PDOContent[n].Rows[i]["Type"].ToString();
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }
            if (!found)
            {
                XmlNodeList objects;
                // Objects come from the device's own Profile, or from the path across the whole
                // file when no device node was kept.
                if (this.deviceNode != null)
                    objects = this.deviceNode.SelectNodes("Profile/Dictionary/Objects/Object"); // get all objects nodes
                else
                    objects = esiFile.SelectNodes("EtherCATInfo/Descriptions/Devices/Device/Profile/Dictionary/Objects/Object"); // get all objects nodes
                // The default file is read when the device lists no objects, and always on the
                // retry that has readDefault set.
                if (objects == null || objects.Count == 0 || readDefault)
                {
                    XmlDocument defaultxmlDoc = new XmlDocument();
                    // The path is relative, so Load resolves it against the process's current
                    // directory and throws if the file is absent.
                    defaultxmlDoc.Load("defaultDictionary.xml");
                    objects = defaultxmlDoc.SelectNodes("Dictionary/Objects/Object");
                    if (objects == null)
                    {
                        string[] error = new string[5];
                        error[0] = index;
                        error[1] = subIndex;
                        error[2] = "0";
                        error[3] = "NULL";
                        error[4] = "NULL";
                        return error;
                    }
                }
                foreach (XmlNode n in objects)
                {
                    // The first child of each Object is taken as its index. The loop does not stop
                    // at a match, so a later object with the same index overwrites the earlier
                    // values.
                    if (String.Equals(n.FirstChild.InnerText, index, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        // Name, Type and BitSize are copied in child order. A SubIndex that
                        // differs from the one asked for clears found and stops reading that
                        // object's remaining children, but values already copied stay.
                        foreach (XmlNode nc in n)
                        {
                            if (!found)
                                break;
                            switch (nc.Name)
                            {
                                case "Name":
                                    tempName = nc.InnerText;
                                    break;
                                case "Type":
                                    tempType = nc.InnerText;
                                    break;
                                case "BitSize":
                                    tempSize = nc.InnerText;
                                    break;
                                case "SubIndex":
                                    // An empty subIndex accepts whatever SubIndex the object
                                    // lists.
                                    if ((subIndex == "") | (subIndex == nc.InnerText))
                                    {
                                        tempSubIndex = nc.InnerText;
                                    }
                                    else
                                    {
                                        found = false;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            // With readDefault set, the array is returned even when nothing matched, so the retry
            // below runs at most once.
            if (found || readDefault)
            {
                String[] tempArr = new String[5];
                tempArr[0] = index;
                tempArr[1] = tempSubIndex;
                tempArr[2] = tempSize;
                tempArr[3] = tempName;
                tempArr[4] = tempType;
                return tempArr;
            }
            else
            {
                // The retry searches the tables again and then the default file.
                return getFromDictionary(index, subIndex, true);
            }

        }
        /// <summary>
        /// Looks up by index alone. The empty subIndex accepts any SubIndex in a dictionary, but in
        /// the PDO tables it matches only rows whose SubIndex is empty.
        /// </summary>
        public String[] getFromDictionary(String index)
        {
            return getFromDictionary(index, "", false);
        }
        /// <summary>
        /// Writes each row's starting bit as the running total of the earlier Size values, and
        /// returns the sum. Sizes 16, 32 and 8 give offsets 0, 16 and 48 and a result of 56; the
        /// row order fixes the layout.
        /// </summary>
        public static int countPDOContentOffset(DataTable dt)
        {
            int pdoSize = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["Offset"] = pdoSize;
                pdoSize += int.Parse(dt.Rows[i]["Size"].ToString());
            }
            return pdoSize;
        }

        /// <summary>
        /// Recomputes recvLength from tx PDOs and sendLength from rx PDOs, and records which PDO
        /// indices each sync manager carries. It needs the tables built from an ESI file, because
        /// it reads sm, PDOIndex and PDOContent.
        /// </summary>
        public void countSendRecvLength()
        {
            // The counter and each SM's bitLength are reset first, so repeated calls give the same
            // totals instead of adding up.
            recvLength = 0;
            for (int i = 0; i < sm.Length; i++)
            {
                if (sm[i] != null)
                {
                    sm[i].bitLength = 0;
                }
            }
            // index is the next pdoIndex slot on the current SM, and curTxSM is the SM of the last
            // PDO assigned.
            int index = 0;
            int curTxSM = -1;
            int PDOCount = 0;
            foreach (XmlNode txpdo in txPDOs)
            {
                // PDOCount is advanced before the check, so PDOCount-1 below is this PDO's
                // position in txPDOSM.
                if (txPDOSM[PDOCount++] == -1)
                    continue;
                foreach (XmlNode pdo in txpdo.ChildNodes)
                {
                    switch (pdo.Name){
                        case "Index":
                            int tempSM = txPDOSM[PDOCount-1];
                            // Consecutive PDOs on one SM fill slots 0, 1, 2, and a change of SM
                            // restarts at slot 0: with Sm values 3, 3, 2 the PDOs land in sm[3]
                            // slots 0 and 1 and then sm[2] slot 0. The Sm value must be a valid
                            // position in sm, and a run can hold at most 16 PDOs.
                            if (curTxSM == tempSM)
                                index++;
                            else
                            {
                                index = 0;
                                curTxSM = tempSM;
                            }
                            sm[tempSM].pdoIndex[index] = pdo.InnerText;
                            int pdoIndex;
                            // The key is lowercased to match PDOIndex. A missing key leaves
                            // pdoIndex at 0, which selects the first table.
                            PDOIndex.TryGetValue(pdo.InnerText.ToLower(), out pdoIndex);
                            // The same size is added to the total and to this SM's bitLength.
                            recvLength += Tools.getPDOSize(PDOContent[pdoIndex]);
                            sm[tempSM].bitLength += Tools.getPDOSize(PDOContent[pdoIndex]);
                            break;
                    }
                }
            }
            // The rx pass repeats the tx logic with fresh counters and adds to sendLength instead.
            sendLength = 0;
            index = 0;
            curTxSM = -1;
            PDOCount = 0;
            foreach (XmlNode rxpdo in rxPDOs)
            {
                if (rxPDOSM[PDOCount++] == -1)
                    continue;
                foreach (XmlNode pdo in rxpdo.ChildNodes)
                {
                    switch (pdo.Name)
                    {
                        case "Index":
                            int tempSM = rxPDOSM[PDOCount - 1];
                            if (curTxSM == tempSM)
                                index++;
                            else
                            {
                                index = 0;
                                curTxSM = tempSM;
                            }
                            // The slot rule is the same as in the tx pass; the rx PDOs of each SM
                            // share its 16 slots.
                            sm[tempSM].pdoIndex[index] = pdo.InnerText;
                            int pdoIndex;
                            PDOIndex.TryGetValue(pdo.InnerText.ToLower(), out pdoIndex);
                            sendLength += Tools.getPDOSize(PDOContent[pdoIndex]);
                            sm[tempSM].bitLength += Tools.getPDOSize(PDOContent[pdoIndex]);
                            break;
                    }
                }
            }
        }
    }
}
