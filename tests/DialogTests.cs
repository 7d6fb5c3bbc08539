/*
 * Drives the hex-edit dialog, the tab control, a tree item, the PDO table helper and the main and
 * about dialogs through window messages or direct handler calls. It then reads the outcome with F
 * at fixed byte offsets and with window queries. Those offsets tie each test to the memory layout
 * of its structure, so moving a field means renumbering the offsets here. The tab key test clears
 * the module-wide postedMessages list before it counts posts.
 */
using System;
using Xunit;
using static AlmeTra.Tests.Ui;

namespace AlmeTra.Tests
{
    public unsafe class DialogTests
    {
        [Fact]
        public void SliderAndOptionBoxesReachTheHexEditor()
        {
            CHexEditDlg* dlg = Dialog();
            CHexEdit* hex = (CHexEdit*)((byte*)dlg + 336);
            int hDlg = Hwnd(dlg), hSlider = F(dlg, 240);
            // TBM_SETPOS (1029) moves the slider to 8; the WM_HSCROLL (276) that follows packs
            // scroll code 5 in the low word and position 8 in the high word, giving 0x80005.
            Module1.SendMessageW(hSlider, 1029u, 1u, 8);
            Module1.SendMessageW(hDlg, 276u, 5u | 8u << 16, hSlider);
            // The slider position becomes the editor's bytes per row, the field SetBytesPerRow
            // writes in the hex editor tests.
            Assert.Equal(8, F(hex, 156));

            Click(hDlg, 1021, 1);
            Click(hDlg, 1024, 1);
            Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { F(dlg, 568), F(dlg, 572), F(dlg, 576), F(dlg, 580) });
            // The flags cross over: dialog 568, 572, 576 and 580 pair with editor 164, 172, 168
            // and 176, the same order SetOptions uses.
            Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { F(hex, 164), F(hex, 172), F(hex, 168), F(hex, 176) });
        }

        [Fact]
        public void RadioGroupAndCheckBoxEnableTheirControls()
        {
            CHexEditDlg* dlg = Dialog();
            int hDlg = Hwnd(dlg);
            // Each offset names a control whose window handle sits 32 bytes further on, so
            // enabled(872) reads the handle at 904.
            Func<int, int> enabled = offset => Module1.IsWindowEnabled(F(dlg, offset + 32));
            // BM_SETCHECK (241) with 0 unchecks radio 1028, so the click on 1029 makes it the
            // choice, recorded as 1 at 584.
            Module1.SendMessageW(Module1.GetDlgItem(hDlg, 1028), 241u, 0u, 0);
            Click(hDlg, 1029, 1);
            Assert.Equal(1, F(dlg, 584));
            Assert.Equal(new[] { 1, 0, 0, 0, 0 }, new[] { enabled(872), enabled(1656), enabled(592), enabled(1000), enabled(1128) });

            // Checking 1036 enables 1000 and 1128 under either radio choice, and clearing it later
            // turns them off again while 1028 stays chosen.
            Click(hDlg, 1036, 1);
            Assert.Equal(new[] { 1, 1 }, new[] { enabled(1000), enabled(1128) });
            Module1.SendMessageW(Module1.GetDlgItem(hDlg, 1029), 241u, 0u, 0);
            Click(hDlg, 1028, 1);
            Assert.Equal(new[] { 0, 0, 1, 1, 1, 1 }, new[] { F(dlg, 584), enabled(872), enabled(1656), enabled(592), enabled(1000), enabled(1128) });
            Click(hDlg, 1036, 0);
            Assert.Equal(new[] { 0, 0 }, new[] { enabled(1000), enabled(1128) });
        }

        [Fact]
        public void ComboBoxChoiceIsKept()
        {
            CHexEditDlg* dlg = Dialog();
            int hCombo = F(dlg, 624);
            // WM_COMMAND (273) carries control 1032 in the low word and CBN_SELCHANGE (1) in the
            // high word; before any CB_SETCURSEL (334) it leaves comboChoice at 255.
            Module1.SendMessageW(Hwnd(dlg), 273u, 1032u | 1u << 16, hCombo);
            Assert.Equal(255, dlg->comboChoice);
            Module1.SendMessageW(hCombo, 334u, 2u, 0);
            Module1.SendMessageW(Hwnd(dlg), 273u, 1032u | 1u << 16, hCombo);
            Assert.Equal(2, dlg->comboChoice);
        }

        static CMyTabCtrl* Tab()
        {
            CMyTabCtrl* tab = Module1.AfxNew<CMyTabCtrl>(CMyTabCtrl.Vtbl);
            Module1.CWnd_Create((CWnd*)tab, null, null, 0u, null, null, 0u, null);
            return tab;
        }

        [Fact]
        public void TabClickAndSelectionChangeSelectTheFocusedTab()
        {
            CMyTabCtrl* tab = Tab();
            int hTab = Hwnd(tab);
            // TCM_SETCURFOCUS (4912) focuses tab 2, and a WM_LBUTTONDOWN (513) at x 100, y 10
            // selects it, as TCM_GETCURSEL (4875) then reports.
            Module1.SendMessageW(hTab, 4912u, 2u, 0);
            Module1.SendMessageW(hTab, 513u, 0u, 10 << 16 | 100);
            Assert.Equal(2, Module1.SendMessageW(hTab, 4875u, 0u, 0));
            Module1.SendMessageW(hTab, 4912u, 1u, 0);
            // -551 is TCN_SELCHANGE; sent in WM_NOTIFY (78) from the tab itself, it selects the
            // newly focused tab 1.
            tagNMHDR nm = new tagNMHDR { hwndFrom = hTab, code = unchecked((uint)-551) };
            Module1.SendMessageW(hTab, 78u, 0ul, (long)&nm);
            Assert.Equal(1, Module1.SendMessageW(hTab, 4875u, 0u, 0));
        }

        [Fact]
        public void TabPreTranslatesKeysAndButtons()
        {
            CMyTabCtrl* tab = Tab();
            int hTab = Hwnd(tab);
            // send passes a tagMSG for window 77 straight to PreTranslateMessage, so no message
            // loop runs; 1 means consumed and 0 means passed on.
            Func<uint, uint, int> send = (message, key) =>
            {
                tagMSG m = new tagMSG { hwnd = 77, message = message, wParam = key };
                return Module1.CMyTabCtrl_PreTranslateMessage(tab, &m);
            };
            Module1.postedMessages.Clear();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { send(256u, 40u), send(256u, 38u), send(256u, 27u) });
            // With 3 at offset 176, Right (39) is passed on and the field is reset to -1.
            F(tab, 176) = 3;
            Assert.Equal(0, send(256u, 39u));
            Assert.Equal(-1, F(tab, 176));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { send(257u, 32u), send(514u, 0u), send(257u, 13u) });
            // Of the nine sends, four post: 1525 with wParam 0 then 1, and 1524 with the source
            // window 77 as wParam and lParam 1 then 0, all addressed to the tab's handle.
            Assert.Equal(new[] { "1525 0 0", "1525 1 0", "1524 77 1", "1524 77 0" },
                Module1.postedMessages.ConvertAll(m => m.message + " " + m.wParam + " " + m.lParam));
            Assert.All(Module1.postedMessages, m => Assert.Equal(hTab, m.hwnd));
        }

        [Fact]
        public void TabColoursOnlyStaticControlsWhileSet()
        {
            CMyTabCtrl* tab = Tab();
            int hDC = Module1.GetDC(Hwnd(tab));
            F(tab, 128) = 0x555;
            Func<uint, long> colour = message => Module1.SendMessageW(Hwnd(tab), message, (ulong)hDC, 0L);
            // WM_CTLCOLORBTN (0x135) gives the default answer; WM_CTLCOLORSTATIC (0x138) matches
            // it until offset 132 is set, and then it answers the colour at 128.
            long standard = colour(0x135u);
            Assert.Equal(standard, colour(0x138u));
            F(tab, 132) = 1;
            Assert.Equal(0x555, colour(0x138u));
            // SetBkMode returns the previous mode, so 1 (TRANSPARENT) shows the static path set
            // the DC transparent; WM_CTLCOLOREDIT (0x133) still gets the default.
            Assert.Equal(1, Module1.SetBkMode(hDC, 2));
            Assert.Equal(standard, colour(0x133u));
        }

        [Fact]
        public void TreeItemCountsItsChildren()
        {
            // Offsets 20 and 24 hold 1000 and 1012, and the expected count of 3 matches their
            // 12-byte gap divided by 4.
            byte* item = stackalloc byte[28];
            F(item, 20) = 1000;
            F(item, 24) = 1012;
            Assert.Equal(3, Module1.TreeCtrlItem_GetChildCount((CSimpleTreeCtrl.TreeCtrlItem*)item));
        }

        [Fact]
        public void MappingEntryGoesAfterTheEarlierPdos()
        {
            pdo_config_t config = new pdo_config_t();
            config.ObjsCnt[0] = 3;
            config.ObjsCnt[1] = 2;
            // Entry 1 of PDO 2 goes to Table[6], after the earlier counts 3 + 2 = 5; the word
            // packs index 0x607A in the high 16 bits, then subindex 0x02, then 32 bits as 0x20.
            Assert.Equal(1, Module1.CZentaNexDlg_SetPdoTableEntry(null, &config, 2, 1, 0x607A, 2, 32));
            Assert.Equal(0x607A0220u, config.Table[6]);
            Assert.Equal(1, Module1.CZentaNexDlg_SetPdoTableEntry(null, &config, 0, 1, 0x6040, 0, 16));
            Assert.Equal(0x60400010u, config.Table[1]);
            config.ObjsCnt[1] = 0;
            // Position 0 of PDO 3, whose slot would be Table[3] (3 + 0 + 0), answers -1 and leaves
            // that word at 0.
            Assert.Equal(-1, Module1.CZentaNexDlg_SetPdoTableEntry(null, &config, 3, 0, 0x6041, 0, 16));
            Assert.Equal(0u, config.Table[3]);
        }

        [Fact]
        public void MainDialogButtonsAndConfigPin()
        {
            CZentaNexDlg* main = Module1.AfxNew<CZentaNexDlg>(null);
            Module1.CWnd_Create((CWnd*)main, null, null, 0u, null, null, 0u, null);
            // The handlers act on the windows whose handles sit at these offsets, so the test
            // stores the handles of items 1001 to 1003 there itself.
            int pin = F(main, 151016) = Module1.GetDlgItem(Hwnd(main), 1001);
            int first = F(main, 151272) = Module1.GetDlgItem(Hwnd(main), 1002);
            int second = F(main, 151400) = Module1.GetDlgItem(Hwnd(main), 1003);
            Module1.CZentaNexDlg_OnFirstRadio(main);
            Assert.Equal(new[] { 1, 0 }, new[] { Check(first), Check(second) });
            Module1.CZentaNexDlg_OnSecondRadio(main);
            Assert.Equal(new[] { 0, 1 }, new[] { Check(first), Check(second) });

            // OnConfigPinClicked copies the box's check state into the module-wide ax9ConfigPin:
            // first 2, then 0.
            Module1.SendMessageW(pin, 241u, 2u, 0);
            Module1.CZentaNexDlg_OnConfigPinClicked(main);
            Assert.Equal(2u, Module1.ax9ConfigPin);
            Module1.SendMessageW(pin, 241u, 0u, 0);
            Module1.CZentaNexDlg_OnConfigPinClicked(main);
            Assert.Equal(0u, Module1.ax9ConfigPin);
            // UpdateConfigPinState disables the box while offset 150576 is 0 and enables it once
            // that value is 1.
            Module1.CZentaNexDlg_UpdateConfigPinState(main);
            Assert.Equal(0, Module1.IsWindowEnabled(pin));
            F(main, 150576) = 1;
            Module1.CZentaNexDlg_UpdateConfigPinState(main);
            Assert.Equal(1, Module1.IsWindowEnabled(pin));

            CAboutDlg* about = Module1.AfxNew<CAboutDlg>(null);
            Module1.CWnd_Create((CWnd*)about, null, null, 0u, null, null, 0u, null);
            Module1.CAboutDlg_OnOK(about);
            Assert.Contains("ended [#" + Hwnd(about) + "=1]", Module1.AfxHostState());
        }
    }
}
