/*
 * Holds Windows dialog and control handlers built on MFC-style wrappers that work on raw object
 * pointers, reading and writing fields at fixed byte offsets. One dialog fills a PDO mapping table
 * and drives a config pin and a pair of radio buttons. Most of the code is a hex editor control
 * whose state (data handle and length, top address, caret address, caret mode, selection, row
 * geometry and column flags) lives in the object and is shared by every CHexEdit_ method. Keys and
 * clicks go through CHexEdit_OnKeyDown or CHexEdit_CalcPos to CHexEdit_Move, which may call
 * CHexEdit_OnVScroll, and every path ends in CHexEdit_RepositionCaret. An options dialog pushes
 * its check boxes and slider into that editor, and a tab control, DC helpers and a tree item child
 * count complete the set.
 */
using System.Windows.Forms;

internal partial class Module1
{
    /// <summary>
    /// Writes one mapping entry into the shared table, where the entries of all PDOs sit back to
    /// back. An entry's slot is the sum of the object counts of the PDOs before u8PdoIdx, plus
    /// u8TblIdx. Returns 1 after writing, or -1 if any earlier PDO has a zero count. The dialog
    /// pointer is not read.
    /// </summary>
    internal static unsafe int CZentaNexDlg_SetPdoTableEntry(CZentaNexDlg* a, pdo_config_t* pConfig, byte u8PdoIdx, byte u8TblIdx, ushort u16Idx, byte u8SubIdx, byte u8BitSize)
    {
        int item;
        ushort* ptr;
        int pdoIdx = 0;
        int earlierEntries = 0;

        // Walks ObjsCnt once for each PDO before the target one. When u8PdoIdx is 0 the loop is
        // skipped and the offset stays 0.
        if (0 < u8PdoIdx)
        {
            ptr = pConfig->ObjsCnt;
            do
            {
                ushort num = *ptr;
                // A zero count among the earlier PDOs stops the walk and nothing is written.
                if (num == 0)
                {
                    return -1;
                }

                earlierEntries = num + earlierEntries;
                pdoIdx = pdoIdx + 1;
                ptr = ptr + 1;
            }
            while (pdoIdx < u8PdoIdx);
        }

        // Example: counts 3 and 2 with u8PdoIdx 2 and u8TblIdx 1 give slot 3 + 2 + 1 = 6. The
        // entry's bytes are: bit size in byte 0, subindex in byte 1, object index as a ushort in
        // bytes 2 and 3.
        item = earlierEntries + u8TblIdx;
        *(ushort*)((byte*)(pConfig->Table + item) + 2) = u16Idx;
        *((byte*)(pConfig->Table + item) + 1) = u8SubIdx;
        *(byte*)(pConfig->Table + item) = u8BitSize;

        // Success is reported as 1, not 0, so callers must test for -1 to detect failure.
        return 1;
    }

    /// <summary>
    /// Copies the controls into the members first (UpdateData with 1), so the flag at 150576
    /// reflects the current UI before it decides whether the control at 150984 is enabled.
    /// </summary>
    internal static unsafe void CZentaNexDlg_UpdateConfigPinState(CZentaNexDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        if (*(int*)((byte*)a + 150576) != 0)
        {
            CWnd_EnableWindow((CWnd*)((byte*)a + 150984), 1);
        }
        else
        {
            CWnd_EnableWindow((CWnd*)((byte*)a + 150984), 0);
        }
    }

    internal static unsafe void azo(CZentaNexDlg* a, CCmdUI* pCmdUI)
    {
    }

    /// <summary>
    /// Reads the check state of the button whose handle is at 151016 and passes it to
    /// AX9_SetConfigPin.
    /// </summary>
    internal static unsafe void CZentaNexDlg_OnConfigPinClicked(CZentaNexDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        // 240 is BM_GETCHECK. It returns 0 for unchecked, 1 for checked or 2 for indeterminate,
        // and that value is passed on unchanged.
        int currentSel = SendMessageW(*(int*)((byte*)a + 151016), 240u, 0u, 0);

        AX9_SetConfigPin((uint)currentSel);
    }

    internal static unsafe void CAboutDlg_OnOK(CAboutDlg* a)
    {
        CDialog_OnOK((CDialog*)a);
    }

    internal static unsafe void azu(CAboutDlg* a)
    {
    }

    internal static unsafe void CZentaNexDlg_OnFirstRadio(CZentaNexDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        // BM_SETCHECK checks the first button and clears the second, so the pair stays exclusive.
        // CZentaNexDlg_OnSecondRadio does the reverse.
        SendMessageW(*(int*)((byte*)a + 151272), 241u, 1u, 0);
        SendMessageW(*(int*)((byte*)a + 151400), 241u, 0u, 0);

        CWnd_UpdateData((CWnd*)a, 0);
    }

    internal static unsafe void CZentaNexDlg_OnSecondRadio(CZentaNexDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        SendMessageW(*(int*)((byte*)a + 151272), 241u, 0u, 0);
        SendMessageW(*(int*)((byte*)a + 151400), 241u, 1u, 0);

        CWnd_UpdateData((CWnd*)a, 0);
    }

    internal static unsafe void azy(CAboutDlg* a)
    {
    }

    /// <summary>
    /// Cuts the resource ID to 16 bits, as a MAKEINTRESOURCE ID requires. It then finds the module
    /// that holds it as RT_BITMAP (type 2) and attaches the loaded handle. The result is whatever
    /// CGdiObject_Attach returns.
    /// </summary>
    internal static unsafe int CBitmap_LoadBitmap(CBitmap* a, uint nIDResource)
    {
        ushort resourceId;

        resourceId = (ushort)nIDResource;

        return CGdiObject_Attach((CGdiObject*)a, (void*)LoadBitmapW(AfxFindResourceHandle(resourceId, 2), resourceId));
    }

    /// <summary>
    /// Every instance shares one map, built on first use by CHexEdit_GetThisMessageMap.
    /// </summary>
    internal static unsafe AFX_MSGMAP* CHexEdit_GetMessageMap(CHexEdit* a)
    {
        return CHexEdit_GetThisMessageMap();
    }

    /// <summary>
    /// Null until the first call to CHexEdit_GetThisMessageMap, then kept for the life of the
    /// process.
    /// </summary>
    private static unsafe AFX_MSGMAP* hexEditMap;

