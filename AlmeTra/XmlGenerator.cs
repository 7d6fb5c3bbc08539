/*
 * Builds an EtherCAT network information (ENI) XML file from a list of SlaveInfo records and saves
 * it to eniUserParameter.ENIPath. generateENI first writes the master header and a fixed set of
 * broadcast init commands. It then calls setFMMUMap once to lay out every slave's process data as
 * bit offsets in one image, and as byte addresses in logical windows spaced 0x800 apart from
 * fmmuStartDefault. Next it emits, for each slave, the Info, ProcessData, Mailbox/CoE, InitCmds,
 * PreviousPort and DC elements, then a Cyclic frame built from the commands setFMMUMap counted,
 * then a ProcessImage listing each mapped variable. The array returned by setFMMUMap and the
 * static mailboxAddr.fmmuIndex it sets are the state all later steps share. getLittleEndian and
 * the elementGenerator overloads format register data and build the repeated XML elements.
 */
namespace AlmeTra
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    #region "XmlGenerator"
    /// <summary>
    /// Every member is static and generateENI is the only public one, so the class is used without
    /// an instance; the only shared mutable state between calls is the static
    /// mailboxAddr.fmmuIndex.
    /// </summary>
    class XmlGenerator
    {
        /// <summary>
        /// When false, generateENI moves each slave's ProcessData Send and Recv BitStart forward by
        /// slaves.Count rounded down to a multiple of 8; for example 13 slaves shift by 8 and 7
        /// slaves by 0.
        /// </summary>
        private static bool isBralavex = true;

        /// <summary>
        /// Logical base address of the first cyclic command window; the window of command slot n
        /// starts at fmmuStartDefault + 0x800 * n, both in setFMMUMap and in the Cyclic frame's
        /// Addr values.
        /// </summary>
        private static uint fmmuStartDefault = 0x10000000;
        /// <summary>
        /// Per-device slot produced by setFMMUMap. Index i holds a device's own process-data
        /// addresses; index iFMMU_M, which counts cyclic commands, holds the
        /// cmdType/cmdLength/cmdCount of the i-th cyclic command, so the two uses share one array
        /// of slaves.Count + 2 entries.
        /// </summary>
        private struct mailboxAddr
        {
            /// <summary>
            /// Bit offsets of the slave's outputs and inputs in the process image; generateENI
            /// writes them as BitStart of ProcessData Send/Recv and starts the ProcessImage BitOffs
            /// count from them.
            /// </summary>
            public int sendAddr, recvAddr;
            /// <summary>
            /// Logical byte addresses that the slave's FMMUs map to; they are placed into the data
            /// of the "set fmmu" init commands, encoded as 8 hex digits in little-endian order.
            /// </summary>
            public UInt32 fmmuinputAddr, fmmuoutputAddr;
            /// <summary>
            /// Command code as decimal text ("12", "11" or "10"), set only on command slots;
            /// generateENI writes it as the Cmd of a cyclic frame command and uses "11" to decide
            /// whether the image offset advances.
            /// </summary>
            public string cmdType;
            /// <summary>
            /// cmdLength is the byte size of the slot's logical window; cmdCount is written as the
            /// Cnt of the cyclic command and is tallied per slave as each pass places it.
            /// </summary>
            public int cmdLength, cmdCount;
            /// <summary>
            /// Text of the pass counter lrdlwr at the moment the slave was placed, so all slaves
            /// placed by one pass carry the same value.
            /// </summary>
            public string WcState;
            /// <summary>
            /// Number of command slots filled by the last setFMMUMap call; being static, it lives
            /// outside the returned array, and generateENI reads it as the loop bound of the Cyclic
            /// frame.
            /// </summary>
            static public UInt32 fmmuIndex;
            static public bool start208;
            public bool bLRW;
        }
        /// <summary>
        /// Lays out process data in up to four passes (LRW, LWR, LRD, then the eep_man 0x13FE/0x2
        /// slaves), each filling a new command slot and logical window only if it placed at least
        /// one slave. Two running counters advance per slave: addr_in_m in bits across the whole
        /// image, and addr_in_fmmu_m in bytes within the current window. Each slave's own addresses
        /// go to entry i; the counts of the current command go to entry iFMMU_M.
        /// </summary>
        private static XmlGenerator.mailboxAddr[] setFMMUMap(List<SlaveInfo> slaves)
        {
            // The entries are value-type structs, so writing aMailboxAddr[i].field changes the
            // array element itself; assigning an element to a local and editing that local would
            // leave the array unchanged.
            mailboxAddr[] aMailboxAddr = new mailboxAddr[slaves.Count + 2];
            // Set by the LRW pass so the LWR and LRD passes skip those slaves; the LWR pass leaves
            // it false, so the LRD pass then picks up exactly the slaves the LWR pass placed.
            bool[] isUsed = new bool[slaves.Count];
            // Tells, after each pass, whether any slave was placed; only then is the pass's
            // command slot filled and iFMMU_M advanced, so a pass that places no slave uses no
            // slot or window.
            bool hasFMMU = false;
            int addr_in_m = 0x250; // byte level
            // Byte address within the current logical window; it is reset to the start of the next
            // window each time a pass closes.
            uint addr_in_fmmu_m = fmmuStartDefault;
            // Index of the command slot the current pass fills, which also picks its window
            // fmmuStartDefault + 0x800 * iFMMU_M.
            uint iFMMU_M = 0;
            // Starts at a fixed value and goes up by one when each non-empty pass closes, so
            // WcState differs between passes and is equal within one pass.
            int lrdlwr = 12179;
            // addr_in_m counts bits: it advances by sendLength and recvLength, while
            // addr_in_fmmu_m advances by the same lengths divided by 8; the image therefore starts
            // at bit 0.
            addr_in_m = 0x0;
            hasFMMU = false;

            // LRW
            for (int i = 0; i < slaves.Count; i++)
            {
                // A slave is placed in the shared read/write window when its EEPROM has blockLRW
                // of 0 or its UseLrdLwr flag is false; only the other slaves are left for the LWR
                // and LRD passes.
                if (slaves[i].EEPROM.blockLRW == 0 || slaves[i].UseLrdLwr == false)
                {
                    // Slaves whose eep_man is 0x13FE or 0x2 are skipped here and in the next two
                    // passes, and get their own area in the last pass.
                    if (slaves[i].EEPROM.eep_man != 0x13FE &&
                        slaves[i].EEPROM.eep_man != 0x2)
                    {
                        isUsed[i] = true;
                        // Outputs and inputs of an LRW slave overlay each other: both directions
                        // share one start, and the slot spans the larger of the two lengths.
                        aMailboxAddr[i].sendAddr = addr_in_m;
                        aMailboxAddr[i].recvAddr = addr_in_m;
                        aMailboxAddr[i].fmmuoutputAddr = addr_in_fmmu_m;
                        aMailboxAddr[i].fmmuinputAddr = addr_in_fmmu_m;
                        aMailboxAddr[i].WcState = lrdlwr.ToString();
                        // Worked example with two slaves, (send 16, recv 8) then (send 0, recv
                        // 32): slave 0 gets bit 0 and byte 0x10000000, slave 1 gets bit 16 and
                        // byte 0x10000002, and after both addr_in_m is 48 and addr_in_fmmu_m is
                        // 0x10000006.
                        addr_in_m += (slaves[i].sendLength > slaves[i].recvLength ? slaves[i].sendLength : slaves[i].recvLength);
                        // Integer division truncates, so a 12-bit slave moves the byte address by
                        // only 1; the ToString/Parse round trip turns the int quotient into a
                        // uint.
                        addr_in_fmmu_m += System.UInt32.Parse(((slaves[i].sendLength > slaves[i].recvLength ? slaves[i].sendLength : slaves[i].recvLength) / 8).ToString());
                        hasFMMU = true;
                        // Each LRW slave adds 1 to the command's Cnt, and 2 more when it has both
                        // outputs and inputs, so a two-direction slave counts 3; in the example
                        // above Cnt ends at 3 + 1 = 4.
                        aMailboxAddr[iFMMU_M].cmdCount++;
                        if (Math.Min(slaves[i].sendLength, slaves[i].recvLength) > 0)
                        {
                            aMailboxAddr[iFMMU_M].cmdCount += 2;
                        }
                    }
                }
            }
            if (hasFMMU == true)
            {
                // Closes the LRW pass: cmdLength is the bytes used in this window, 0x10000006 -
                // 0x10000000 = 6 in the example.
                aMailboxAddr[iFMMU_M].cmdType = "12"; // LRW
                aMailboxAddr[iFMMU_M].cmdLength = int.Parse((addr_in_fmmu_m - (fmmuStartDefault + 0x800 * iFMMU_M)).ToString());
                lrdlwr++;
                iFMMU_M++;
                // The next pass starts at the beginning of the next window; with iFMMU_M now 1
                // that is 0x10000800.
                addr_in_fmmu_m = fmmuStartDefault + (UInt32)0x800 * (UInt32)iFMMU_M;
                hasFMMU = false;
            }

            // LWR
            for (int i = 0; i < slaves.Count; i++)
            {
                // Takes every slave the LRW pass left that is not one of the 0x13FE/0x2 slaves;
                // isUsed is not set here, so the LRD pass selects the same slaves again.
                if (isUsed[i] == false &&
                    slaves[i].EEPROM.eep_man != 0x13FE &&
                    slaves[i].EEPROM.eep_man != 0x2)
                {
                    aMailboxAddr[i].sendAddr = addr_in_m;
                    aMailboxAddr[i].recvAddr = addr_in_m;
                    // Only the output FMMU address is set here; fmmuinputAddr of these slaves is
                    // filled in by the LRD pass, in a later window.
                    aMailboxAddr[i].fmmuoutputAddr = addr_in_fmmu_m;
                    aMailboxAddr[i].WcState = lrdlwr.ToString();
                    // The bit offset still advances by the larger length, like in the LRW pass, so
                    // sendAddr and recvAddr point to one slot sized for both directions.
                    addr_in_m += (slaves[i].sendLength > slaves[i].recvLength ? slaves[i].sendLength : slaves[i].recvLength);
                    // The window address advances by the output bytes only, because this window
                    // carries only outputs.
                    addr_in_fmmu_m += System.UInt32.Parse((slaves[i].sendLength / 8).ToString());
                    hasFMMU = true;
                    // One count per slave for a write-only command, unlike the 1 or 3 counted per
                    // slave in the LRW pass.
                    aMailboxAddr[iFMMU_M].cmdCount++;
                }
            }
            if (hasFMMU == true)
            {
                // Closes the LWR pass the same way as LRW, but with command code "11" and the
                // window length being the sum of output bytes.
                aMailboxAddr[iFMMU_M].cmdType = "11"; // LWR
                aMailboxAddr[iFMMU_M].cmdLength = int.Parse((addr_in_fmmu_m - (fmmuStartDefault + 0x800 * iFMMU_M)).ToString());
                lrdlwr++;
                iFMMU_M++;
                addr_in_fmmu_m = fmmuStartDefault + (UInt32)0x800 * (UInt32)iFMMU_M;
                hasFMMU = false;
            }

            // LRD
            for (int i = 0; i < slaves.Count; i++)
            {
                // Selects the same slaves as the LWR pass and marks them used; they now get an
                // input FMMU address in a fresh window.
                if (isUsed[i] == false &&
                    slaves[i].EEPROM.eep_man != 0x13FE &&
                    slaves[i].EEPROM.eep_man != 0x2)
                {
                    isUsed[i] = true;
                    // sendAddr and recvAddr are not set in this pass, so advancing addr_in_m below
                    // only moves where the 0x13FE/0x2 area starts in the image.
                    aMailboxAddr[i].fmmuinputAddr = addr_in_fmmu_m;
                    addr_in_m += slaves[i].recvLength;
                    // The window address advances by the input bytes only; e.g. inputs of 32 and 8
                    // bits put the two slaves 4 bytes apart.
                    addr_in_fmmu_m += System.UInt32.Parse((slaves[i].recvLength / 8).ToString());
                    hasFMMU = true;
                    aMailboxAddr[iFMMU_M].cmdCount++;
                }
            }
            if (hasFMMU == true)
            {
                // Closes the LRD pass with command code "10"; cmdLength is the sum of input bytes
                // in this window.
                aMailboxAddr[iFMMU_M].cmdType = "10"; // LRD
                aMailboxAddr[iFMMU_M].cmdLength = int.Parse((addr_in_fmmu_m - (fmmuStartDefault + 0x800 * iFMMU_M)).ToString());
                lrdlwr++;
                iFMMU_M++;
                addr_in_fmmu_m = fmmuStartDefault + (UInt32)0x800 * (UInt32)iFMMU_M;
                hasFMMU = false;
            }

            // The 0x13FE/0x2 slaves use two windows at once, outputs in slot iFMMU_M and inputs in
            // slot iFMMU_M + 1, so the byte offsets into each window are tracked separately.
            uint in_pdo_addr = 0, out_pdo_addr = 0;
            // Unlike the earlier passes, send and receive bit offsets advance independently here,
            // both starting where the image ended after the LRD pass.
            int send_addr = addr_in_m, recv_addr = addr_in_m;
            // vendor-specific slaves get a separate LWR and LRD area
            for (int i = 0; i < slaves.Count; i++)
            {
                if (slaves[i].EEPROM.eep_man == 0x13FE ||
                    slaves[i].EEPROM.eep_man == 0x2)
                {
                    isUsed[i] = true;
                    aMailboxAddr[i].sendAddr = send_addr;
                    aMailboxAddr[i].recvAddr = recv_addr;
                    // The output byte address is the start of this pass's first window plus the
                    // output bytes of the slaves placed before it in this pass.
                    aMailboxAddr[i].fmmuoutputAddr = fmmuStartDefault + (UInt32)0x800 * (UInt32)iFMMU_M + in_pdo_addr;
                    // The read command of this pass uses index iFMMU_M + 1, up to 4 when every pass
                    // is used. This is why aMailboxAddr needs slaves.Count + 2 entries.
                    aMailboxAddr[i].fmmuinputAddr = fmmuStartDefault + (UInt32)0x800 * (UInt32)(iFMMU_M + 1) + out_pdo_addr;
                    aMailboxAddr[i].WcState = lrdlwr.ToString();
                    // Outputs and inputs advance by their own lengths, so send and receive areas
                    // do not overlay and slaves with unequal lengths get different sendAddr and
                    // recvAddr.
                    send_addr += slaves[i].sendLength;
                    recv_addr += slaves[i].recvLength;
                    in_pdo_addr += System.UInt32.Parse((slaves[i].sendLength / 8).ToString());
                    out_pdo_addr += System.UInt32.Parse((slaves[i].recvLength / 8).ToString());
                    hasFMMU = true;

                    // A direction adds to a command's Cnt only when the slave has data in it, so a
                    // slave with no outputs is not counted in the LWR slot.
                    if (slaves[i].sendLength > 0)
                    {
                        aMailboxAddr[iFMMU_M].cmdCount++;
                    }
                    if (slaves[i].recvLength > 0)
                    {
                        aMailboxAddr[iFMMU_M + 1].cmdCount++;
                    }
                }
            }
            if (hasFMMU == true)
            {
                // Both slots are filled together: the LWR slot's length is the total output bytes
                // and the LRD slot's length is the total input bytes of this pass.
                aMailboxAddr[iFMMU_M].cmdType = "11"; // LWR
                aMailboxAddr[iFMMU_M].cmdLength = int.Parse(in_pdo_addr.ToString());

                aMailboxAddr[iFMMU_M + 1].cmdType = "10"; // LRD
                aMailboxAddr[iFMMU_M + 1].cmdLength = int.Parse(out_pdo_addr.ToString());

                lrdlwr++;
                // iFMMU_M goes up twice because this pass filled two slots; the window address set
                // between the two increments is not used again in this method.
                iFMMU_M++;
                addr_in_fmmu_m = fmmuStartDefault + (UInt32)0x800 * (UInt32)iFMMU_M;
                iFMMU_M++;
                hasFMMU = false;
            }

            // Published through the static field so generateENI knows how many slots to emit; it
            // ranges from 0 (no slaves) to 5 (every pass used).
            XmlGenerator.mailboxAddr.fmmuIndex = iFMMU_M;
            return aMailboxAddr;
        }

        /// <summary>
        /// With isHex true, the input is already a hex string and its first length characters are
        /// reversed two at a time; otherwise it is parsed as a decimal number and handed to the
        /// UInt32 overload.
        /// </summary>
        private static string getLittleEndian(string bigEndianDec, int length, bool isHex)
        {
            string strRet;
            if (isHex == true)
            {
                strRet = "";
                // Example: getLittleEndian("60410010", 8, true) takes the pairs "10", "00", "41",
                // "60" and returns "10004160"; the input must hold at least length characters or
                // Substring throws.
                for (int i = length - 2; i >= 0; i-=2)
                {
                    strRet += bigEndianDec.Substring(i, 2);
                }
                return strRet;
            }
            else
            {
            // UInt32.Parse throws on text that is not a non-negative decimal number that fits 32
            // bits, such as a hex string or an empty value.
            System.UInt32 temp = System.UInt32.Parse(bigEndianDec);

            return XmlGenerator.getLittleEndian(temp, length);
            }
        }
        private static string getLittleEndian(int bigEndianDec, int length)
        {
            // Convert.ToUInt32 throws OverflowException for a negative int, so callers must pass
            // non-negative values.
            System.UInt32 temp = Convert.ToUInt32(bigEndianDec);

            return getLittleEndian(temp, length);

        }
        /// <summary>
        /// Formats the value in lower-case hex, pads it on the left to length digits, then reverses
        /// the byte pairs.
        /// </summary>
        private static string getLittleEndian(UInt32 bigEndianDec, int length)
        {
            string retVal = Convert.ToString(bigEndianDec, 16).PadLeft(length, '0');

            string littleEndian = "";

            // Example: getLittleEndian(1001, 4) formats "3e9", pads to "03e9" and returns "e903";
            // getLittleEndian(0, 16) returns sixteen zeros.
            for (int i = length - 2; i >= 0; i -= 2)
            {
                littleEndian += retVal.Substring(i, 2);
            }

            return littleEndian;
        }

        /// <summary>
        /// Builds a leaf element whose text is set through InnerText, which escapes any markup
        /// characters in it.
        /// </summary>
        private static XmlElement elementGenerator(XmlDocument doc, string name, string innderText)
        {
            XmlElement newElement = doc.CreateElement(name);
            newElement.InnerText = innderText;
            return newElement;
        }

        /// <summary>
        /// Same as the overload below without a nested element, then sets one attribute per name in
        /// attName; attValue needs at least as many entries as attName.
        /// </summary>
        private static XmlElement elementGenerator(XmlDocument doc, string name, string[] subElementName, string[] subElementValue, int CDataId, string[] attName, string[] attValue)
        {
            XmlElement retElement = elementGenerator(doc, name, subElementName, subElementValue, CDataId, null);
            for (int i = 0; i < attName.Length; i++)
            {
                // Used for CoE InitCmd elements, where attributes such as Fixed or CompleteAccess
                // sit on the InitCmd element itself rather than on its children.
                retElement.SetAttribute(attName[i], attValue[i]);
            }
            return retElement;
        }

        /// <summary>
        /// Creates element name with one child per entry of subElementName, in order, with text
        /// from the same index of subElementValue, which must be at least as long. CDataID is
        /// 1-based: the child at position CDataID - 1 gets its text as a CDATA section, and 0 or
        /// any value past the end puts none in CDATA. subElement, if given, is appended after all
        /// those children.
        /// </summary>
        private static XmlElement elementGenerator(XmlDocument doc, string name, string[] subElementName, string[] subElementValue, int CDataID, XmlElement subElement)
        {
            XmlElement retElement = doc.CreateElement(name);

            for (int i = 0; i < subElementName.Length; i++)
            {
                XmlElement newNode = doc.CreateElement(subElementName[i]);

                // Example: with CDataID 3 and names { "Transition", "BeforeSlave", "Comment", ...
                // }, only the Comment text is written as CDATA.
                if (i == CDataID - 1)
                {
                    XmlCDataSection cdata = doc.CreateCDataSection(subElementValue[i]);
                    newNode.AppendChild(cdata);
                }
                else
                    newNode.InnerText = subElementValue[i];

                retElement.AppendChild(newNode);
            }

            // This is how Validate elements end up as the last child of their InitCmd.
            if (subElement != null)
            {
                retElement.AppendChild(subElement);
            }
            return retElement;
        }

        /// <summary>
        /// Builds the whole ENI document in memory and saves it once at the end. The order of
        /// sections matters: the master's InitCmds, then setFMMUMap, then one Slave element per
        /// slave, then Cyclic and ProcessImage, which read the addresses, counters and DC choice
        /// gathered while the slaves were written. Slave i is addressed by position before its
        /// fixed address is set, and by 1001 + i afterwards.
        /// </summary>
        public static void generateENI(List<SlaveInfo> slaves, ENIInfo eniUserParameter)
        {
            // Index of the first slave that takes part in DC; it stays -1 when no slave does, and
            // then the Cyclic frame gets no DC commands.
            int dcRefClockPotential = -1;
            // Counts children already attached per parent number so each further child of the same
            // parent gets the next port letter; it is indexed by EEPROM.parent, which must be
            // below slaves.Count.
            int[] activeports = new int[slaves.Count];


            // Create XmlDocument
            XmlDocument doc = new XmlDocument();

            // Create the XML Declaration, and append it to XML document
            XmlNode declaration = doc.CreateXmlDeclaration("1.0", "ISO-8859-1", null);
            doc.AppendChild(declaration);

            // Create and add the root node EtherCATConfig
            XmlElement EtherCATConfig = doc.CreateElement("EtherCATConfig");
            EtherCATConfig.SetAttribute("Version", "1.3");

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");


            // Creating the attribute with the xsi prefix and the XML Schema instance namespace
            // makes the serializer write the xmlns:xsi declaration on the root element.
            XmlAttribute attribute = doc.CreateAttribute("xsi", "noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            attribute.Value = "EtherCATConfig.xsd";
            EtherCATConfig.SetAttributeNode(attribute);

            doc.AppendChild(EtherCATConfig);
            //Start of Master

            XmlElement Config = doc.CreateElement("Config");
            EtherCATConfig.AppendChild(Config);

            // Create and add the element "Master"
            XmlElement Master = doc.CreateElement("Master");
            Config.AppendChild(Master);

            // Create and add the element "Info"
            XmlElement masterInfo = doc.CreateElement("Info");
            Master.AppendChild(masterInfo);

            XmlElement masterInfoElement = doc.CreateElement("Name");
            // The master's Name is a fixed text, written as CDATA.
            XmlCDataSection masterInfoCdata = doc.CreateCDataSection("Device 2 (EtherCAT)");
            masterInfoElement.AppendChild(masterInfoCdata);
            masterInfo.AppendChild(masterInfoElement);

            // Create and add the Destination element for master
            masterInfoElement = doc.CreateElement("Destination");
            masterInfoElement.InnerText = "010105010000";
            masterInfo.AppendChild(masterInfoElement);

            // Create and add the Source element for master
            masterInfoElement = doc.CreateElement("Source");
            // The master's source MAC is copied verbatim from the user parameters; no format check
            // is made here.
            masterInfoElement.InnerText = eniUserParameter.masterMac;
            masterInfo.AppendChild(masterInfoElement);
            // Create and add the EtherType element for master
            masterInfoElement = doc.CreateElement("EtherType");
            masterInfoElement.InnerText = "a488";
            masterInfo.AppendChild(masterInfoElement);

            // Counts slaves that use FMMU 1 or FMMU 2 with function 3; this count is written as
            // the MailboxStates Count and decides whether that element is emitted at all.
            Int32 occuredMBXSlaves = 0;

            for (int i = 0; i < slaves.Count; i++)
            {
                if (slaves[i].EEPROM.FMMU1func == 3 || slaves[i].EEPROM.FMMU2func == 3)
                {
                    occuredMBXSlaves++;
                }
            }

            XmlElement mailboxStates;

            if (occuredMBXSlaves != 0)
            {
                // MailboxStates is emitted only when at least one slave has such an FMMU;
                // StartAddr is the same number the cyclic "Poll Mailbox State" LRD command reads
                // from.
                mailboxStates = doc.CreateElement("MailboxStates");
                Master.AppendChild(mailboxStates);

                // Create and add the StartAddr element for mailboxstates 
                masterInfoElement = doc.CreateElement("StartAddr");
                masterInfoElement.InnerText = "150994944";
                mailboxStates.AppendChild(masterInfoElement);

                // Create and add the Count element for mailboxstates 
                masterInfoElement = doc.CreateElement("Count");
                masterInfoElement.InnerText = occuredMBXSlaves.ToString();
                mailboxStates.AppendChild(masterInfoElement);
            }

            // Reset so the same variable can hand out StatusBitAddr values 0, 1, 2, ... in slave
            // order while the Mailbox elements are built.
            occuredMBXSlaves = 0;

            // Create and add the element "InitCmds" in master

            XmlElement masterInitCmds = doc.CreateElement("InitCmds");
            Master.AppendChild(masterInitCmds);

            string[] subElementName, subElementName1, subElementName2, subElementName3, subElementName4, subElementName5;
            string[] subElementValue, subElementValue1, subElementValue4, subElementValue5;

            // Three name lists for the master's InitCmds: the second has five Transition entries
            // so one command runs on five transitions, and the third carries DataLength instead of
            // literal Data.
            subElementName = new string[] { "Transition", "BeforeSlave", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
            subElementName1 = new string[] { "Transition", "Transition", "Transition", "Transition", "Transition", "BeforeSlave", "Comment", "Requires", "Cmd", "Adp", "Ado", "DataLength", "Retries" };
            subElementName2 = new string[] { "Transition", "BeforeSlave", "Comment", "Requires", "Cmd", "Adp", "Ado", "DataLength", "Retries" };

            // Master commands address every slave at once with Adp 0; Ado is the register address
            // in decimal and Data is little-endian hex. CDataId 3 puts the Comment text in CDATA.
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "read slave count", "cycle", "7", "0", "304", "0000", "0" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "read slave count", "cycle", "7", "0", "304", "0000", "0" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "enable ECAT IRQ", "cycle", "8", "0", "512", "0400", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "clear configured addresses", "cycle", "8", "0", "16", "0000", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "clear crc register", "cycle", "8", "0", "768", "0000000000000000", "3" }, 3, null));
            // With five Transition names ahead of it, Comment is the 7th child, which is why
            // CDataId is 7 here and 3 elsewhere.
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1, new string[] { "IP", "PI", "BI", "SI", "OI", "1", "clear fmmu", "cycle", "8", "0", "1536", "256", "3" }, 7, null));
            // These two use DataLength, so the register range is cleared by length rather than by
            // a written data string.
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2, new string[] { "IP", "1", "clear sm", "cycle", "8", "0", "2048", "256", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2, new string[] { "IP", "1", "clear dc system time", "cycle", "8", "0", "2320", "32", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "clear dc cycle cfg", "cycle", "8", "0", "2433", "00", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "reset dc speed", "cycle", "8", "0", "2352", "0010", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "configure dc filter", "cycle", "8", "0", "2356", "000c", "3" }, 3, null));
            masterInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "1", "en/disable second physical address", "cycle", "8", "0", "259", "00", "3" }, 3, null));

            int m_fmmuSize;
            mailboxAddr[] aMailboxAddr;
            m_fmmuSize = 0;
            // Must run before the slave loop: ProcessData, the fmmu commands, the Cyclic frame and
            // the ProcessImage all read the addresses and counts it returns, and the Cyclic loop
            // reads the static fmmuIndex it sets.
            aMailboxAddr = setFMMUMap(slaves);

            // Each pass writes one complete Slave element; m_fmmuSize, occuredMBXSlaves,
            // dcRefClockPotential and activeports carry state from one slave to the next.
            for (int i = 0; i < slaves.Count; i++)
            {
                // Create and add the element "Slave" in ENI file
                XmlElement subSlave = doc.CreateElement("Slave");
                Config.AppendChild(subSlave);

                // slave information
                subElementName4 = new string[] { "Name", "PhysAddr", "AutoIncAddr", "Physics", "VendorId", "ProductCode", "RevisionNo", "SerialNo" };
                string subElementValue0 = "Slave " + (i + 1) + " (" + slaves[i].SlaveName + ")";
                // Addresses: PhysAddr is 1001 + i, and AutoIncAddr is 0 for the first slave and
                // 65536 - i otherwise, the 16-bit two's-complement form of -i; e.g. i = 2 gives
                // PhysAddr 1003 and AutoIncAddr 65534.
                subElementValue4 = new string[]
                {
                    subElementValue0,
                    (i + 1001).ToString(),
                    (i==0) ? i.ToString() : (65536-i).ToString(),
                    slaves[i].Physics,
                    slaves[i].VendorId,
                    slaves[i].ProductCode,
                    slaves[i].RevisionNo,
                    slaves[i].SerialNo,
                };
                // CDataId 1 writes the Name, the first child, as CDATA.
                subSlave.AppendChild(
                    elementGenerator(doc, "Info", subElementName4,
                    subElementValue4, 1, null));

                // Create and add the element "ProcessData" in ENI file
                XmlElement subSlaveProcess_Data = doc.CreateElement("ProcessData");
                subElementName5 = new string[] { "BitStart", "BitLength" };

                // Bit offsets from setFMMUMap; for slaves of the LRW and LWR passes the two are
                // equal, for the 0x13FE/0x2 slaves they can differ.
                int addr_in = aMailboxAddr[i].sendAddr, addr_out = aMailboxAddr[i].recvAddr;

                // isBralavex is never changed in this class, so this shift is not applied.
                if (!XmlGenerator.isBralavex)
                {
                    addr_in += (slaves.Count / 8 * 8);
                    addr_out += (slaves.Count / 8 * 8);
                }

                subElementValue5 = new string[] { addr_in.ToString(), slaves[i].sendLength.ToString() };
                // Send and Recv are left out for a direction with zero length, so a slave with no
                // inputs has no Recv element.
                if (slaves[i].sendLength != 0)
                {
                    subSlaveProcess_Data.AppendChild(elementGenerator(doc, "Send"
                , subElementName5, subElementValue5, 0, null));
                }
                subElementValue5 = new string[] { addr_out.ToString(), slaves[i].recvLength.ToString() };
                if (slaves[i].recvLength != 0)
                {
                    subSlaveProcess_Data.AppendChild(elementGenerator(doc, "Recv"
                , subElementName5, subElementValue5, 0, null));
                }

                subElementName5 = new string[] { "Type", "StartAddress", "ControlByte", "Enable", "Pdo" };
                // Writes one SmN element for each sync manager that has at least a first PDO
                // assigned; sm entries that are null or have no first PDO produce nothing.
                for (int j = 0; j < slaves[i].sm.Length; j++)
                {
                    if (slaves[i].sm[j] != null)
                        if (slaves[i].sm[j].pdoIndex[0] != null)
                        {
                            // Finds k, the number of leading non-null PDO indexes, and builds the
                            // element arrays with k Pdo children; pdoIndex must have at least 16
                            // entries.
                            for (int k = 0; k < 16; k++)
                            {
                                if (slaves[i].sm[j].pdoIndex[k] == null)
                                {
                                    // Arrays hold the four fixed fields plus one Pdo entry per
                                    // assigned PDO; with two PDOs, k stops at 2 and the arrays
                                    // have 6 entries.
                                    subElementName5 = new string[k + 4];
                                    subElementValue5 = new string[k + 4];
                                    subElementName5[0] = "Type";
                                    subElementName5[1] = "StartAddress";
                                    subElementName5[2] = "ControlByte";
                                    subElementName5[3] = "Enable";
                                    subElementValue5[0] = slaves[i].sm[j].Type;
                                    subElementValue5[1] = slaves[i].sm[j].StartAddress;
                                    subElementValue5[2] = slaves[i].sm[j].ControlByte;
                                    subElementValue5[3] = slaves[i].sm[j].Enable;
                                    for (int k_index = 0; k_index < (k); k_index++)
                                    {
                                        subElementName5[k_index + 4] = "Pdo";
                                        // Drops the two-character prefix and reads the rest as
                                        // hex, writing the index in decimal; e.g. "#x1a00" becomes
                                        // 6656.
                                        subElementValue5[k_index + 4] = System.UInt32.Parse(slaves[i].sm[j].pdoIndex[k_index].Substring(2),
                                            System.Globalization.NumberStyles.HexNumber).ToString();
                                    }
                                    break;
                                }
                                else if (k == 15)
                                {
                                    subElementName5 = new string[k + 5];
                                    subElementValue5 = new string[k + 5];
                                    subElementName5[0] = "Type";
                                    subElementName5[1] = "StartAddress";
                                    subElementName5[2] = "ControlByte";
                                    subElementName5[3] = "Enable";
                                    subElementValue5[0] = slaves[i].sm[j].Type;
                                    subElementValue5[1] = slaves[i].sm[j].StartAddress;
                                    subElementValue5[2] = slaves[i].sm[j].ControlByte;
                                    subElementValue5[3] = slaves[i].sm[j].Enable;
                                    for (int k_index = 0; k_index < (k + 1); k_index++)
                                    {
                                        subElementName5[k_index + 4] = "Pdo";
                                        subElementValue5[k_index + 4] = System.UInt32.Parse(slaves[i].sm[j].pdoIndex[k_index].Substring(2),
                                            System.Globalization.NumberStyles.HexNumber).ToString();
                                    }
                                    break;
                                }
                            }

                            // The element name carries the sync manager number, e.g. "Sm2" for j =
                            // 2.
                            subSlaveProcess_Data.AppendChild(elementGenerator(doc, "Sm" + j, subElementName5,
                            subElementValue5, 0, null));
                        }
                }

                // Track which sync manager the previous PDO belonged to and how far into that sync
                // manager's pdoIndex list it was; they are not reset between the Tx and Rx loops.
                int preRxPDO = -1;
                int preRxPDOIdx = 0;
                for (int k = 0; k < slaves[i].txPDOs.Count; k++)
                {
                    // The ESI node belongs to another XmlDocument, so it is deep-cloned and
                    // imported before it can be appended to doc.
                    XmlNode txPDO = doc.ImportNode(slaves[i].txPDOs[k].CloneNode(true), true);

                    // For eep_man 0x13FE with Itype 3712, the PDO is copied as it is in the ESI,
                    // with its original Entry children.
                    if (!(slaves[i].EEPROM.eep_man == 0x13FE && slaves[i].EEPROM.Itype == 3712))
                    {
                        // A txPDOSM value of -1 means the PDO is not assigned to a sync manager;
                        // such PDOs are also copied unchanged.
                        if (slaves[i].txPDOSM[k] != -1)
                        {
                            // Removes the ESI Entry children so the entries can be rebuilt from
                            // PDOContent, which may hold a user-edited mapping.
                            XmlNodeList xPDOEntryList = txPDO.SelectNodes("Entry");
                            foreach (XmlNode xPDOEntry in xPDOEntryList)
                            {
                                txPDO.RemoveChild(xPDOEntry);
                            }
                            subElementName = new string[] { "Index", "SubIndex", "BitLen", "Name", "DataType" };
                            int sm;
                            sm = slaves[i].txPDOSM[k];
                            // Consecutive PDOs on the same sync manager take successive pdoIndex
                            // positions, and a change of sync manager restarts at 0; e.g. txPDOSM
                            // values 3, 3 read sm[3].pdoIndex[0] then [1].
                            if (preRxPDO == sm)
                            {
                                preRxPDOIdx++;
                            }
                            else
                            {
                                preRxPDOIdx = 0;
                                preRxPDO = sm;
                            }
                            int idx;
                            // The key is the PDO index in lower case, e.g. "#x1a00"; the return
                            // value is not checked, so a missing key leaves idx at 0 and row table
                            // 0 of PDOContent is used.
                            slaves[i].PDOIndex.TryGetValue(slaves[i].sm[sm].pdoIndex[preRxPDOIdx].ToLower(), out idx);
                            for (int j = 0; j < slaves[i].PDOContent[idx].Rows.Count; j++)
                            {
                                // getFromDictionary returns values ordered like the names above:
                                // position 2 is BitLen, 3 Name and 4 DataType, which the
                                // ProcessImage section reads too.
                                subElementValue = slaves[i].getFromDictionary(slaves[i].PDOContent[idx].Rows[j][0].ToString(), slaves[i].PDOContent[idx].Rows[j][1].ToString(), false);
                                txPDO.AppendChild(elementGenerator(doc, "Entry", subElementName, subElementValue, 0, null));
                            }
                        }
                    }
                    // The PDO is appended whether or not its entries were rebuilt.
                    subSlaveProcess_Data.AppendChild(txPDO);
                }
                for (int k = 0; k < slaves[i].rxPDOs.Count; k++)
                {
                    // Same handling as the TxPDO loop, now for RxPDOs and rxPDOSM.
                    XmlNode rxPDO = doc.ImportNode(slaves[i].rxPDOs[k].CloneNode(true), true);

                    if (!(slaves[i].EEPROM.eep_man == 0x13FE && slaves[i].EEPROM.Itype == 3712))
                    {
                        if (slaves[i].rxPDOSM[k] != -1)
                        {
                            XmlNodeList rPDOEntryList = rxPDO.SelectNodes("Entry");
                            foreach (XmlNode rPDOEntry in rPDOEntryList)
                            {
                                rxPDO.RemoveChild(rPDOEntry);
                            }
                            subElementName = new string[] { "Index", "SubIndex", "BitLen", "Name", "DataType" };
                            int sm;
                            sm = slaves[i].rxPDOSM[k];

                            // Continues from the last sync manager of the Tx loop; since RxPDOs
                            // normally sit on a different sync manager than the last TxPDO, the
                            // position usually restarts at 0 here.
                            if (preRxPDO == sm)
                            {
                                preRxPDOIdx++;
                            }
                            else
                            {
                                preRxPDOIdx = 0;
                                preRxPDO = sm;
                            }
                            int idx;
                            // Same unchecked lookup as in the Tx loop: an unknown key falls back
                            // to row table 0.
                            slaves[i].PDOIndex.TryGetValue(slaves[i].sm[sm].pdoIndex[preRxPDOIdx].ToLower(), out idx);
                            for (int j = 0; j < slaves[i].PDOContent[idx].Rows.Count; j++)
                            {
                                subElementValue = slaves[i].getFromDictionary(slaves[i].PDOContent[idx].Rows[j][0].ToString(), slaves[i].PDOContent[idx].Rows[j][1].ToString(), false);
                                rxPDO.AppendChild(elementGenerator(doc, "Entry", subElementName, subElementValue, 0, null));
                            }
                        }
                    }
                    subSlaveProcess_Data.AppendChild(rxPDO);
                }

                // ProcessData is appended after its children are complete, so Send, Recv, SmN and
                // the PDOs keep the order they were added in.
                subSlave.AppendChild(subSlaveProcess_Data);
                // Create and add the element "Mailbox" in ENI file

                if (slaves[i].slaveMBAtts != null)
                {
                    // Only slaves with mailbox attributes get a Mailbox element; slaveMBAtts being
                    // null also selects the non-mailbox sync manager setup further down.
                    XmlElement subSlaveMailbox = doc.CreateElement("Mailbox");
                    subSlave.AppendChild(subSlaveMailbox);

                    // Copies every attribute from the slave's mailbox description onto the new
                    // element, replacing any attribute of the same name.
                    foreach (XmlAttribute att in slaves[i].slaveMBAtts)
                    {
                        subSlaveMailbox.SetAttribute(att.Name, att.Value);
                    }

                    subElementName5 = new string[] { "Start", "Length" };
                    // Start and Length of the outgoing mailbox come from the EEPROM's write offset
                    // and length.
                    subElementValue5 = new string[] { slaves[i].EEPROM.mbx_wo.ToString(), slaves[i].EEPROM.mbx_l.ToString() };
                    subSlaveMailbox.AppendChild(
                        elementGenerator(doc, "Send", subElementName5,
                        subElementValue5, 0, null));

                    // Slaves with a mailbox-state FMMU get a StatusBitAddr; all others are polled
                    // with PollTime instead.
                    if (slaves[i].EEPROM.FMMU2func == 3 || slaves[i].EEPROM.FMMU1func == 3)
                    {
                        subElementName5 = new string[] { "Start", "Length", "StatusBitAddr" };
                        subElementValue5 = new string[]
                    {
                        slaves[i].EEPROM.mbx_ro.ToString(),
                        slaves[i].EEPROM.mbx_rl.ToString(),
                        (occuredMBXSlaves++).ToString()
                    };
                        subSlaveMailbox.AppendChild(
                            elementGenerator(doc, "Recv", subElementName5,
                            subElementValue5, 0, null));
                    }
                    else
                    {
                        // PollTime is a fixed "50" for every polled slave.
                        subElementName5 = new string[] { "Start", "Length", "PollTime" };
                        subElementValue5 = new string[]
                    {
                        slaves[i].EEPROM.mbx_ro.ToString(),
                        slaves[i].EEPROM.mbx_rl.ToString(),
                        "50"
                    };

                        subSlaveMailbox.AppendChild(
                            elementGenerator(doc, "Recv", subElementName5,
                            subElementValue5, 0, null));
                    }

                    // The two-argument overload writes Protocol with the text "CoE".
                    subSlaveMailbox.AppendChild(
                        elementGenerator(doc, "Protocol", "CoE"));

                    // The CoE element is always written for mailbox slaves; the condition below
                    // only decides whether it gets InitCmds.
                    XmlElement subSubSlaveMailbox = doc.CreateElement("CoE");
                    subSlaveMailbox.AppendChild(subSubSlaveMailbox);
                    // slave initcmds
                    if ((slaves[i].EEPROM.eep_man != 0x13FE ||
                        (slaves[i].EEPROM.eep_id != 0x4830 &&
                        slaves[i].EEPROM.eep_id != 0x4833 &&
                        slaves[i].EEPROM.eep_id != 0x4834 &&
                        slaves[i].EEPROM.eep_id != 0x4817 &&
                        slaves[i].EEPROM.eep_id != 0x4820 &&
                        slaves[i].EEPROM.eep_id != 0x35074)) &&
                        (slaves[i].EEPROM.eep_man != 0x9 || slaves[i].EEPROM.eep_id != 0x13D4F) &&
                        (slaves[i].EEPROM.eep_man != 0x7F7 || slaves[i].EEPROM.eep_id != 0x26483052) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x21321) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x21322) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x21323) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x281) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x282) &&
                        (slaves[i].EEPROM.eep_man != 0x77D || slaves[i].EEPROM.eep_id != 0x283))
                    {
                        // Slaves matching one of the listed eep_man/eep_id pairs get an empty CoE
                        // element: neither the generated PDO commands nor the ESI InitCmds are
                        // written for them.
                        XmlElement slaveMailBoxInitCmds = doc.CreateElement("InitCmds");
                        subSubSlaveMailbox.AppendChild(slaveMailBoxInitCmds);

                        // CoE InitCmd children; CDataId 2 puts the Comment in CDATA, and Fixed="1"
                        // is set as an attribute on each generated command.
                        subElementName5 = new string[] { "Transition", "Comment", "Timeout", "Ccs", "Index", "SubIndex", "Data" };
                        subElementName1 = new string[] { "Fixed" };
                        subElementValue1 = new string[] { "1"};
                        // For this one eep_man/eep_id pair, both PDO assignment objects are
                        // written in one complete access with fixed data, and no remapping is
                        // done.
                        if((slaves[i].EEPROM.eep_man == 0x77D) && (slaves[i].EEPROM.eep_id == 0x6004))
                        {
                            subElementName1 = new string[] { "Fixed", "CompleteAccess" };
                            subElementValue1 = new string[] { "1", "1" };
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "download pdo 0x1C12 index", "0", "1", "7186", "0", "04000116111621163116" }, 2, subElementName1, subElementValue1));
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "download pdo 0x1C13 index", "0", "1", "7187", "0", "0400011a111a211a311a" }, 2, subElementName1, subElementValue1));
                        }
                        else
                        {
                            // Otherwise the assignment objects 0x1C12 (7186) and 0x1C13 (7187) are
                            // zeroed first and their counts written last, so mapping entries are
                            // changed while nothing is assigned.
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "clear sm pdos (0x1C12)", "0", "1", "7186", "0", "00" }, 2, subElementName1, subElementValue1));
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "clear sm pdos (0x1C13)", "0", "1", "7187", "0", "00" }, 2, subElementName1, subElementValue1));

                            // The first PDO assigned to sync manager 3, without its two-character
                            // prefix, picks which mapping objects are rewritten; sm[3] must not be
                            // null here.
                            string retPDOIndex = slaves[i].sm[3].pdoIndex[0] == null ? "" : slaves[i].sm[3].pdoIndex[0].ToString().Substring(2);
                            int retRow;
                            // The switch compares exactly, so upper- and lower-case spellings of
                            // the hex index are listed as separate cases.
                            switch (retPDOIndex)
                            {
                                case "1A00":
                                case "1A01":
                                case "1a00":
                                case "1a01":
                                    // When sync manager 3 starts at 0x1A00 or 0x1A01, each of
                                    // 0x1A00 to 0x1A03 that has a PDOContent table is cleared,
                                    // refilled entry by entry, and given its new count.
                                    if (slaves[i].PDOIndex.TryGetValue("#x1a00", out retRow))
                                    {
                                        // 6656 is 0x1A00 in decimal; subindex 0 with data "00"
                                        // sets the entry count to zero before entries are written.
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1A00 entries", "0", "1", "6656", "0", "00" }, 2, subElementName1, subElementValue1));
                                        // One download per mapping row, to subindexes 1, 2, ... in
                                        // row order.
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            // A value such as "#x6041" loses its first two
                                            // characters and becomes "6041".
                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            // Text shorter than four characters is read as decimal
                                            // and written as four hex digits, e.g. "0" becomes
                                            // "0000" and "24" becomes "0018".
                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            // Size is decimal text in bits, written as four hex
                                            // digits: 16 becomes "0010".
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            // Example: index "6041" and size "0010" give
                                            // "60410010", sent reversed as "10004160".
                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1A00 entry", "0", "1", "6656", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }

                                        // The count is written after the entries, as two hex
                                        // digits; 3 rows give "03".
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1A00 entry count", "0", "1", "6656", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }

                                    if (slaves[i].PDOIndex.TryGetValue("#x1a01", out retRow))
                                    {
                                        // 6657 is 0x1A01; the same clear, entries, count sequence
                                        // as for 0x1A00.
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1A01 entries", "0", "1", "6657", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            // Subindex j + 1 again numbers the entries from 1,
                                            // matching their row order in PDOContent.
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1A01 entry", "0", "1", "6657", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }

                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1A01 entry count", "0", "1", "6657", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }

                                    if (slaves[i].PDOIndex.TryGetValue("#x1a02", out retRow))
                                    {
                                        // 6658 is 0x1A02; this object is rewritten only when
                                        // PDOIndex holds the key "#x1a02".
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1A02 entries", "0", "1", "6658", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1A02 entry", "0", "1", "6658", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }

                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1A02 entry count", "0", "1", "6658", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }

                                    if (slaves[i].PDOIndex.TryGetValue("#x1a03", out retRow))
                                    {
                                        // 6659 is 0x1A03, the last of the four input mapping
                                        // objects checked in this case.
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1A03 entries", "0", "1", "6659", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1A03 entry", "0", "1", "6659", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }

                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1A03 entry count", "0", "1", "6659", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }
                                    break;
                                // For 0x1B00 the mapping is rebuilt from the table of sync manager
                                // 3's first PDO rather than from a fixed key.
                                case "1B00":
                                case "1b00":
                                    slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                    new string[] { "PS", "clear pdo 0x1B00 entries", "0", "1", "6912", "0", "00" }, 2, subElementName1, subElementValue1));
                                    // The return value is not checked; if the index is not in
                                    // PDOIndex, retRow stays 0 and table 0 is written.
                                    slaves[i].PDOIndex.TryGetValue(slaves[i].sm[3].pdoIndex[0].ToLower(), out retRow);
                                    for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                    {
                                        string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                        if (tmpIndex.StartsWith("#"))
                                        {
                                            tmpIndex = tmpIndex.Substring(2);
                                        }

                                        if (tmpIndex.Length < 4)
                                        {
                                            tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                        }

                                        string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                        int tmpSizeOrg = int.Parse(tmpSize);
                                        tmpSize = tmpSizeOrg.ToString("x4");

                                        string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1B00 entry", "0", "1", "6912", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                    }

                                    slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                    new string[] { "PS", "download pdo 0x1B00 entry count", "0", "1", "6912", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    break;
                                default:
                                    break;
                            }

                            // Same scheme for outputs, keyed on the first PDO of sync manager 2;
                            // sm[2] must not be null here.
                            retPDOIndex = slaves[i].sm[2].pdoIndex[0] == null ? "" : slaves[i].sm[2].pdoIndex[0].ToString().Substring(2);
                            switch (retPDOIndex)
                            {
                                case "1600":
                                case "1601":
                                    // 5632 is 0x1600; 0x1600 to 0x1603 are each rewritten when
                                    // PDOIndex holds their key.
                                    if (slaves[i].PDOIndex.TryGetValue("#x1600", out retRow))
                                    {
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1600 entries", "0", "1", "5632", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1600 entry", "0", "1", "5632", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }

                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1600 entry count", "0", "1", "5632", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }
                                    if (slaves[i].PDOIndex.TryGetValue("#x1601", out retRow))
                                    {
                                        // 5633 is 0x1601; entries and count follow the same order
                                        // as above.
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1601 entries", "0", "1", "5633", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1601 entry", "0", "1", "5633", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1601 entry count", "0", "1", "5633", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }

                                    if (slaves[i].PDOIndex.TryGetValue("#x1602", out retRow))
                                    {
                                        // 5634 is 0x1602, rewritten only when PDOIndex holds the
                                        // key "#x1602".
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1602 entries", "0", "1", "5634", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1602 entry", "0", "1", "5634", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1602 entry count", "0", "1", "5634", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }
                                    if (slaves[i].PDOIndex.TryGetValue("#x1603", out retRow))
                                    {
                                        // 5635 is 0x1603, the last of the four output mapping
                                        // objects checked in this case.
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "clear pdo 0x1603 entries", "0", "1", "5635", "0", "00" }, 2, subElementName1, subElementValue1));
                                        for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                        {
                                            string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                            if (tmpIndex.StartsWith("#"))
                                            {
                                                tmpIndex = tmpIndex.Substring(2);
                                            }

                                            if (tmpIndex.Length < 4)
                                            {
                                                tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                            }

                                            string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                            int tmpSizeOrg = int.Parse(tmpSize);
                                            tmpSize = tmpSizeOrg.ToString("x4");

                                            string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                            new string[] { "PS", "download pdo 0x1603 entry", "0", "1", "5635", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                        }
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1603 entry count", "0", "1", "5635", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    }
                                    break;
                                // Only the upper-case spelling is listed; 5888 is 0x1700.
                                case "1700":
                                    slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                    new string[] { "PS", "clear pdo 0x1700 entries", "0", "1", "5888", "0", "00" }, 2, subElementName1, subElementValue1));
                                    // As in the 0x1B00 case, the return value is not checked and a
                                    // missing index leads to row table 0.
                                    slaves[i].PDOIndex.TryGetValue(slaves[i].sm[2].pdoIndex[0].ToLower(), out retRow);
                                    for (int j = 0; j < slaves[i].PDOContent[retRow].Rows.Count; j++)
                                    {
                                        string tmpIndex = slaves[i].PDOContent[retRow].Rows[j]["Index"].ToString();

                                        if (tmpIndex.StartsWith("#"))
                                        {
                                            tmpIndex = tmpIndex.Substring(2);
                                        }

                                        if (tmpIndex.Length < 4)
                                        {
                                            tmpIndex = int.Parse(tmpIndex).ToString("x4");
                                        }

                                        string tmpSize = slaves[i].PDOContent[retRow].Rows[j]["Size"].ToString();
                                        int tmpSizeOrg = int.Parse(tmpSize);
                                        tmpSize = tmpSizeOrg.ToString("x4");

                                        string sRetVal = getLittleEndian(tmpIndex + tmpSize, 8, true);
                                        slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                        new string[] { "PS", "download pdo 0x1700 entry", "0", "1", "5888", (j+1).ToString(), sRetVal }, 2, subElementName1, subElementValue1));
                                    }

                                    slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                    new string[] { "PS", "download pdo 0x1700 entry count", "0", "1", "5888", "0", slaves[i].PDOContent[retRow].Rows.Count.ToString("x2") }, 2, subElementName1, subElementValue1));
                                    break;
                                default:
                                    break;
                            }
                            // Assigns only the first PDO of sync manager 2 to 0x1C12:01, so at
                            // most one output PDO is assigned this way.
                            if (slaves[i].sm[2].pdoIndex[0] != null)
                            {
                                slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                new string[] { "PS", "download pdo 0x1C12:01 index", "0", "1", "7186", "1",
                                    getLittleEndian(slaves[i].sm[2].pdoIndex[0].ToString().Substring(2), 4, true) }, 2, subElementName1, subElementValue1));
                            }
                            // The count is written as "01" whether or not subindex 1 was written
                            // just above.
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "download pdo 0x1C12 count", "0", "1", "7186", "0", "01" }, 2, subElementName1, subElementValue1));
                            // Same single-PDO assignment for inputs through 0x1C13:01.
                            if (slaves[i].sm[3].pdoIndex[0] != null)
                            {
                                slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                                new string[] { "PS", "download pdo 0x1C13:01 index", "0", "1", "7187", "1",
                                    getLittleEndian(slaves[i].sm[3].pdoIndex[0].ToString().Substring(2), 4, true) }, 2, subElementName1, subElementValue1));
                            }
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5,
                            new string[] { "PS", "download pdo 0x1C13 count", "0", "1", "7187", "0", "01" }, 2, subElementName1, subElementValue1));
                        }

                        XmlNodeList slaveMailBoxInitCmdsNodeList;
                        // Uses the slave's own Device node when available; otherwise it searches
                        // the whole ESI file and collects InitCmds of every Device in it.
                        if (slaves[i].deviceNode != null)
                        {
                            slaveMailBoxInitCmdsNodeList = slaves[i].deviceNode.SelectNodes("Mailbox/CoE/InitCmd");
                        }
                        else
                            slaveMailBoxInitCmdsNodeList = slaves[i].esiFile.SelectNodes("EtherCATInfo/Descriptions/Devices/Device/Mailbox/CoE/InitCmd");

                        foreach (XmlNode transNodes in slaveMailBoxInitCmdsNodeList)
                        {
                            // Fields missing from an ESI InitCmd are written as empty text.
                            string transition = "", comment = "", index = "", subIndex = "", data = "";
                            foreach (XmlNode transNode in transNodes.ChildNodes)
                            {
                                switch (transNode.Name)
                                {
                                    case "Transition":
                                        transition = transNode.InnerText;
                                        break;
                                    case "Comment":
                                        comment = transNode.InnerText;
                                        break;
                                    case "Index":
                                        if (transNode.InnerText.StartsWith("#x"))
                                        {
                                            // A "#x" index is turned into decimal, e.g. "#x1C12"
                                            // becomes "7186"; other forms are copied as they are.
                                            index = (int.Parse(transNode.InnerText.Substring(2), System.Globalization.NumberStyles.HexNumber)).ToString();
                                        }
                                        else
                                        {
                                            index = transNode.InnerText;
                                        }
                                        break;
                                    case "SubIndex":
                                        subIndex = transNode.InnerText;
                                        break;
                                    case "Data":
                                        data = transNode.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // ESI commands get Timeout "0" and Ccs "1" and, unlike the generated
                            // ones, no Fixed attribute, because the null subElement overload sets
                            // none.
                            slaveMailBoxInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName5, new string[] { transition, comment, "0", "1", index, subIndex, data }, 2, null));
                        }
                    }
                }

                // Register-level init commands for this slave, in the order the transitions need
                // them; many share one command by repeating the Transition child.
                XmlElement slaveInitCmds = doc.CreateElement("InitCmds");
                subSlave.AppendChild(slaveInitCmds);
                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                subElementName2 = new string[] { "Transition", "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                subElementName3 = new string[] { "Transition", "Transition", "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                subElementName4 = new string[] { "Data", "DataMask", "Timeout" };

                // Slaves with a mailbox protocol write 0x11 instead of 0x01 to Ado 288 when set to
                // INIT; the data is little-endian, so "1100" is 0x0011.
                if (slaves[i].EEPROM.mbx_proto == 0)
                {
                    // Cmd 2 with the auto-increment address: the slave may not have its fixed
                    // address yet when these transitions run.
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName3,
                    new string[] { "PI", "BI", "SI", "OI", "set device state to INIT", "cycle", "2",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "288", "0100", "3" }, 5, null));
                }else{
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName3,
                    new string[] { "PI", "BI", "SI", "OI", "set device state to INIT", "cycle", "2",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "288", "1100", "3" }, 5, null));
                }

                // DC-capable slaves, except eep_man 0x13FE with one of three eep_id values, get
                // their DC activation register (Ado 2432) cleared on the way back to INIT.
                if (slaves[i].EEPROM.hasdc != 0)
                {
                    if ((slaves[i].EEPROM.eep_man != 0x13FE ||
                    (slaves[i].EEPROM.eep_id != 0x35074 &&
                    slaves[i].EEPROM.eep_id != 0x35052 &&
                    slaves[i].EEPROM.eep_id != 0x35056)))
                    {
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "SI", "OI", "clear DC activation", "cycle", "2",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "2432", "0000", "3" }, 3, null));
                    }
                }

                // The Validate child checks the state register read at Ado 304 against "0100"
                // under mask "0f00", waiting up to BackToInitTimeout.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2, new string[] { "PI", "SI", "OI", "check device state for INIT", "cycle", "1", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "304","0000","3" }, 4,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "0100", "0f00", slaves[i].BackToInitTimeout }, 0, null)));

                // The BI variant uses the same check with a fixed 10000 timeout instead of a
                // per-slave value.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] {  "BI", "check device state for INIT", "cycle", "1", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "304","0000","3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "0100", "0f00", "10000" }, 0, null)));
                // Adds a Cnt child, written as "1", to the commands that follow.
                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };

                if (slaves[i].EEPROM.mbx_proto == 0)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "IP", "IB", "set device state to INIT", "cycle", "2",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "288", "0100", "1", "3" }, 3, null));
                }
                else
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "IP", "IB", "set device state to INIT", "cycle", "2",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "288", "1100", "1", "3" }, 3, null));
                }
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "IP", "IB", "check device state for INIT", "cycle", "1",
                        (i==0) ? i.ToString() : (65536-i).ToString(),
                        "304", "0000", "1", "3" }, 3,
                        elementGenerator(doc, "Validate", subElementName4, new string[] { "0100", "0f00", slaves[i].PreopTimeout }, 0, null)));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                // Ado 1280 is written with "00" and, later in this list, with "01"; the comments
                // name the two values ECAT and PDI.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                new string[] { "IP", "assign EEPROM to ECAT", "cycle", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1280","00","1","3" }, 2, null));

                subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                // The EEPROM check is a write of a request to Ado 1282 followed by a read of 4
                // bytes at Ado 1288; the two requests differ only in one byte, 08 here and 0a for
                // the product code.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", "check vendor id", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1282","000108000000","1","3" }, 2, null));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };

                subElementName4 = new string[] { "Data", "Timeout" };

                // The expected data is the decimal VendorId as 8 little-endian hex digits; e.g.
                // "2" becomes "00000002" and then "02000000".
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "check vendor id", "cycle", "1", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1288","00000000","1","3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { getLittleEndian(slaves[i].VendorId, 8, false), "100" }, 0, null)));

                subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", "check product code", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1282","00010a000000","1","3" }, 2, null));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };

                // Same pattern for the product code; ProductCode must be decimal text or the parse
                // throws.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName, new string[] { "IP", "check product code", "cycle", "1",(i==0) ? i.ToString() : (65536-i).ToString(),
                        "1288","00000000","1","3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { getLittleEndian(slaves[i].ProductCode, 8, false), "100" }, 0, null)));

                // Writes the fixed address 1001 + i to Ado 16 by position; e.g. i = 0 writes
                // "e903". From here on the slave is addressed by 1001 + i with Cmd 5 or 4.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "IP", "IB", "set physical address", "cycle", "2",(i==0) ? i.ToString() : (65536-i).ToString(),
                        "16",getLittleEndian( (int)(1001+i),4),"1","3" }, 3, null));

                // Slaves whose VendorId text is exactly "1647" get two extra writes; c209 and e803
                // are little-endian words, 2498 and 1000.
                if (slaves[i].VendorId == "1647")
                {
                    subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", "set watchdog divider", "5", (1001+i).ToString(),
                        "1024","c209","1","3" }, 2, null));

                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                  new string[] { "IP", "set SM watchdog", "5", (1001+i).ToString(),
                        "1056","e803","1","3" }, 2, null));

                }

                // mailbox sync managers
                subElementName = new string[] { "Transition", "Transition", "Transition", "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Retries" };
                // Mailbox sync managers 0 and 1 are set up only for slaves with mailbox
                // attributes.
                if (slaves[i].slaveMBAtts != null)
                {
                    // 32 zero hex digits are 16 bytes at Ado 2048, covering sync managers 0 and 1,
                    // which take 8 bytes each.
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                        new string[] { "IP", "IB", "PI", "SI", "OI", "clear sm 0/1 (mailbox out/in)", "5", (1001+i).ToString(), "2048", "00000000000000000000000000000000" ,"3"}, 6, null));

                    subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Retries" };
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                        new string[] { "BI", "clear sm 0/1 (mailbox out/in)", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "2048","00000000000000000000000000000000" ,"3"}, 2, null));
                    subElementName1 = new string[] { "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                    string sSM0Value;
                    // Eight bytes per sync manager: 2-byte start, 2-byte length and 4-byte flags,
                    // each little-endian; e.g. start 0x1000, length 128 and flags 0x00010026 give
                    // "0010" + "8000" + "26000100".
                    sSM0Value = getLittleEndian((int)slaves[i].EEPROM.SM[0].StartAddr, 4)+
                        getLittleEndian((int)slaves[i].EEPROM.SM[0].SMlength, 4)+
                        getLittleEndian(slaves[i].EEPROM.SM[0].SMflags, 8);
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "IP", "IB", "set sm 0 (mailbox out)", "5", (1001+i).ToString(),
                        "2048",sSM0Value,"1","3" }, 3, null));
                    sSM0Value =
                        getLittleEndian((int)slaves[i].EEPROM.SM[1].StartAddr, 4) +
                        getLittleEndian((int)slaves[i].EEPROM.SM[1].SMlength, 4) +
                        getLittleEndian(slaves[i].EEPROM.SM[1].SMflags, 8);
                    // Sync manager n sits at Ado 2048 + 8 * n, so sync manager 1 is at 2056.
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "IP", "IB", "set sm 1 (mailbox in)", "5", (1001+i).ToString(),
                        "2056", sSM0Value, "1", "3" }, 3, null));

                }

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                if (slaves[i].EEPROM.hasdc != 0)
                {
                    if ((slaves[i].EEPROM.eep_man != 0x13FE ||
                    (slaves[i].EEPROM.eep_id != 0x35074 &&
                    slaves[i].EEPROM.eep_id != 0x35052 &&
                    slaves[i].EEPROM.eep_id != 0x35056 )))
                    {
                        // The first slave that reaches this point is marked as reference clock in
                        // its DC element and is the target of the cyclic ARMW and APWR commands.
                        if (dcRefClockPotential == -1)
                        {
                            dcRefClockPotential = i;
                        }

                        // DCCycleTime_ns is decimal text written as 8 little-endian bytes; e.g.
                        // "1000000" is 0xF4240 and becomes "40420f0000000000".
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS","set DC cycle time", "cycle", "5", (1001+i).ToString(),
                        "2464",getLittleEndian(slaves[i].DCCycleTime_ns, 16, false), "1", "3" }, 2, null));

                        // The start time is written as 16 zero digits.
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS","set DC start time", "cycle", "5", (1001+i).ToString(),
                        "2448",getLittleEndian(0, 16), "1", "3" }, 2, null));

                        // Activation is written in PS, after cycle and start time, and cleared
                        // again on IP, PP and, further down, on SP and OP.
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS","set DC activation", "cycle", "5", (1001+i).ToString(),
                        "2432","0003", "1", "3" }, 2, null));

                        subElementName = new string[] { "Transition","Comment","Requires","Cmd", "Adp", "Ado", "Data", "Retries" };
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS", "set DC latch cfg", "cycle", "5", (1001+i).ToString(),
                        "2472","0000", "3" }, 2, null));

                        subElementName1 = new string[] { "Transition", "Transition","Comment","Requires","Cmd", "Adp", "Ado", "Data", "Retries"};
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1, new string[] { "IP", "PP","clear DC activation", "cycle", "5", (1001+i).ToString(),
                        "2432","0000", "3" }, 3, null));
                    }
                }

                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };

                // Number of bytes cleared from Ado 2048 for slaves without a mailbox: 8 per sync
                // manager and at most 24.
                int addrsInOne=0;

                if (slaves[i].slaveMBAtts == null)
                {
                    // The PREOP request here has Retries "300" instead of "3", and Data "0200"
                    // rather than the mailbox form "1200".
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "SP", "OP", "set device state to PREOP", "cycle", "5", (1001+i).ToString(),
                        "288","0200" ,"300" }, 3, null));

                    subElementName = new string[] { "Transition", "Transition", "Transition", "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "DataLength", "Retries" };
                    // Examples: 2 sync managers give 16 bytes and 5 give 24.
                    addrsInOne = slaves[i].sm.Length > 3 ? 24 : slaves[i].sm.Length * 8;
                    if (slaves[i].sm.Length >= 1)
                    {
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "IP", "SP", "SI", "OP", "OI", "clear sms", "5", (1001+i).ToString(),
                            "2048",addrsInOne.ToString(), "3" }, 6, null));
                    }

                    subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Retries" };
                    if (slaves[i].sm.Length >= 1)
                    {
                        // Output sync managers 0 and 1 are cleared with 8 zero bytes each on OS.
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "OS", "clear output sm", "5", (1001+i).ToString(), "2048", "0000000000000000", "3" }, 2, null));
                    }
                    if (slaves[i].sm.Length >= 2)
                    {
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "OS", "clear output sm", "5", (1001+i).ToString(), "2056", "0000000000000000", "3" }, 2, null));
                    }

                    subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                    string dataX;
                    // For slaves with outputs, sync managers 0 and 1 are set only when their
                    // EEPROM start address is non-zero, using the byte length of the matching sm
                    // entry.
                    if (slaves[i].sendLength != 0)
                    {
                        if (slaves[i].EEPROM.SM[0].StartAddr != 0)
                        {
                            dataX = getLittleEndian((int)slaves[i].EEPROM.SM[0].StartAddr, 4)
                                + getLittleEndian(slaves[i].sm[0].bitLength / 8, 4)
                                + getLittleEndian(slaves[i].EEPROM.SM[0].SMflags, 8);
                            slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                                new string[] { "SO", "set sm 0 (outputs)", "5", (1001+i).ToString(),
                                "2048",
                                dataX,
                                "1", "3" }, 2, null));
                        }
                        if (slaves[i].EEPROM.SM[1].StartAddr != 0)
                        {
                            dataX = getLittleEndian((int)slaves[i].EEPROM.SM[1].StartAddr, 4)
                                + getLittleEndian(slaves[i].sm[1].bitLength / 8, 4)
                                + getLittleEndian(slaves[i].EEPROM.SM[1].SMflags, 8);
                            slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                                new string[] { "SO", "set sm 1 (outputs)", "5", (1001+i).ToString(),
                                "2056",
                                dataX,
                                "1", "3" }, 2, null));
                        }
                        // Sync manager 2 is set here only for slaves that also have outputs; a
                        // slave with inputs only takes the else-if below and uses sync manager 0.
                        if (slaves[i].recvLength != 0)
                        {
                            dataX = getLittleEndian((int)slaves[i].EEPROM.SM[2].StartAddr, 4)
                                + getLittleEndian(slaves[i].recvLength / 8, 4)
                                + getLittleEndian(slaves[i].EEPROM.SM[2].SMflags, 8);
                            slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                                new string[] { "PS", "set sm 2 (inputs)", "5", (1001+i).ToString(),
                                "2064",
                                dataX,
                                "1", "3" }, 2, null));
                        }
                    }
                    else if(slaves[i].recvLength != 0){
                        // Input-only slaves put their inputs on sync manager 0, with recvLength /
                        // 8 bytes.
                        dataX = getLittleEndian((int)slaves[i].EEPROM.SM[0].StartAddr, 4) +
                        getLittleEndian(slaves[i].recvLength / 8, 4)
                        + getLittleEndian(slaves[i].EEPROM.SM[0].SMflags, 8);
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "SO", "set sm 0 (inputs)", "5", (1001+i).ToString(),
                            "2048",
                            dataX,
                            "1", "3" }, 2, null));
                    }
                }
                else
                {// Set mailbox slave to op
                    // Mailbox slaves request PREOP with 0x12 (little-endian "1200").
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "SP", "OP", "set device state to PREOP", "cycle", "5", (1001+i).ToString(),
                        "288","1200" ,"300" }, 3, null));

                    subElementName = new string[] { "Transition", "Transition", "Transition", "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "Data","Retries" };

                    // 16 zero bytes from Ado 2064 clear sync managers 2 and 3, leaving the mailbox
                    // sync managers 0 and 1 in place.
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                        new string[] { "IP", "SP", "SI", "OP", "OI", "clear sms", "5", (1001+i).ToString(),
                        "2064", "00000000000000000000000000000000" ,"3"}, 6, null));

                    subElementName = new string[] { "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };

                    string data_out;
                    // Bit 16 of the EEPROM flags is set when sync manager 2 has at least one PDO
                    // assigned and cleared otherwise; e.g. 0x00010064 becomes 0x00000064 when
                    // there is none.
                    uint tmpSMFlags = slaves[i].EEPROM.SM[2].SMflags;
                    if (slaves[i].sm[2] == null || slaves[i].sm[2].pdoIndex[0]==null)
                    {
                        tmpSMFlags = tmpSMFlags & 0xFFFEFFFF;
                    }
                    else
                    {
                        tmpSMFlags = tmpSMFlags | 0x00010000;
                    }
                       // Sync manager 2 carries outputs, so its length is sendLength / 8 bytes.
                       data_out= getLittleEndian((int)slaves[i].EEPROM.SM[2].StartAddr, 4) +//sm start address
                            getLittleEndian(slaves[i].sendLength / 8, 4) +
                            getLittleEndian(tmpSMFlags, 8);//sync manager flags

                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "PS", "set sm 2 (outputs)", "5", (1001+i).ToString(),
                            "2064", data_out, "1", "3" }, 2, null));

                    // The same flag rule for sync manager 3, the input side.
                    tmpSMFlags = slaves[i].EEPROM.SM[3].SMflags;
                    if (slaves[i].sm[3] == null || slaves[i].sm[3].pdoIndex[0] == null)
                    {
                        tmpSMFlags = tmpSMFlags & 0xFFFEFFFF;
                    }
                    else
                    {
                        tmpSMFlags = tmpSMFlags | 0x00010000;
                    }
                    // Sync manager 3 length is recvLength / 8 bytes, written at Ado 2072.
                    data_out = getLittleEndian((int)slaves[i].EEPROM.SM[3].StartAddr, 4) +
                        getLittleEndian(slaves[i].recvLength / 8, 4) +
                        getLittleEndian(tmpSMFlags, 8);
                    
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "PS", "set sm 3 (inputs)", "5", (1001+i).ToString(),
                            "2072", data_out, "1", "3" }, 2, null));

                }

                string varOut;
                string mbxType="";
                // Maps FMMU 0's EEPROM function to the sync manager Type it should bind to; any
                // other value leaves mbxType as it was ("" at this point).
                switch(slaves[i].EEPROM.FMMU0func)
                {
                    case 0:
                        mbxType = "notuse";
                        break;
                    case 1:
                        mbxType = "outputs";
                        break;
                    case 2:
                        mbxType = "inputs";
                        break;
                    case 3:
                        mbxType = "mboxin";
                        break;
                }

                #region "fmmu0"
                // Takes the first sync manager whose Type, ignoring case, matches; the break
                // statements stop after one command, and function values 0 and 3 produce no
                // command here.
                for (int sm = 0; sm < slaves[i].sm.Length; sm++)
                {
                    // The commands below are built with subElementName, which at this point is the
                    // 8-name list set for the sync manager commands above; the values passed must
                    // stay 8 long.
                    if (slaves[i].sm[sm] != null && slaves[i].sm[sm].Type.ToLower() == mbxType)
                    {
                        if (slaves[i].EEPROM.FMMU0func == 1)
                        {
                            if (slaves[i].sm[sm].pdoIndex[0] != null)
                            {
                                // FMMU data in order: 4-byte logical address and 2-byte length in
                                // little-endian order, "0007", the sync manager start as the
                                // physical address, then a tail whose fourth byte is 01 when the
                                // sync manager has PDOs and 00 otherwise.
                                varOut = (
                                getLittleEndian(aMailboxAddr[i].fmmuoutputAddr, 8) +
                                getLittleEndian((slaves[i].sendLength/8), 4) +
                                "0007" +
                                getLittleEndian((int)slaves[i].EEPROM.SM[sm].StartAddr, 4) +
                                "000201000000");
                            }
                            else
                            {
                                varOut = (
                                getLittleEndian(aMailboxAddr[i].fmmuoutputAddr, 8) +
                                getLittleEndian((slaves[i].sendLength / 8), 4) +
                                "0007" +
                                getLittleEndian((int)slaves[i].EEPROM.SM[sm].StartAddr, 4) +
                                "000200000000");
                            }

                            // FMMU n sits at Ado 1536 + 16 * n, so FMMU 0 is at 1536.
                            slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS", "set fmmu 0 (" + mbxType + ")", "5", (1001+i).ToString(),
                                "1536", varOut, "1", "3" }, 2, null));
                            break;
                        }
                        else if (slaves[i].EEPROM.FMMU0func == 2)
                        {
                            if (slaves[i].sm[sm].pdoIndex[0] != null)
                            {
                                // Inputs use the LRD or LRW address fmmuinputAddr, recvLength, and
                                // a tail starting "0001" where outputs use "0002".
                                varOut = (
                                    getLittleEndian(aMailboxAddr[i].fmmuinputAddr, 8) +
                                    getLittleEndian(((slaves[i].recvLength)/8), 4) +
                                    "0007" +
                                    getLittleEndian((int)slaves[i].EEPROM.SM[sm].StartAddr, 4) +
                                    "000101000000");
                            }
                            else
                            {
                                varOut = (
                                    getLittleEndian(aMailboxAddr[i].fmmuinputAddr, 8) +
                                    getLittleEndian(((slaves[i].recvLength) / 8), 4) +
                                    "0007" +
                                    getLittleEndian((int)slaves[i].EEPROM.SM[sm].StartAddr, 4) +
                                    "000100000000");
                            }
                            slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                            new string[] { "PS", "set fmmu 0 (" + mbxType + ")", "5", (1001+i).ToString(),
                                "1536", varOut, "1", "3" }, 2, null));
                            break;

                        }
                    }

                }
                #endregion

                #region "fmmu1"
                // Function 3 writes a mailbox-state FMMU instead, and sets mbxType to "" so the
                // sync manager loop below finds no match for a normal Type.
                switch (slaves[i].EEPROM.FMMU1func)
                {
                    case 0:
                        mbxType = "notuse";
                        break;
                    case 1:
                        mbxType = "outputs";
                        break;
                    case 2:
                        mbxType = "inputs";
                        break;
                    case 3:
                        mbxType = "";
                        subElementName1 = new string[] { "Transition", "Transition","Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                        // Each mailbox-state FMMU maps one bit: byte m_fmmuSize / 8 and bit
                        // m_fmmuSize % 8, both written into the data; e.g. m_fmmuSize 10 gives
                        // byte 01 and bit 02.
                        varOut = getLittleEndian(m_fmmuSize / 8, 2) +
                            "0000090100"+
                            getLittleEndian(m_fmmuSize % 8, 2) +
                            getLittleEndian(m_fmmuSize % 8, 2) +
                            "0d08000101000000";
                        // Counts mailbox-state FMMUs across all slaves; the Cyclic frame later
                        // sizes its mailbox poll from the final value.
                        m_fmmuSize++;

                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                            new string[] { "IP", "IB", "set fmmu 1 (mailbox state)", "5", (1001+i).ToString(),
                            "1552", varOut, "1", "3" }, 3, null));

                        break;
                }
                
                // There is no break here, so every sync manager of a matching Type adds a "set
                // fmmu 1" command; each is built from fmmuinputAddr and recvLength whatever the
                // matched Type was.
                for (int sm = 0; sm < slaves[i].sm.Length; sm++)
                {
                    if (slaves[i].sm[sm] != null && slaves[i].sm[sm].Type.ToLower() == mbxType)
                    {

                        varOut = (
                            getLittleEndian(aMailboxAddr[i].fmmuinputAddr, 8) +
                            getLittleEndian((slaves[i].recvLength/8), 4) +
                            "0007" +
                            getLittleEndian((int)slaves[i].EEPROM.SM[sm].StartAddr, 4) +
                            "000101000000");

                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                        new string[] { "PS", "set fmmu 1 (inputs)", "5", (1001+i).ToString(),
                            "1552", varOut, "1", "3" }, 2, null));
                    }

                }
                #endregion

                #region "fmmu2"
                // FMMU 2 can only be a mailbox-state FMMU here; it takes the next bit, and a slave
                // with function 3 on both FMMU 1 and FMMU 2 uses two bits.
                if (slaves[i].EEPROM.FMMU2func == 3)
                {
                    // Fmmu2 for mailbox state
                    subElementName1 = new string[] { "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                    varOut = 
                        getLittleEndian(m_fmmuSize / 8, 2) +
                        "0000090100" +
                        getLittleEndian(m_fmmuSize % 8, 2) +
                        getLittleEndian(m_fmmuSize % 8, 2) +
                        "0d08000101000000";
                    m_fmmuSize++;

                    // FMMU 2 is at Ado 1568, 16 bytes after FMMU 1.
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "IP", "IB", "set fmmu 2 (mailbox state)", "5", (1001+i).ToString(),
                        "1568", varOut, "1", "3" }, 3, null));
                }
                #endregion

                // Create and add the element "set_safeop" in ENI file
                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                // SAFEOP is requested again when going back from OP to SAFEOP.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "OS",
                        "set device state to SAFEOP", 
                        "cycle", 
                        "5",
                        (1001+i).ToString(),
                        "288","0400","3" }, 2, null));

                subElementName2 = new string[] { "Transition", "Transition", "Transition", "Transition", "Comment", "Cmd", "Adp", "Ado", "Data", "Retries" };
                // FMMU 0 is cleared on every transition out of SAFEOP or OP, for any slave with at
                // least one sync manager entry.
                if (slaves[i].sm.Length >= 1)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2,
                        new string[] { "SP", "SI", "OP", "OI",
                            "clear fmmu 0", 
                            "5", 
                            (1001+i).ToString(),
                            "1536", "00000000000000000000000000000000", "3" }, 5, null));
                }
                // FMMU 1 is cleared on the same transitions when it maps inputs, but on every
                // transition to INIT and BOOT when it is a mailbox-state FMMU.
                if (slaves[i].EEPROM.FMMU1func == 2)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2,
                        new string[] { "SP", "SI", "OP", "OI",
                            "clear fmmu 1", 
                            "5", 
                            (1001+i).ToString(),
                            "1552", "00000000000000000000000000000000", "3" }, 5, null));
                }
                else if (slaves[i].EEPROM.FMMU1func == 3)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2,
                        new string[] {  "PI",
                            "BI",
                            "SI", 
                            "OI",
                            "clear fmmu 1", 
                            "5", 
                            (1001+i).ToString(),
                            "1552", "00000000000000000000000000000000", "3" }, 5, null));
                }

                // A mailbox-state FMMU 2 is cleared on the same transitions as a mailbox-state
                // FMMU 1.
                if (slaves[i].EEPROM.FMMU2func == 3)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName2,
                        new string[] {"PI",
                            "BI",
                            "SI", 
                            "OI",
                            "clear fmmu 2", 
                            "5", 
                            (1001+i).ToString(), 
                            "1568", "00000000000000000000000000000000", "3" }, 5, null));
                }

                // Uses the same DC exclusion rule as the INIT and PS commands above.
                if (slaves[i].EEPROM.hasdc != 0)
                {
                    if ((slaves[i].EEPROM.eep_man != 0x13FE ||
                    (slaves[i].EEPROM.eep_id != 0x35074 &&
                    slaves[i].EEPROM.eep_id != 0x35052 &&
                    slaves[i].EEPROM.eep_id != 0x35056)))
                    {
                        subElementName1 = new string[] { "Transition", "Transition","Comment", "Requires","Cmd", "Adp", "Ado", "Data", "Retries" };
                        slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                        new string[] { "SP", "OP","clear DC activation","cycle", "5", (1001+i).ToString(),
                                "2432","0000",
                                "3" }, 3, null));
                    }
                }

                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                subElementName4 = new string[] { "Data", "DataMask", "Timeout" };
                // Cmd 4 reads 6 bytes at the state register; only the low nibble of the first byte
                // is compared, with mask "0f0000000000".
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "SP", "OP", 
                    "check device state for PREOP", 
                    "cycle", 
                    "4",(1001+i).ToString(),
                    "304",
                    "000000000000","3" }, 3,
                elementGenerator(doc, "Validate", subElementName4, new string[] { "020000000000", "0f0000000000", slaves[i].BackToInitTimeout }, 0, null)));

                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                // Data "01" is the second of the two values written to Ado 1280 in this list; this
                // write runs on IP and IB.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "IP", "IB", "assign EEPROM to PDI", "cycle", "5", (1001+i).ToString(),
                    "1280","01","1","3" }, 3, null));

                // Uses the 8-name list set before the SAFEOP request, so Cnt is absent; with Cmd 2
                // the slave is addressed by position on II.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "II", "assign EEPROM back to ECAT", "cycle", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1280", "00", "3" }, 2, null));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                // Same state request as above, now on IP with a Cnt of 1 and Retries "300";
                // mailbox slaves again write 0x12.
                if (slaves[i].EEPROM.mbx_proto == 0)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", "set device state to PREOP", "cycle", "5",
                        (1001+i).ToString(),
                        "288", "0200", "1", "300" }, 2, null));
                }
                else
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", "set device state to PREOP", "cycle", "5",
                        (1001+i).ToString(),
                        "288", "1200", "1", "300" }, 2, null));
                }
                // The mask "1f" also covers bit 4 of the state byte, so a set bit there fails this
                // check, while the SP/OP check above ignores it.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IP", 
                        "check device state for PREOP", 
                        "cycle", 
                        "4",
                        (1001+i).ToString(),
                        "304", "000000000000", "1", "3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "020000000000", "1f0000000000", slaves[i].PreopTimeout },0, null)));

                subElementName1 = new string[] { "Transition", "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName1,
                    new string[] { "IP", "BI", "assign EEPROM back to ECAT", "cycle", "2", (i==0) ? i.ToString() : (65536-i).ToString(),
                        "1280", "00", "3" }, 3, null));

                // BOOT is 0x03, or 0x13 for slaves with a mailbox protocol.
                if (slaves[i].EEPROM.mbx_proto == 0)
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IB", "set device state to BOOT", "cycle", "5",
                        (1001+i).ToString(),
                        "288", "0300", "1", "3" }, 2, null));
                }
                else
                {
                    slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IB", "set device state to BOOT", "cycle", "5",
                        (1001+i).ToString(),
                        "288", "1300", "1", "3" }, 2, null));
                }
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "IB", 
                        "check device state for BOOT", 
                        "cycle", 
                        "4",
                        (1001+i).ToString(),
                        "304", "000000000000", "1", "3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "030000000000", "1f0000000000", slaves[i].PreopTimeout }, 0, null)));

                // Create and add the element "setSafeOP" in ENI file
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "PS", "set device state to SAFEOP", "cycle", "5", (1001+i).ToString(),
                        "288", "0400", "1", "3" }, 2, null));

                // SAFEOP is checked with SafeopOpTimeout going up on PS, and with
                // BackToSafeopTimeout coming down on OS.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "PS",
                        "check device state for SAFEOP", 
                        "cycle", 
                        "4",
                        (1001+i).ToString(),
                        "304",
                        "000000000000","1","3" },2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "040000000000", "1f0000000000", slaves[i].SafeopOpTimeout }, 0, null)));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Retries" };
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "OS", 
                        "check device state for SAFEOP", 
                        "cycle", 
                        "4",
                        (1001+i).ToString(),
                        "304", "000000000000", "3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "040000000000", "0f0000000000", slaves[i].BackToSafeopTimeout }, 0, null)));

                subElementName = new string[] { "Transition", "Comment", "Requires", "Cmd", "Adp", "Ado", "Data", "Cnt", "Retries" };
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "SO", 
                        "set device state to OP", 
                        "cycle", 
                        "5",
                        (1001+i).ToString(), 
                        "288", "0800", "1", "3" }, 2, null));

                // OP is reached last on SO; its check expects "08" in the state byte.
                slaveInitCmds.AppendChild(elementGenerator(doc, "InitCmd", subElementName,
                    new string[] { "SO", 
                        "check device state for OP", 
                        "cycle", 
                        "4",
                        (1001+i).ToString(), 
                        "304", "000000000000", "1", "3" }, 2,
                    elementGenerator(doc, "Validate", subElementName4, new string[] { "080000000000", "1f0000000000", slaves[i].SafeopOpTimeout }, 0, null)));

                // Create and add the element "PreviousPort" in ENI file
                if (i > 0)
                {
                    // Every slave after the first names the port of its parent it hangs on; the
                    // first slave gets no PreviousPort element.
                    XmlElement previousPort = doc.CreateElement("PreviousPort");
                    subSlave.AppendChild(previousPort);
                    previousPort.SetAttribute("Selected", "1");

                    XmlElement port = doc.CreateElement("Port");
                    previousPort.AppendChild(port);

                    // The number of earlier children of the same parent picks the port: the first
                    // child gets case 0, the second case 1, the third case 2; the counter goes up
                    // in every case.
                    switch (activeports[slaves[i].EEPROM.parent]++)
                    {
                        case 0:
                            if (slaves[i].EEPROM.parent == 0)
                            {
                                // A parent value of 0 gives port B for the first child and port C
                                // for the second, without looking at any slave's port mask.
                                port.InnerText = "B";
                            }
                            else
                            {
                                // Otherwise the parent is slave parent - 1, and its activeports
                                // mask decides; the cases read bit 1 as B, bit 2 as C and bit 3 as
                                // D, so 0x5 (bits 0 and 2) gives C and 0x9 gives D.
                                switch (slaves[slaves[i].EEPROM.parent - 1].EEPROM.activeports)
                                {
                                    case 0x3:
                                    case 0x7:
                                    case 0xb:
                                    case 0xf:
                                        port.InnerText = "B";
                                        break;
                                    case 0x5:
                                    case 0xd:
                                        port.InnerText = "C";
                                        break;
                                    case 0x9:
                                        port.InnerText = "D";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case 1:
                            if (slaves[i].EEPROM.parent == 0)
                            {
                                port.InnerText = "C";
                            }
                            else
                            {
                                // The second child gets the next active port: C for 0x7 and 0xf, D
                                // for 0xb and 0xd; for 0xc, 0xe and masks not listed the Port
                                // element stays empty.
                                switch (slaves[slaves[i].EEPROM.parent - 1].EEPROM.activeports)
                                {
                                    case 0xc:
                                        break;
                                    case 0xe:
                                        break;
                                    case 0x7:
                                    case 0xf:
                                        port.InnerText = "C";
                                        break;
                                    case 0xb:
                                    case 0xd:
                                        port.InnerText = "D";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case 2:
                            // A third child is placed on D without checking the mask, and a fourth
                            // or later child leaves Port empty.
                            port.InnerText = "D";
                            break;
                        default:
                            break;
                    }

                    XmlElement phyaddr = doc.CreateElement("PhysAddr");
                    previousPort.AppendChild(phyaddr);
                    // parent + 1000 equals the fixed address 1001 + (parent - 1) of the parent
                    // slave; a parent value of 0 gives 1000, which no slave in this list is given.
                    phyaddr.InnerText = ((int)slaves[i].EEPROM.parent + 1000).ToString();
                }

                // Slaves without DC, and the excluded eep_man 0x13FE/eep_id combinations, get a DC
                // element saying only that they cannot be reference clock.
                if (slaves[i].EEPROM.hasdc == 0 || (slaves[i].EEPROM.eep_man == 0x13FE &&
                    (slaves[i].EEPROM.eep_id == 0x35074 ||
                        slaves[i].EEPROM.eep_id == 0x35052 ||
                        slaves[i].EEPROM.eep_id == 0x35056)))
                {
                    subElementName = new string[] { "PotentialReferenceClock" };
                    subElementValue = new string[] { "0" };
                    subSlave.AppendChild(elementGenerator(doc, "DC", subElementName,
                            subElementValue, 0, null));
                }
                else
                {
                    subElementName = new string[] { "PotentialReferenceClock", "ReferenceClock", "CycleTime0", "CycleTime1", "ShiftTime" };
                    // Only the slave chosen as dcRefClockPotential gets ReferenceClock 1;
                    // CycleTime0 repeats DCCycleTime_ns, and CycleTime1 and ShiftTime are 0.
                    subSlave.AppendChild(elementGenerator(doc, "DC", subElementName,
                            new string[] { "1", i == dcRefClockPotential ? "1" : "0", slaves[i].DCCycleTime_ns, "0", "0" }, 0, null));
                }
            }

            // Create and add the element "Cyclic" in ENI file

            XmlElement master_Cyclic = doc.CreateElement("Cyclic");
            // One Frame holds all cyclic commands; InputOffs and OutputOffs count bytes in that
            // frame from 0.
            Config.AppendChild(master_Cyclic);

            XmlElement master_Cyclic_Frame = doc.CreateElement("Frame");
            master_Cyclic.AppendChild(master_Cyclic_Frame);

            // Name lists differ by addressing: Adp/Ado for position or fixed addresses, Addr for
            // logical windows, and with or without Cnt.
            subElementName1 = new string[] { "State", "State", "State", "Comment", "Cmd", "Adp", "Ado", "DataLength", "InputOffs", "OutputOffs" };
            subElementName2 = new string[] { "State", "State", "State", "Comment", "Cmd", "Addr", "DataLength", "InputOffs", "OutputOffs" };
            subElementName3 = new string[] { "State", "State", "Comment", "Cmd", "Addr", "DataLength", "Cnt", "InputOffs", "OutputOffs" };
            subElementName = new string[] { "State", "State", "State", "Comment", "Cmd", "Adp", "Ado", "DataLength", "Cnt", "InputOffs", "OutputOffs" };

            // laddr is the running byte offset of the next command's data in the frame; loffs is
            // 0, so each step adds just the data length.
            int laddr = 0;
            int loffs = 0;
            int readDataSlaveMemoryLen = 0;
            // One command per slot filled by setFMMUMap, in pass order; slot n reads the window
            // starting at fmmuStartDefault + 0x800 * n.
            for (UInt32 li_autoincW = 0; li_autoincW < XmlGenerator.mailboxAddr.fmmuIndex; li_autoincW++)
            {
                // Every slot below fmmuIndex had cmdType set by setFMMUMap, so each of them
                // produces a command.
                if (aMailboxAddr[li_autoincW].cmdType != "")
                {
                    // Example: a single LRW slot of length 6 with Cnt 4 is emitted with Addr
                    // 268435456 (0x10000000) and InputOffs/OutputOffs 0.
                    master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName3,
                    new string[] { "SAFEOP", "OP",
                        "PD; LRW;",aMailboxAddr[li_autoincW].cmdType,
                        (fmmuStartDefault + li_autoincW * 0x800).ToString(),
                        aMailboxAddr[li_autoincW].cmdLength.ToString(),
                        aMailboxAddr[li_autoincW].cmdCount.ToString(),
                        laddr.ToString(),
                        laddr.ToString() }, 3, null));
                    // After a write-only command ("11") laddr stays the same, so the next
                    // command's offsets equal those of the LWR command; every other command moves
                    // laddr by its length.
                    if (aMailboxAddr[li_autoincW].cmdType != "11")
                    {
                        laddr += aMailboxAddr[li_autoincW].cmdLength + loffs;
                    }
                }
            }

            readDataSlaveMemoryLen = 2;

            // Reads 2 bytes of the state register from all slaves; Cnt is slaves.Count, since
            // every slave adds one to the counter.
            master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName,
            new string[] { "PREOP", "SAFEOP", "OP",
                "MISC; BRD; AL Status Register",
                "7","0","304",
                readDataSlaveMemoryLen.ToString(),
                slaves.Count.ToString(),
                laddr.ToString(),
                laddr.ToString() }, 4, null));
            // In the example the LRW took bytes 0 to 5 and this read takes 6 to 7, so laddr is now
            // 8.
            laddr += readDataSlaveMemoryLen + loffs;

            // DC commands are added only when some slave was chosen as reference clock in the
            // slave loop.
            if (dcRefClockPotential >= 0)
            {
                readDataSlaveMemoryLen = 4;
                // Cmd 0, a command with no address, puts 4 bytes in the frame at Ado 2304; in the
                // example it takes offsets 8 to 11.
                master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName1,
                new string[] { "PREOP", "SAFEOP", "OP",
                    "DC; NOP; Receive Time Port 1 Register",
                    "0",
                    "0",
                    "2304",
                    readDataSlaveMemoryLen.ToString(),
                    laddr.ToString(),
                    laddr.ToString() }, 4, null));
                laddr += readDataSlaveMemoryLen + loffs;

                readDataSlaveMemoryLen = 4;
                // The ARMW is addressed by position to the reference slave: 0 for the first slave,
                // else 65536 - index, e.g. 65534 for slave 2.
                master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName1,
                new string[] { "PREOP", "SAFEOP", "OP",
                    "DC; ARMW; System Time Register",
                    "13",
                    dcRefClockPotential != 0 ? (65536-dcRefClockPotential).ToString():"0",
                    "2320",
                    readDataSlaveMemoryLen.ToString(),
                    laddr.ToString(),
                    laddr.ToString() }, 4, null));
                laddr += readDataSlaveMemoryLen + loffs;

                readDataSlaveMemoryLen = 4;
                // The same position address with Cmd 2; with both DC reads above, laddr ends 12
                // bytes further on, at 20 in the example.
                master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName1,
                new string[] { "PREOP", "SAFEOP", "OP",
                    "DC; APWR; System Time Register (Bus-Shift)",
                    "2",
                    dcRefClockPotential != 0 ? (65536 - dcRefClockPotential).ToString():"0",
                    "2320",
                    readDataSlaveMemoryLen.ToString(),
                    laddr.ToString(),
                    laddr.ToString() }, 4, null));
                laddr += readDataSlaveMemoryLen + loffs;
            }

            // The mailbox poll is added only when at least one mailbox-state FMMU bit was handed
            // out.
            if (m_fmmuSize != 0)
            {
                // Enough bytes for all bits with a minimum of 2: m_fmmuSize 3 gives 3/8 + 1 = 1,
                // raised to 2; m_fmmuSize 20 gives 3.
                readDataSlaveMemoryLen = m_fmmuSize / 8 + 1;
                if (readDataSlaveMemoryLen == 1)
                    readDataSlaveMemoryLen = 2;

                master_Cyclic_Frame.AppendChild(elementGenerator(doc, "Cmd", subElementName2,
                    new string[] { "PREOP", "SAFEOP", "OP",
                    "MISC; LRD; Poll Mailbox State",
                    "10",
                    "150994944",
                    readDataSlaveMemoryLen.ToString(),
                    laddr.ToString(),
                    laddr.ToString()
                }, 4, null));
                laddr += readDataSlaveMemoryLen + loffs;
            }

            // The process image lists every named PDO entry with its bit offset, inputs first,
            // then outputs.
            XmlElement xmlProcessImage=doc.CreateElement("ProcessImage");
            Config.AppendChild(xmlProcessImage);
            
            {
                XmlElement input = doc.CreateElement("Inputs");
                xmlProcessImage.AppendChild(input);


                XmlElement input_size = doc.CreateElement("ByteSize");
                // ByteSize is written as a fixed 1536 for both inputs and outputs, whatever the
                // slaves need.
                input_size.InnerText = "1536";
                input.AppendChild(input_size);

                subElementName = new string[] { "Name", "DataType", "BitSize", "BitOffs" };
                for (int i = 0; i < slaves.Count; i++)
                {
                    // Inputs are counted from the slave's recvAddr, the same bit offset written as
                    // BitStart of its ProcessData Recv.
                    int addr_in = aMailboxAddr[i].recvAddr;

                    for (int j = 0; j < slaves[i].sm.Length; j++)
                    {
                        // Unlike the FMMU section, the Type is compared with exact case, so only
                        // sync managers of Type "Inputs" are listed here.
                        if (slaves[i].sm[j] != null && slaves[i].sm[j].pdoIndex != null && slaves[i].sm[j].Type == "Inputs")
                        {
                            // Walks the assigned PDOs in order and stops at the first null entry.
                            for (int k = 0; k < slaves[i].sm[j].pdoIndex.Length; k++)
                            {
                                if (slaves[i].sm[j].pdoIndex[k] == null)
                                {
                                    break;
                                }
                                int row = 0;
                                // As elsewhere, an unknown PDO index leaves row at 0, and row
                                // table 0 is listed in its place.
                                slaves[i].PDOIndex.TryGetValue(slaves[i].sm[j].pdoIndex[k].ToLower(), out row);
                                for (int l = 0; l < slaves[i].PDOContent[row].Rows.Count; l++)
                                {
                                    subElementValue = slaves[i].getFromDictionary(slaves[i].PDOContent[row].Rows[l][0].ToString(), slaves[i].PDOContent[row].Rows[l][1].ToString(), false);

                                    string sLog = subElementValue[3];
                                    string sDataType = subElementValue[4];
                                    string sBitLen = subElementValue[2];
                                    // The variable name joins the slave's number and name, a fixed
                                    // mapping text and the entry name.
                                    string sName = "Slave " + (i + 1) + " (" + slaves[i].SlaveName + ")." + "2nd Transmit PDO mapping." + sLog;

                                    // Entries with an empty name, such as padding, are not listed
                                    // but still take up their bits.
                                    if (sLog != "")
                                    {
                                        input.AppendChild(elementGenerator(doc, "Variable", subElementName,
                                            new string[] { sName, sDataType, sBitLen, addr_in.ToString() }, 0, null));
                                    }
                                    // Each entry moves the offset by its BitLen; e.g. 16, 8 and 8
                                    // bits starting at 48 give offsets 48, 64 and 72, and a BitLen
                                    // that is not a number throws.
                                    addr_in += int.Parse(sBitLen);
                                }
                            }
                        }
                    }
                }
            }

            { //output

                XmlElement output = doc.CreateElement("Outputs");
                xmlProcessImage.AppendChild(output);

                XmlElement output_size = doc.CreateElement("ByteSize");
                output_size.InnerText = "1536";
                output.AppendChild(output_size);

                for (int i = 0; i < slaves.Count; i++)
                {
                    // Outputs are counted from sendAddr, the BitStart of the ProcessData Send
                    // element.
                    int addr_in = aMailboxAddr[i].sendAddr;

                    for (int j = 0; j < slaves[i].sm.Length; j++)
                    {
                        // Only sync managers of Type exactly "Outputs" are listed, with the same
                        // rules as for inputs.
                        if (slaves[i].sm[j] != null && slaves[i].sm[j].pdoIndex != null && slaves[i].sm[j].Type == "Outputs")
                        {

                            for (int k = 0; k < slaves[i].sm[j].pdoIndex.Length; k++)
                            {
                                if (slaves[i].sm[j].pdoIndex[k] == null)
                                {
                                    break;
                                }
                                int row = 0;
                                slaves[i].PDOIndex.TryGetValue(slaves[i].sm[j].pdoIndex[k].ToLower(), out row);
                                for (int l = 0; l < slaves[i].PDOContent[row].Rows.Count; l++)
                                {
                                    subElementValue = slaves[i].getFromDictionary(slaves[i].PDOContent[row].Rows[l][0].ToString(), slaves[i].PDOContent[row].Rows[l][1].ToString(), false);

                                    string sLog = subElementValue[3];
                                    string sDataType = subElementValue[4];
                                    string sBitLen = subElementValue[2];
                                    string sName = "Slave " + (i + 1) + " (" + slaves[i].SlaveName + ")." + "2nd Receive PDO mapping." + sLog;

                                    if (sLog != "")
                                    {
                                        output.AppendChild(elementGenerator(doc, "Variable", subElementName,
                                            new string[] { sName, sDataType, sBitLen, addr_in.ToString() }, 0, null));
                                    }
                                    addr_in += int.Parse(sBitLen);
                                }
                            }
                        }
                    }
                }

                // The file is written only here, after both Inputs and Outputs are complete; an
                // exception earlier in generateENI leaves no file written.
                doc.Save(eniUserParameter.ENIPath);
            }
        }
    }
    #endregion
}