    /// <summary>
    /// The hex editor's message map: key down, vertical and horizontal scroll, the left button
    /// down and up, mouse move, erase background, dialog code, kill focus and size.
    /// </summary>
    internal static unsafe AFX_MSGMAP* CHexEdit_GetThisMessageMap()
    {
        if (hexEditMap == null)
        {
            // The first number of each entry is the Windows message: WM_KEYDOWN 256, WM_VSCROLL
            // 277, WM_HSCROLL 276, WM_LBUTTONDOWN 513, WM_LBUTTONUP 514, WM_MOUSEMOVE 512,
            // WM_ERASEBKGND 20, WM_GETDLGCODE 135, WM_KILLFOCUS 8 and WM_SIZE 5. The AfxSig value
            // selects how the handler is called.
            hexEditMap = AfxMessageMap(
                new AFX_MSGMAP_ENTRY(256u, 0u, 0u, 0u, AfxSig.Key, (void*)(delegate*<CHexEdit*, uint, uint, uint, void>)&CHexEdit_OnKeyDown),
                new AFX_MSGMAP_ENTRY(277u, 0u, 0u, 0u, AfxSig.Scroll, (void*)(delegate*<CHexEdit*, uint, uint, CScrollBar*, void>)&CHexEdit_OnVScroll),
                new AFX_MSGMAP_ENTRY(276u, 0u, 0u, 0u, AfxSig.Scroll, (void*)(delegate*<CHexEdit*, uint, uint, CScrollBar*, void>)&CHexEdit_OnHScroll),
                new AFX_MSGMAP_ENTRY(513u, 0u, 0u, 0u, AfxSig.Mouse, (void*)(delegate*<CHexEdit*, uint, CPoint, void>)&CHexEdit_OnLButtonDown),
                new AFX_MSGMAP_ENTRY(514u, 0u, 0u, 0u, AfxSig.Mouse, (void*)(delegate*<CHexEdit*, uint, CPoint, void>)&CHexEdit_OnLButtonUp),
                new AFX_MSGMAP_ENTRY(512u, 0u, 0u, 0u, AfxSig.Mouse, (void*)(delegate*<CHexEdit*, uint, CPoint, void>)&CHexEdit_OnMouseMove),
                new AFX_MSGMAP_ENTRY(20u, 0u, 0u, 0u, AfxSig.EraseBkgnd, (void*)(delegate*<CHexEdit*, CDC*, int>)&CHexEdit_OnEraseBkgnd),
                new AFX_MSGMAP_ENTRY(135u, 0u, 0u, 0u, AfxSig.DlgCode, (void*)(delegate*<CHexEdit*, uint>)&CHexEdit_OnGetDlgCode),
                new AFX_MSGMAP_ENTRY(8u, 0u, 0u, 0u, AfxSig.Focus, (void*)(delegate*<CHexEdit*, CWnd*, void>)&CHexEdit_OnKillFocus),
                new AFX_MSGMAP_ENTRY(5u, 0u, 0u, 0u, AfxSig.Size, (void*)(delegate*<CHexEdit*, uint, int, int, void>)&CHexEdit_OnSize));
        }

        return hexEditMap;
    }

    /// <summary>
    /// A caret belongs to the window that has focus, so it is destroyed when focus leaves.
    /// CHexEdit_RepositionCaret creates it again on the next caret placement.
    /// </summary>
    internal static unsafe void CHexEdit_OnKillFocus(CHexEdit* a, CWnd* pNewWnd)
    {
        DestroyCaret();

        CWnd_Default((CWnd*)a);
    }

    internal static unsafe void CHexEdit_OnSize(CHexEdit* a, uint nType, int cx, int cy)
    {
        CWnd_Default((CWnd*)a);
    }

    /// <summary>
    /// Scrolls by changing the top address at 136 and leaves the scroll bar thumb on row top /
    /// bytes per row. Handled codes: 0 line up, 1 line down, 2 page up, 3 page down, 5 absolute
    /// row. Nothing happens until a data handle is set at 128.
    /// </summary>
    internal static unsafe void CHexEdit_OnVScroll(CHexEdit* a, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
        if (*(int*)((byte*)a + 128) != 0)
        {
            int prev = *(int*)((byte*)a + 136);
            int bytesPerRow, newTop, pageSize, maxPos;

            switch (nSBCode)
            {
            case 0: // line up
                // Line up subtracts one row and needs the top above 0. Line down adds one row
                // while the top is below length minus one visible page.
                if (prev > 0)
                {
                    *(int*)((byte*)a + 136) = prev - *(int*)((byte*)a + 156);

                    RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
                }

                break;

            case 1: // line down
                bytesPerRow = *(int*)((byte*)a + 156);
                if (prev < *(int*)((byte*)a + 132) - *(int*)((byte*)a + 160) * bytesPerRow)
                {
                    *(int*)((byte*)a + 136) = bytesPerRow + prev;

                    RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
                }

                break;

            case 2: // move to prev page
                if (prev > 0)
                {
                    // Example: top 64, 10 rows of 16 bytes: 64 - 160 is negative, so the top is
                    // clamped to 0.
                    newTop = prev - *(int*)((byte*)a + 160) * *(int*)((byte*)a + 156);

                    *(int*)((byte*)a + 136) = newTop >= 0
                        ? newTop
                        : 0;

                    RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
                }

                break;

            case 3: // move to next page
                // Example: length 1000 and a 160-byte page give a maximum top of 840. From top
                // 800, 960 is clamped to 840.
                pageSize = *(int*)((byte*)a + 160) * *(int*)((byte*)a + 156);

                maxPos = *(int*)((byte*)a + 132) - pageSize;
                if (prev < maxPos)
                {
                    newTop = prev + pageSize;

                    *(int*)((byte*)a + 136) =
                        newTop <= maxPos
                            ? newTop
                            : maxPos;

                    RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
                }

                break;

            // SB_THUMBPOSITION is ignored, because the row was already applied through
            // SB_THUMBTRACK (5) while dragging.
            case 4: // SB_THUMBPOSITION
                break;

            case 5: // move to given position
                *(int*)((byte*)a + 136) = *(int*)((byte*)a + 156) * (int)nPos;
                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            // Bar 1 is SB_VERT, and the last argument redraws the bar.
            SetScrollPos(*(int*)((byte*)a + 32), 1, *(int*)((byte*)a + 136) / *(int*)((byte*)a + 156), 1);

            // When the scroll did not come from caret movement (180 == 0), the caret is shifted by
            // the same number of bytes so it keeps its screen row. CHexEdit_Move and
            // CHexEdit_OnKeyDown set 180 to 1 because they place the caret themselves.
            if (*(int*)((byte*)a + 180) == 0)
            {
                *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) + (*(int*)((byte*)a + 136) - prev);
            }

            // Runs after every scroll code, including ignored ones, so the caret is shown or
            // hidden to match the new top.
            CHexEdit_RepositionCaret(a, *(int*)((byte*)a + 140));
        }
    }

    internal static unsafe void CHexEdit_OnHScroll(CHexEdit* a, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
    }

    /// <summary>
    /// 4 is DLGC_WANTALLKEYS. The dialog then passes Tab and the arrow keys to the control, so
    /// CHexEdit_OnKeyDown can handle them.
    /// </summary>
    internal static unsafe uint CHexEdit_OnGetDlgCode(CHexEdit* a)
    {
        return 4u;
    }

    /// <summary>
    /// Offset 32 of CREATESTRUCTW is the style. 3145728 is WS_VSCROLL | WS_HSCROLL, so the control
    /// always has both scroll bars.
    /// </summary>
    internal static unsafe int CHexEdit_PreCreateWindow(CHexEdit* a, tagCREATESTRUCTW* cs)
    {
        *(int*)((byte*)cs + 32) = *(int*)((byte*)cs + 32) | 3145728;

        return CWnd_PreCreateWindow((CWnd*)a, cs);
    }

    internal static unsafe int CHexEdit_Create(CHexEdit* a, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID, CCreateContext* pContext)
    {
        void* font;

        // Creates the window with the same two scroll bar styles forced on. Then, only if creation
        // succeeded, it sends the font held in the member at 188.
        int ret = CWnd_Create((CWnd*)a, lpszClassName, lpszWindowName, dwStyle | 3145728u, rect, pParentWnd, nID, pContext);
        if (ret != 0)
        {
            CFont* pFont = (CFont*)((byte*)a + 188);
            if (pFont == null)
            {
                font = null;
            }
            else
            {
                // Offset 4 of a GDI wrapper holds its handle, here the HFONT.
                font = *(int**)((byte*)pFont + 4);
            }

            // 48 is WM_SETFONT. lParam 1 asks the control to redraw with the new font.
            SendMessageW(*(int*)((byte*)a + 32), 48u, font, 1);
        }

        return ret;
    }

    /// <summary>
    /// Returning nonzero tells Windows the background is handled, so the default erase does not
    /// run.
    /// </summary>
    internal static unsafe int CHexEdit_OnEraseBkgnd(CHexEdit* a, CDC* pDC)
    {
        return 1;
    }

    /// <summary>
    /// The arguments go to the fields out of parameter order: address to 164, hex to 172, ascii to
    /// 168, wideAddress to 176. 204 is set to 1 here and in CHexEdit_SetBytesPerRow whenever the
    /// layout settings change.
    /// </summary>
    internal static unsafe void CHexEdit_SetOptions(CHexEdit* a, int address, int hex, int ascii, int wideAddress)
    {
        *(int*)((byte*)a + 172) = hex;
        *(int*)((byte*)a + 168) = ascii;
        *(int*)((byte*)a + 164) = address;
        *(int*)((byte*)a + 176) = wideAddress;

        *(int*)((byte*)a + 204) = 1;
    }

    /// <summary>
    /// The flag at 204 marks the layout as changed, the same flag CHexEdit_SetOptions sets.
    /// </summary>
    internal static unsafe void CHexEdit_SetBytesPerRow(CHexEdit* a, int bpr)
    {
        *(int*)((byte*)a + 156) = bpr;
        *(int*)((byte*)a + 204) = 1;
    }

    internal static unsafe void CHexEdit_OnMouseMove(CHexEdit* a, uint nFlags, CPoint point)
    {
    }

    /// <summary>
    /// Maps a client point to a cell and updates the caret address at 140 and mode at 144 as a side
    /// effect. Columns are tried in the order address, hex, text, and only those whose flags (164,
    /// 172, 168) are set. A point outside every column, below the visible rows or past the data
    /// returns (-1, -1) and leaves the caret unchanged.
    /// </summary>
    internal static unsafe CPoint* CHexEdit_CalcPos(CHexEdit* a, CPoint* pCell, int x, int y)
    {
        // The pixel y becomes a row using the line height at 196. The test allows row 160 itself,
        // one past the last full row.
        y = y / *(int*)((byte*)a + 196);
        if (y >= 0 && y <= *(int*)((byte*)a + 160))
        {
            int charWidth;
            int bytesPerRow = *(int*)((byte*)a + 156);
            int rowOffset = bytesPerRow * y;

            // A row that starts beyond the data length holds no bytes.
            if (rowOffset > *(int*)((byte*)a + 132))
            {
                pCell->x = -1;
                pCell->y = -1;

                return pCell;
            }

            charWidth = *(int*)((byte*)a + 200);
            // Converts the pixel x to a 1-based character column. Example: width 8 and x 20 give
            // (8 + 20) / 8 = 3.
            x = (charWidth + x) / charWidth;

            int columnStart;

            if (*(int*)((byte*)a + 164) != 0)
            {
                int addressWidth;

                if (*(int*)((byte*)a + 176) == 0)
                {
                    addressWidth = 4;
                }
                else
                {
                    addressWidth = 8;
                }

                // Any click within the first 4 or 8 characters selects the row's first byte in
                // mode 0, the address mode.
                if (x <= addressWidth)
                {
                    *(int*)((byte*)a + 140) = *(int*)((byte*)a + 136) + rowOffset;
                    *(int*)((byte*)a + 144) = 0;

                    pCell->x = 0;
                    pCell->y = y;

                    return pCell;
                }
            }
            if (*(int*)((byte*)a + 172) != 0)
            {
                // The hex column starts at pixel 208, converted to characters. Each byte takes 3
                // characters, two digits and a space.
                columnStart = *(int*)((byte*)a + 208) / charWidth;

                if (x < bytesPerRow * 3 + columnStart)
                {
                    // A column that is not a multiple of 3 is moved back one character.
                    if (x - x / 3 * 3 != 0)
                    {
                        x = x - 1;
                    }

                    *(int*)((byte*)a + 140) = (x - columnStart) / 3 + *(int*)((byte*)a + 136) + rowOffset;
                    *(int*)((byte*)a + 144) = x / 3 + x & 1 | 2;

                    pCell->x = x;
                    pCell->y = y;

                    return pCell;
                }
            }
            if (*(int*)((byte*)a + 168) != 0)
            {
                // The text column starts at pixel 212 and takes one character a byte. The test
                // also allows one column past the row's last byte.
                columnStart = *(int*)((byte*)a + 212) / charWidth;

                if (x <= columnStart + bytesPerRow)
                {
                    *(int*)((byte*)a + 140) = *(int*)((byte*)a + 136) - columnStart + rowOffset + x;

                    *(int*)((byte*)a + 144) = 1;

                    pCell->x = x;
                    pCell->y = y;

                    return pCell;
                }
            }

            pCell->x = -1;
            pCell->y = -1;

            return pCell;
        }

        pCell->x = -1;
        pCell->y = -1;

        return pCell;
    }

    /// <summary>
    /// The caret spans the whole address column, 4 or 8 characters, as in CHexEdit_CalcPos. A
    /// thread owns a single caret, so the old one is destroyed first.
    /// </summary>
    internal static unsafe void CHexEdit_CreateAddressCaret(CHexEdit* a)
    {
        int addressWidth;

        DestroyCaret();

        if (*(int*)((byte*)a + 176) == 0)
        {
            addressWidth = 4;
        }
        else
        {
            addressWidth = 8;
        }

        CreateCaret(*(int*)((byte*)a + 32), 0, *(int*)((byte*)a + 200) * addressWidth, *(int*)((byte*)a + 196));
    }

    /// <summary>
    /// A caret one character wide and one line tall, used in the text and hex modes.
    /// </summary>
    internal static unsafe void CHexEdit_CreateEditCaret(CHexEdit* a)
    {
        DestroyCaret();

        CreateCaret(*(int*)((byte*)a + 32), 0, *(int*)((byte*)a + 200), *(int*)((byte*)a + 196));
    }

    /// <summary>
    /// Left button down: the caret goes to the cell CHexEdit_CalcPos finds (a click outside every
    /// column leaves it where it is) and the selection is cleared.
    /// </summary>
    internal static unsafe void CHexEdit_OnLButtonDown(CHexEdit* a, uint nFlags, CPoint point)
    {
        CPoint cell;

        // The returned cell is not used. The caret address and mode written by CHexEdit_CalcPos
        // are what move the caret.
        CHexEdit_CalcPos(a, &cell, point.x, point.y);
        CHexEdit_SetSel(a, -1, -1);
        CHexEdit_RepositionCaret(a, *(int*)((byte*)a + 140));
    }

    internal static unsafe void CHexEdit_OnLButtonUp(CHexEdit* a, uint nFlags, CPoint point)
    {
        if (*(int*)((byte*)a + 148) != -1)
        {
            ReleaseCapture();
        }

        CWnd_Default((CWnd*)a);
    }

    /// <summary>
    /// Handles the editing keys. Shift with a movement key extends the selection from an anchor at
    /// 148 to the caret. The same key without Shift clears the selection first. Insert and Delete
    /// change the data, and other keys only restore the flag.
    /// </summary>
    internal static unsafe void CHexEdit_OnKeyDown(CHexEdit* a, uint nChar, uint nRepCnt, uint nFlags)
    {
        int length;
        // 16 is VK_SHIFT. The sign bit of GetKeyState is set while the key is down.
        int keyState = GetKeyState(16) & int.MinValue;
        int bytesPerRow;
        int currentPos;
        int currentMode;

        // Saves the scroll-origin flag at 180 and holds it at 1 during the key, so scrolls started
        // here do not shift the caret. The saved value is restored at the end.
        int flagTemp = *(int*)((byte*)a + 180);

        *(int*)((byte*)a + 180) = 1;

        switch ((int)nChar)
        {
        // Tab switches between the hex modes and the text mode. Mode 0 also goes to hex. Move(0,
        // 0) then only repositions the caret.
        case 9: // Tab
            switch (*(int*)((byte*)a + 144))
            {
            case 0:
                *(int*)((byte*)a + 144) = 2;
                break;

            case 1:
                *(int*)((byte*)a + 144) = 2;
                break;

            case 2:
            case 3:
                *(int*)((byte*)a + 144) = 1;
                break;
            }

            CHexEdit_Move(a, 0, 0);

            break;

        case 33: // Page Up
            if (keyState != 0)
            {
                // The anchor is set only when no selection exists. Repeated Shift keys then keep
                // extending from the first caret position.
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_OnVScroll(a, 2u, 0u, null);
                CHexEdit_Move(a, 0, 0);

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_OnVScroll(a, 2u, 0u, null);
            CHexEdit_Move(a, 0, 0);

            break;

        case 34: // Page Down
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_OnVScroll(a, 3u, 0u, null);
                CHexEdit_Move(a, 0, 0);

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_OnVScroll(a, 3u, 0u, null);
            CHexEdit_Move(a, 0, 0);

            break;

        case 35: // End
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                // 17 is VK_CONTROL. Ctrl+End puts the caret on the last byte and scrolls so that
                // its row is near the bottom.
                if ((GetKeyState(17) & int.MinValue) != 0)
                {
                    length = *(int*)((byte*)a + 132);
                    *(int*)((byte*)a + 140) = length - 1;
                    bytesPerRow = *(int*)((byte*)a + 156);

                    // Example: length 1000, 16 bytes per row, 10 rows: (8 + 1000) / 16 - 10 = 53.
                    // The top becomes 848, so bytes 848 to 1007 are in view.
                    CHexEdit_OnVScroll(a, 5u, (uint)((bytesPerRow / 2 + length) / bytesPerRow - *(int*)((byte*)a + 160)), null);
                    CHexEdit_Move(a, 0, 0);
                }
                else
                {
                    bytesPerRow = *(int*)((byte*)a + 156);
                    *(int*)((byte*)a + 140) = (*(int*)((byte*)a + 140) / bytesPerRow + 1) * bytesPerRow - 1;
                    length = *(int*)((byte*)a + 132);

                    if (*(int*)((byte*)a + 140) > length)
                    {
                        *(int*)((byte*)a + 140) = length - 1;
                    }

                    CHexEdit_Move(a, 0, 0);
                }

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);
                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);

            if ((GetKeyState(17) & int.MinValue) != 0)
            {
                length = *(int*)((byte*)a + 132);
                *(int*)((byte*)a + 140) = length - 1;

                // When the int at 184 is nonzero, Ctrl+End scrolls to row 0 instead of the end.
                if (*(int*)((byte*)a + 184) != 0)
                {
                    CHexEdit_OnVScroll(a, 5u, 0u, null);
                }
                else
                {
                    bytesPerRow = *(int*)((byte*)a + 156);

                    CHexEdit_OnVScroll(a, 5u, (uint)((bytesPerRow / 2 + length) / bytesPerRow - *(int*)((byte*)a + 160)), null);
                }

                CHexEdit_Move(a, 0, 0);
            }
            else
            {
                bytesPerRow = *(int*)((byte*)a + 156);
                *(int*)((byte*)a + 140) = (*(int*)((byte*)a + 140) / bytesPerRow + 1) * bytesPerRow - 1;
                length = *(int*)((byte*)a + 132);

                if (*(int*)((byte*)a + 140) > length)
                {
                    *(int*)((byte*)a + 140) = length - 1;
                }

                CHexEdit_Move(a, 0, 0);
            }

            break;

        case 36: // Home
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                if ((GetKeyState(17) & int.MinValue) != 0)
                {
                    CHexEdit_OnVScroll(a, 5u, 0u, null);
                    CHexEdit_Move(a, 0, 0);
                }
                else
                {
                    bytesPerRow = *(int*)((byte*)a + 156);
                    *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) / bytesPerRow * bytesPerRow;

                    CHexEdit_Move(a, 0, 0);
                }

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);

            if ((GetKeyState(17) & int.MinValue) != 0)
            {
                CHexEdit_OnVScroll(a, 5u, 0u, null);

                *(int*)((byte*)a + 140) = 0;
                CHexEdit_Move(a, 0, 0);
            }
            else
            {
                bytesPerRow = *(int*)((byte*)a + 156);
                *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) / bytesPerRow * bytesPerRow;

                CHexEdit_Move(a, 0, 0);
            }

            break;

        case 37: // Left
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_Move(a, -1, 0);

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_Move(a, -1, 0);

            break;

        case 38: // Up
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_Move(a, 0, -1);

                *(int*)((byte*)a + 152) = *(int*)((byte*)a + 140);

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_Move(a, 0, -1);

            break;

        case 39: // Right
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_Move(a, 1, 0);

                currentPos = *(int*)((byte*)a + 140);

                *(int*)((byte*)a + 152) = currentPos;

                currentMode = *(int*)((byte*)a + 144);

                // In the hex modes the selection end is one past the caret, so the byte under the
                // caret is included.
                if (currentMode == 2 || currentMode == 3)
                {
                    *(int*)((byte*)a + 152) = currentPos + 1;
                }

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_Move(a, 1, 0);

            break;

        case 40: // Down
            if (keyState != 0)
            {
                if (*(int*)((byte*)a + 148) == -1)
                {
                    *(int*)((byte*)a + 148) = *(int*)((byte*)a + 140);
                }

                CHexEdit_Move(a, 0, 1);

                currentPos = *(int*)((byte*)a + 140);

                *(int*)((byte*)a + 152) = currentPos;

                currentMode = *(int*)((byte*)a + 144);

                if (currentMode == 2 || currentMode == 3)
                {
                    *(int*)((byte*)a + 152) = currentPos + 1;
                }

                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

                break;
            }

            CHexEdit_SetSel(a, -1, -1);
            CHexEdit_Move(a, 0, 1);

            break;

        case 45: // Insert
            // Inserts as many zero bytes as are selected, or 1 byte when there is no selection.
            // With no selection both ends are -1, so the length is 0, which is raised to 1.
            int selLen = *(int*)((byte*)a + 152) - *(int*)((byte*)a + 148);

            if (1 > selLen)
            {
                selLen = 1;
            }

            CHexEdit_InsertBytes(a, *(int*)((byte*)a + 140), selLen);
            RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);

            break;

        case 46: // Delete
            // A selection is cleared as a whole. Otherwise the byte under the caret is removed.
            if (*(int*)((byte*)a + 148) != -1)
            {
                CHexEdit_OnEditClear(a);
            }
            else
            {
                currentPos = *(int*)((byte*)a + 140);

                CHexEdit_DeleteBytes(a, currentPos, currentPos + 1);
                RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
            }

            break;
        }

        *(int*)((byte*)a + 180) = flagTemp;
    }

    /// <summary>
    /// Moves the caret by x bytes across and y rows down, following the mode. It keeps the caret
    /// inside the data, scrolls one line if the caret left the visible rows, then places the caret.
    /// </summary>
    internal static unsafe void CHexEdit_Move(CHexEdit* a, int x, int y)
    {
        // In the hex modes x steps between the two digits, changing the address only when it
        // crosses a byte: from mode 2 left goes to the previous byte's mode 3, and from mode 3
        // right goes to the next byte's mode 2.
        switch (*(int*)((byte*)a + 144))
        {
        // Address mode ignores movement, and the caret is neither clamped nor placed again.
        case 0:
            return;

        // Example: caret 20, 16 bytes per row, y 1 gives 36.
        case 1:
            *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) + (*(int*)((byte*)a + 156) * y + x);
            break;

        case 2:
            if (x != 0)
            {
                *(int*)((byte*)a + 144) = 3;
            }

            if (x == -1)
            {
                *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) - 1;
            }

            *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) + *(int*)((byte*)a + 156) * y;
            break;

        case 3:
            if (x != 0)
            {
                *(int*)((byte*)a + 144) = 2;
            }

            if (x == 1)
            {
                *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) + 1;
            }

            *(int*)((byte*)a + 140) = *(int*)((byte*)a + 140) + *(int*)((byte*)a + 156) * y;
            break;
        }

        // A move before the start is clamped to byte 0.
        if (*(int*)((byte*)a + 140) < 0)
        {
            *(int*)((byte*)a + 140) = 0;
        }

        int position = *(int*)((byte*)a + 140);

        // A move past the end is undone. Example: length 30, caret 20 moved down to 36 goes back
        // to 36 - 16 = 20.
        if (position >= *(int*)((byte*)a + 132))
        {
            *(int*)((byte*)a + 140) = position - *(int*)((byte*)a + 156) * y - x;
        }

        *(int*)((byte*)a + 180) = 1;

        // The flag at 180 is 1 during these scrolls, so CHexEdit_OnVScroll does not also shift the
        // caret. Each scroll moves only one row.
        if (*(int*)((byte*)a + 140) < *(int*)((byte*)a + 136))
        {
            CHexEdit_OnVScroll(a, 0u, 0u, null);
        }

        if (*(int*)((byte*)a + 140) >= *(int*)((byte*)a + 160) * *(int*)((byte*)a + 156) + *(int*)((byte*)a + 136))
        {
            CHexEdit_OnVScroll(a, 1u, 0u, null);
        }

        *(int*)((byte*)a + 180) = 0;

        CHexEdit_RepositionCaret(a, *(int*)((byte*)a + 140));
    }

    /// <summary>
    /// Sets the selection to start..end (-1, -1 clears it), ordered, and redraws.
    /// </summary>
    internal static unsafe void CHexEdit_SetSel(CHexEdit* a, int start, int end)
    {
        *(int*)((byte*)a + 148) = start;
        *(int*)((byte*)a + 152) = end;

        CHexEdit_NormalizeSel(a);

        RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
    }

    /// <summary>
    /// Creates the caret that fits the mode (CHexEdit_CreateAddressCaret in mode 0,
    /// CHexEdit_CreateEditCaret otherwise) and places it on the address's cell, the inverse of
    /// CHexEdit_CalcPos: row (address - top) / bytes per row, column from the hex start at 208 (3
    /// characters a byte, one more in mode 3) or from the text start at 212 (one a byte). An
    /// address off the visible rows hides the caret.
    /// </summary>
    internal static unsafe void CHexEdit_RepositionCaret(CHexEdit* a, int address)
    {
        int mode = *(int*)((byte*)a + 144);
        int offset = address - *(int*)((byte*)a + 136);
        int bytesPerRow = *(int*)((byte*)a + 156);
        int charWidth = *(int*)((byte*)a + 200);
        int row, column, x;

        // The caret is created again on every call, because its width depends on the mode.
        if (mode == 0)
        {
            CHexEdit_CreateAddressCaret(a);
        }
        else
        {
            CHexEdit_CreateEditCaret(a);
        }

        // Example: top 32, address 53, 16 bytes per row: offset 21 gives row 1, column 5. In mode
        // 2 x is the hex start + 15 character widths.
        row = offset / bytesPerRow;
        if (offset < 0 || row >= *(int*)((byte*)a + 160))
        {
            HideCaret(*(int*)((byte*)a + 32));

            return;
        }

        column = offset - row * bytesPerRow;

        switch (mode)
        {
        case 0:
            x = 0;
            break;

        case 1:
            x = *(int*)((byte*)a + 212) + column * charWidth;
            break;

        default:
            x = *(int*)((byte*)a + 208) + (column * 3 + (mode == 3 ? 1 : 0)) * charWidth;
            break;
        }

        // CreateCaret makes a hidden caret, so ShowCaret is needed every time.
        SetCaretPos(x, row * *(int*)((byte*)a + 196));
        ShowCaret(*(int*)((byte*)a + 32));
    }

    /// <summary>
    /// Puts the caret on the selection start, then removes the selection.
    /// </summary>
    internal static unsafe void CHexEdit_OnEditClear(CHexEdit* a)
    {
        int selStart = *(int*)((byte*)a + 148);
        *(int*)((byte*)a + 140) = selStart;

        int selEnd = *(int*)((byte*)a + 152);

        CHexEdit_DeleteBytes(a, selStart, selEnd);
        CHexEdit_RepositionCaret(a, *(int*)((byte*)a + 140));
        RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
    }

    /// <summary>
    /// Copies the selected bytes to the clipboard as they are, in a format of the editor's own
    /// (0x200, the first private one).
    /// </summary>
    internal static unsafe void CHexEdit_OnEditCopy(CHexEdit* a)
    {
        // Orders the ends first so the count is not negative for a selection made backwards.
        CHexEdit_NormalizeSel(a);

        int selStart = *(int*)((byte*)a + 148);
        int count = *(int*)((byte*)a + 152) - selStart;

        if (selStart < 0 || count <= 0)
        {
            return;
        }

        int hData = *(int*)((byte*)a + 128);
        // Flag 0 is LMEM_FIXED, so LocalLock returns the block's address. The whole selection is
        // copied byte for byte.
        int hClip = LocalAlloc(0u, (uint)count);
        byte* source = (byte*)LocalLock(hData) + selStart;
        byte* copy = (byte*)LocalLock(hClip);

        for (int i = 0; i < count; i++)
        {
            copy[i] = source[i];
        }

        LocalUnlock(hClip);
        LocalUnlock(hData);

        OpenClipboard(*(int*)((byte*)a + 32));
        EmptyClipboard();
        // After SetClipboardData succeeds, the system owns hClip, so it is not freed here.
        SetClipboardData(0x200u, hClip);
        CloseClipboard();
    }

    /// <summary>
    /// CHexEdit_OnEditCopy orders the selection, so the delete uses the same ordered range.
    /// </summary>
    internal static unsafe void CHexEdit_OnEditCut(CHexEdit* a)
    {
        CHexEdit_OnEditCopy(a);

        CHexEdit_DeleteBytes(a, *(int*)((byte*)a + 148), *(int*)((byte*)a + 152));
        RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
    }

    /// <summary>
    /// Selects every byte, 0 up to the length.
    /// </summary>
    internal static unsafe void CHexEdit_OnEditSelectAll(CHexEdit* a)
    {
        *(int*)((byte*)a + 148) = 0;
        *(int*)((byte*)a + 152) = *(int*)((byte*)a + 132);

        DestroyCaret();

        RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
    }

    internal static unsafe void bbp(CHexEdit* a)
    {
    }

    /// <summary>
    /// Swaps the two ends in place with three XORs when start &gt; end. Example: 5 and 2 give 7,
    /// then end 7 ^ 2 = 5, then start 7 ^ 5 = 2.
    /// </summary>
    internal static unsafe void CHexEdit_NormalizeSel(CHexEdit* a)
    {
        int selStart = *(int*)((byte*)a + 148);
        int selEnd = *(int*)((byte*)a + 152);
        int tempSelEnd, swapValue;

        if (selStart > selEnd)
        {
            swapValue = selEnd ^ selStart;
            *(int*)((byte*)a + 148) = swapValue;

            tempSelEnd = swapValue ^ selEnd;
            *(int*)((byte*)a + 152) = tempSelEnd;

            *(int*)((byte*)a + 148) = *(int*)((byte*)a + 148) ^ tempSelEnd;
        }
    }

    /// <summary>
    /// Removes the bytes between start and end, whichever of the two comes first, through the data
    /// handle at 128, shortens the length at 132 and clears the selection.
    /// </summary>
    internal static unsafe void CHexEdit_DeleteBytes(CHexEdit* a, int start, int end)
    {
        int length = *(int*)((byte*)a + 132);

        if (start > end)
        {
            int swapValue = start;
            start = end;
            end = swapValue;
        }

        // An empty range, a negative start or an end past the data changes nothing but the
        // selection.
        if (0 <= start && start < end && end <= length)
        {
            int hData = *(int*)((byte*)a + 128);
            byte* data = (byte*)LocalLock(hData);

            // Example: length 10, start 2, end 5: bytes 5..9 move to 2..6 and the length becomes
            // 7.
            for (int i = end; i < length; i++)
            {
                data[i - (end - start)] = data[i];
            }

            LocalUnlock(hData);

            // The block is shrunk with LMEM_MOVEABLE (2). The returned handle is stored because it
            // may differ from the old one.
            length = length - (end - start);
            *(int*)((byte*)a + 132) = length;
            *(int*)((byte*)a + 128) = LocalReAlloc(hData, (uint)length, 2u);
        }

        *(int*)((byte*)a + 148) = -1;
        *(int*)((byte*)a + 152) = -1;
    }

    /// <summary>
    /// Inserts count zero bytes at at through the data handle at 128 and lengthens 132.
    /// </summary>
    internal static unsafe void CHexEdit_InsertBytes(CHexEdit* a, int at, int count)
    {
        // The block is grown first, so the shift below stays inside it.
        int length = *(int*)((byte*)a + 132);
        int hData = LocalReAlloc(*(int*)((byte*)a + 128), (uint)(length + count), 2u);
        byte* data = (byte*)LocalLock(hData);

        // Copies from the back so the moved bytes do not overwrite data not yet moved. Example:
        // length 10, at 4, count 2: bytes 9..4 go to 11..6, then 4 and 5 become 0.
        for (int i = length - 1; i >= at; i--)
        {
            data[i + count] = data[i];
        }

        for (int i = at; i < at + count; i++)
        {
            data[i] = 0;
        }

        LocalUnlock(hData);

        *(int*)((byte*)a + 128) = hData;
        *(int*)((byte*)a + 132) = length + count;
    }

    internal static unsafe void COleDataObject_Destructor(COleDataObject* a)
    {
        COleDataObject_Release(a);
    }

    /// <summary>
    /// Same pattern as CBitmap_LoadBitmap, with resource type 4, RT_MENU.
    /// </summary>
    internal static unsafe int CMenu_LoadMenu(CMenu* a, uint nIDResource)
    {
        ushort resourceId;

        resourceId = (ushort)nIDResource;

        return CMenu_Attach(a, LoadMenuW(AfxFindResourceHandle(resourceId, 4), resourceId));
    }

    internal static unsafe CRuntimeClass* CHexEditDlg_GetBaseClass()
    {
        return CDialog_GetThisClass();
    }

    /// <summary>
    /// Binds the dialog's controls and values to members. The hex editor is at 336 (ID 1019) and
    /// the slider at 208 (1025). Checks 1020, 1021, 1022 and 1024 go to 568..580, and check 1036
    /// goes to 1256. The combo box is at 592 (1032).
    /// </summary>
    internal static unsafe void CHexEditDlg_DoDataExchange(CHexEditDlg* a, CDataExchange* pDX)
    {
        DDX_Control(pDX, 1025, (CWnd*)((byte*)a + 208));
        DDX_Control(pDX, 1019, (CWnd*)((byte*)a + 336));
        DDX_Check(pDX, 1020, (int*)((byte*)a + 568));
        DDX_Check(pDX, 1021, (int*)((byte*)a + 572));
        DDX_Check(pDX, 1022, (int*)((byte*)a + 576));
        DDX_Check(pDX, 1024, (int*)((byte*)a + 580));
        // DDX_Radio stores the 0-based index of the checked button in the group that starts at
        // 1028, so the second button gives 1.
        DDX_Radio(pDX, 1028, (int*)((byte*)a + 584));
        DDX_Control(pDX, 1032, (CWnd*)((byte*)a + 592));
        DDX_Control(pDX, 1033, (CWnd*)((byte*)a + 720));
        DDX_Control(pDX, 1030, (CWnd*)((byte*)a + 872));
        DDX_Control(pDX, 1034, (CWnd*)((byte*)a + 1000));
        DDX_Control(pDX, 1035, (CWnd*)((byte*)a + 1128));
        DDX_Check(pDX, 1036, (int*)((byte*)a + 1256));
        DDX_Control(pDX, 1038, (CWnd*)((byte*)a + 1264));
        DDX_Control(pDX, 1040, (CWnd*)((byte*)a + 1392));
        DDX_Text(pDX, 1041, (ATL.CStringT*)((byte*)a + 1520));
        DDX_Control(pDX, 1027, (CWnd*)((byte*)a + 1528));
        // ID 1036 is bound twice: as a check value at 1256 and as a control at 1656, which
        // CHexEditDlg_OnRadio enables and disables.
        DDX_Control(pDX, 1036, (CWnd*)((byte*)a + 1656));
        DDX_Control(pDX, 1026, (CWnd*)((byte*)a + 1784));
    }

    internal static unsafe AFX_MSGMAP* CHexEditDlg_GetMessageMap(CHexEditDlg* a)
    {
        return CHexEditDlg_GetThisMessageMap();
    }

    private static unsafe AFX_MSGMAP* hexEditDlgMap;

    /// <summary>
    /// The dialog's message map: the slider's horizontal scroll, the check boxes 1020, 1021,
    /// 1022, 1024 and 1036, the radio group 1028, the combo box 1032 and the drag icon.
    /// </summary>
    internal static unsafe AFX_MSGMAP* CHexEditDlg_GetThisMessageMap()
    {
        if (hexEditDlgMap == null)
        {
            // 273 is WM_COMMAND. The second number is the notification code (0 BN_CLICKED, 1
            // CBN_SELCHANGE), then the first and last control ID. The range 1028 to 1029 sends
            // both radio buttons to one handler.
            hexEditDlgMap = AfxMessageMap(
                new AFX_MSGMAP_ENTRY(276u, 0u, 0u, 0u, AfxSig.Scroll, (void*)(delegate*<CHexEditDlg*, uint, uint, CScrollBar*, void>)&CHexEditDlg_OnHScroll),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1020u, 1020u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnAddressCheck),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1021u, 1021u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnHexCheck),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1022u, 1022u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnAsciiCheck),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1024u, 1024u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnWideAddressCheck),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1028u, 1029u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnRadio),
                new AFX_MSGMAP_ENTRY(273u, 0u, 1036u, 1036u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnCheck1036),
                new AFX_MSGMAP_ENTRY(273u, 1u, 1032u, 1032u, AfxSig.Command, (void*)(delegate*<CHexEditDlg*, void>)&CHexEditDlg_OnComboSelChange),
                new AFX_MSGMAP_ENTRY(55u, 0u, 0u, 0u, AfxSig.Icon, (void*)(delegate*<CHexEditDlg*, HICON__*>)&CHexEditDlg_OnQueryDragIcon));
        }

        return hexEditDlgMap;
    }

    /// <summary>
    /// Any horizontal scroll message to the dialog reads the slider's position with TBM_GETPOS
    /// (1024) and uses it as the editor's bytes per row.
    /// </summary>
    internal static unsafe void CHexEditDlg_OnHScroll(CHexEditDlg* a, uint nSBCode, uint nPos, CScrollBar* pScrollBar)
    {
        // 240 is 208 + 32, the window handle inside the slider member. 368 below is likewise the
        // editor's handle.
        HWND__* sliderWnd = (HWND__*)*(int*)((byte*)a + 240);
        int newBpr = SendMessageW(sliderWnd, 1024u, 0u, 0);

        CHexEdit_SetBytesPerRow((CHexEdit*)((byte*)a + 336), newBpr);
        RedrawWindow(*(int*)((byte*)a + 368), 0, 0, 261u);

        CWnd_OnHScroll((CWnd*)a, nSBCode, nPos, pScrollBar);
    }

    internal static unsafe HICON__* CHexEditDlg_OnQueryDragIcon(CHexEditDlg* a)
    {
        return CWnd_Default((CWnd*)a);
    }

    /// <summary>
    /// The four check box handlers below do the same thing. Each reads all four checks and passes
    /// them to CHexEdit_SetOptions in the order address, hex, text, wide address.
    /// </summary>
    internal static unsafe void CHexEditDlg_OnAddressCheck(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);
        CHexEdit_SetOptions((CHexEdit*)((byte*)a + 336), *(int*)((byte*)a + 568), *(int*)((byte*)a + 572),
            *(int*)((byte*)a + 576), *(int*)((byte*)a + 580));

        RedrawWindow(*(int*)((byte*)a + 368), 0, 0, 261u);
    }

    internal static unsafe void CHexEditDlg_OnHexCheck(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);
        CHexEdit_SetOptions((CHexEdit*)((byte*)a + 336), *(int*)((byte*)a + 568), *(int*)((byte*)a + 572),
            *(int*)((byte*)a + 576), *(int*)((byte*)a + 580));

        RedrawWindow(*(int*)((byte*)a + 368), 0, 0, 261u);
    }

    internal static unsafe void CHexEditDlg_OnAsciiCheck(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);
        CHexEdit_SetOptions((CHexEdit*)((byte*)a + 336), *(int*)((byte*)a + 568), *(int*)((byte*)a + 572),
            *(int*)((byte*)a + 576), *(int*)((byte*)a + 580));

        RedrawWindow(*(int*)((byte*)a + 368), 0, 0, 261u);
    }

    internal static unsafe void CHexEditDlg_OnWideAddressCheck(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);
        CHexEdit_SetOptions((CHexEdit*)((byte*)a + 336), *(int*)((byte*)a + 568), *(int*)((byte*)a + 572),
            *(int*)((byte*)a + 576), *(int*)((byte*)a + 580));

        RedrawWindow(*(int*)((byte*)a + 368), 0, 0, 261u);
    }

    /// <summary>
    /// The second radio enables control 1030 and disables the check 1036, the combo box, 1034 and
    /// 1035. The first radio, or none, reverses this.
    /// </summary>
    internal static unsafe void CHexEditDlg_OnRadio(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        if (*(int*)((byte*)a + 584) == 1)
        {
            CWnd_EnableWindow((CWnd*)((byte*)a + 872), 1);
            CWnd_EnableWindow((CWnd*)((byte*)a + 1656), 0);
            CWnd_EnableWindow((CWnd*)((byte*)a + 592), 0);
            CWnd_EnableWindow((CWnd*)((byte*)a + 1000), 0);
            CWnd_EnableWindow((CWnd*)((byte*)a + 1128), 0);
        }
        else
        {
            CWnd_EnableWindow((CWnd*)((byte*)a + 872), 0);
            CWnd_EnableWindow((CWnd*)((byte*)a + 1656), 1);
            CWnd_EnableWindow((CWnd*)((byte*)a + 592), 1);

            // In that branch, 1034 and 1035 are enabled only when check 1036 is set.
            if (*(int*)((byte*)a + 1256) != 0)
            {
                CWnd_EnableWindow((CWnd*)((byte*)a + 1000), 1);
                CWnd_EnableWindow((CWnd*)((byte*)a + 1128), 1);
            }
        }

        // Writes the members back to the controls after the change.
        CWnd_UpdateData((CWnd*)a, 0);
    }

    /// <summary>
    /// Enables or disables 1034 and 1035 together, following check 1036.
    /// </summary>
    internal static unsafe void CHexEditDlg_OnCheck1036(CHexEditDlg* a)
    {
        CWnd_UpdateData((CWnd*)a, 1);

        CWnd_EnableWindow((CWnd*)((byte*)a + 1000), *(int*)((byte*)a + 1256));
        CWnd_EnableWindow((CWnd*)((byte*)a + 1128), *(int*)((byte*)a + 1256));
    }

    /// <summary>
    /// Keeps what the combo box 1032 chose, 255 for nothing.
    /// </summary>
    internal static unsafe void CHexEditDlg_SetComboChoice(CHexEditDlg* a, byte choice)
    {
        a->comboChoice = choice;
    }

    internal static unsafe void CHexEditDlg_OnComboSelChange(CHexEditDlg* a)
    {
        HWND__* comboWnd;

        CWnd_UpdateData((CWnd*)a, 1);

        comboWnd = (HWND__*)*(int*)((byte*)a + 624);
        // 327 is CB_GETCURSEL. The index is cut to its low 8 bits.
        CHexEditDlg_SetComboChoice(a, (byte)SendMessageW(comboWnd, 327u, 0u, 0));
    }

    internal static unsafe void bdc(CSimpleTreeCtrl.TreeCtrlItem* a)
    {
    }

    internal static unsafe void bdd(CSimpleTreeCtrl* a, CSimpleTreeCtrl.TreeCtrlItem* item)
    {
    }

    internal static unsafe void bde(CSimpleTreeCtrl* a, CSimpleTreeCtrl.TreeCtrlItem* item)
    {
    }

    internal static unsafe void bdf(CSimpleTreeCtrl* a, CSimpleTreeCtrl.TreeCtrlItem* item)
    {
    }

    internal static unsafe void bdg(CSimpleTreeCtrl* a)
    {
    }

    internal static unsafe void bdn(MyNewTreeCtrl.NewTreeCtrlItem* a)
    {
    }

    internal static unsafe void bdr(MyNewTreeCtrl* a, CSimpleTreeCtrl.TreeCtrlItem* item)
    {
    }

    /// <summary>
    /// The base class is CTabCtrl.
    /// </summary>
    internal static unsafe CRuntimeClass* CMyTabCtrl_GetBaseClass()
    {
        return CTabCtrl_GetThisClass();
    }

    internal static unsafe AFX_MSGMAP* CMyTabCtrl_GetMessageMap(CMyTabCtrl* a)
    {
        return CMyTabCtrl_GetThisMessageMap();
    }

    private static unsafe AFX_MSGMAP* tabCtrlMap;

    /// <summary>
    /// The tab control's message map: the left button down, its own selection change
    /// (TCN_SELCHANGE) and the control colour.
    /// </summary>
    internal static unsafe AFX_MSGMAP* CMyTabCtrl_GetThisMessageMap()
    {
        if (tabCtrlMap == null)
        {
            // 78 is WM_NOTIFY, with code -551, TCN_SELCHANGE. 25 is WM_CTLCOLOR.
            tabCtrlMap = AfxMessageMap(
                new AFX_MSGMAP_ENTRY(513u, 0u, 0u, 0u, AfxSig.Mouse, (void*)(delegate*<CMyTabCtrl*, uint, CPoint, void>)&CMyTabCtrl_OnLButtonDown),
                new AFX_MSGMAP_ENTRY(78u, unchecked((uint)-551), 0u, 0u, AfxSig.Notify, (void*)(delegate*<CMyTabCtrl*, tagNMHDR*, int*, void>)&CMyTabCtrl_OnSelChange),
                new AFX_MSGMAP_ENTRY(25u, 0u, 0u, 0u, AfxSig.CtlColor, (void*)(delegate*<CMyTabCtrl*, CDC*, CWnd*, uint, HBRUSH__*>)&CMyTabCtrl_OnCtlColor));
        }

        return tabCtrlMap;
    }

    internal static unsafe void CMyTabCtrl_OnLButtonDown(CMyTabCtrl* a, uint nFlags, CPoint point)
    {
        // Default runs first so the control handles the click before the focused tab is read.
        CWnd_Default((CWnd*)a);

        HWND__* tabWnd = (HWND__*)*(int*)((byte*)a + 32);
        // 4911 is TCM_GETCURFOCUS. The focused tab then becomes the selected one.
        int selectedTab = SendMessageW(tabWnd, 4911u, 0u, 0);

        CMyTabCtrl_SelectTab(a, selectedTab);
    }

    /// <summary>
    /// Selects the focused tab again after a change and returns 0 in the result.
    /// </summary>
    internal static unsafe void CMyTabCtrl_OnSelChange(CMyTabCtrl* a, tagNMHDR* pNMHDR, int* pResult)
    {
        HWND__* tabWnd = (HWND__*)*(int*)((byte*)a + 32);
        int selectedTab = SendMessageW(tabWnd, 4911u, 0u, 0);

        CMyTabCtrl_SelectTab(a, selectedTab);

        *pResult = 0;
    }

    /// <summary>
    /// Makes the tab the selected one (TCM_SETCURSEL) and redraws the control.
    /// </summary>
    internal static unsafe void CMyTabCtrl_SelectTab(CMyTabCtrl* a, int tab)
    {
        HWND__* tabWnd = (HWND__*)*(int*)((byte*)a + 32);

        SendMessageW(tabWnd, 4876u, (uint)tab, 0);

        RedrawWindow(*(int*)((byte*)a + 32), 0, 0, 261u);
    }

    internal static unsafe HBRUSH__* CMyTabCtrl_OnCtlColor(CMyTabCtrl* a, CDC* pDC, CWnd* pWnd, uint nCtlColor)
    {
        HBRUSH__* result = CWnd_OnCtlColor((CWnd*)a, pDC, pWnd, nCtlColor);

        // When the flag at 132 is set, static children (CTLCOLOR_STATIC, 6) get a transparent
        // background (mode 1) and the brush at 128. All other cases keep the base result.
        if (*(int*)((byte*)a + 132) != 0 && nCtlColor == 6u)
        {
            SetBkMode(*(int*)((byte*)pDC + 4), 1);

            return (HBRUSH__*)*(int*)((byte*)a + 128);
        }

        return result;
    }

    /// <summary>
    /// Filters keys before dispatch. Returning 1 consumes the message, and anything not consumed
    /// goes to the base class.
    /// </summary>
    internal static unsafe int CMyTabCtrl_PreTranslateMessage(CMyTabCtrl* a, tagMSG* pMsg)
    {
        uint key;
        // In MSG the message is at offset 4 and wParam at 8. The first field is the target window
        // handle.
        uint message = (uint)(*(int*)((byte*)pMsg + 4));

        if (message == 256u)
        {
            key = (uint)(*(int*)((byte*)pMsg + 8));

            // Down and Up are turned into message 1525 posted to this control, with wParam 0 for
            // Down and 1 for Up, and are consumed.
            if (key == 40u)
            {
                PostMessageW(*(int*)((byte*)a + 32), 1525u, 0u, 0);

                return 1;
            }

            if (key == 38u)
            {
                PostMessageW(*(int*)((byte*)a + 32), 1525u, 1u, 0);

                return 1;
            }

            // Right, Left and Tab set the int at 176 to -1 and still go on to normal processing.
            switch (key)
            {
            case 39u:
            case 37u:
            case 9u:
                *(int*)((byte*)a + 176) = -1;
                break;

            // Escape is consumed, so it never reaches the dialog.
            case 27u:
                return 1;
            }
        }
        else if (message == 257u)
        {
            // Releasing Space posts message 1524 with the target window's handle and lParam 1.
            if (*(int*)((byte*)pMsg + 8) == 32)
            {
                PostMessageW(*(int*)((byte*)a + 32), 1524u, (uint)(*(int*)pMsg), 1);
            }
        }
        else if (message == 514u)
        {
            // A left button release posts 1524 too, with lParam 0.
            PostMessageW(*(int*)((byte*)a + 32), 1524u, (uint)(*(int*)pMsg), 0);
        }

        return CWnd_PreTranslateMessage((CWnd*)a, pMsg);
    }

    /// <summary>
    /// Releases the DC held at offset 4 of the wrapper for this window. It pairs with CWnd_GetDC.
    /// </summary>
    internal static unsafe int CWnd_ReleaseDC(CWnd* a, CDC* pDC)
    {
        return ReleaseDC(*(int*)((byte*)a + 32), *(int*)((byte*)pDC + 4));
    }

    /// <summary>
    /// CDC_FromHandle wraps the handle in an MFC temporary object, which is not for keeping beyond
    /// the current message.
    /// </summary>
    internal static unsafe CDC* CWnd_GetDC(CWnd* a)
    {
        return CDC_FromHandle(GetDC(*(int*)((byte*)a + 32)));
    }

    internal static unsafe void bes(CSimpleTreeCtrl.TreeCtrlItem* a)
    {
    }

    internal static unsafe void bet(CSimpleTreeCtrl.TreeCtrlItem* a, CPoint pos)
    {
    }

    internal static unsafe void beu(CSimpleTreeCtrl.TreeCtrlItem* a)
    {
    }

    internal static unsafe void bev(CSimpleTreeCtrl.TreeCtrlItem* a)
    {
    }

    internal static unsafe void bew(CSimpleTreeCtrl* a, CSimpleTreeCtrl.TreeCtrlItem* item)
    {
    }

    internal static unsafe int TreeCtrlItem_GetChildCount(CSimpleTreeCtrl.TreeCtrlItem* a)
    {
        int startPointer = *(int*)((byte*)a + 20);
        int endPointer = *(int*)((byte*)a + 24);
        // The two ints at 20 and 24 are used as the start and end addresses of an array of 4-byte
        // items. Example: 0x1000 and 0x100C give 12 bytes, so 3 children.
        int totalBytes = endPointer - startPointer;

        // the difference between the end and start pointers divided by 4
        return totalBytes >> 2;
    }
}
