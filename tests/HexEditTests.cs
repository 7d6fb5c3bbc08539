/*
 * Exercises the hex editor through mouse and key messages and through direct handler calls,
 * reading its state with F and its bytes with Data. As the tests show, 140 is the caret byte and
 * 148 and 152 are the selection anchor and end, -1 when empty. Offset 144 gives the caret's place
 * within its byte: 2 and 3 are the two hex digits, 1 is the text cell and 0 lies left of the hex
 * columns. Offset 132 is the data length, 136 the first visible byte and 156 the bytes per row.
 * Hex yields 64 bytes, each equal to its index, 16 to a row, and the expected values rely on this.
 */
using System.Linq;
using Xunit;
using static AlmeTra.Tests.Ui;

namespace AlmeTra.Tests
{
    public unsafe class HexEditTests
    {
        [Fact]
        public void UserSelectsAndDeletesBytesThroughTheMessageMap()
        {
            CHexEdit* hex = Hex();
            // WM_LBUTTONDOWN at x 172, y 4 puts the caret on the first digit of byte 5, the same
            // hit CalcPos gives.
            Module1.SendMessageW(Hwnd(hex), 513u, 0u, 4 << 16 | 172);
            // Each Shift+Right (39 with 16) steps one digit, first to byte 5 digit 3 and then to
            // byte 6 digit 2, so the selection runs from 5 to 7.
            Key(hex, 39, 16);
            Key(hex, 39, 16);
            Assert.Equal(new[] { 6, 2, 5, 7 }, new[] { F(hex, 140), F(hex, 144), F(hex, 148), F(hex, 152) });

            // Delete (46) removes bytes 5 and 6 (the end is one past the last byte), shrinks 64 to
            // 62 and clears the selection.
            Key(hex, 46);
            Assert.Equal(new[] { 5, 62, -1, -1 }, new[] { F(hex, 140), F(hex, 132), F(hex, 148), F(hex, 152) });
            Assert.Equal(new byte[] { 3, 4, 7, 8 }, Data(hex).Skip(3).Take(4));
            CPoint caret;
            Module1.GetCaretPos(&caret);
            // Caret x 168 is column 21 times 8, the column CalcPos reports for the first digit of
            // byte 5.
            Assert.Equal(new[] { 168, 0 }, new[] { caret.x, caret.y });

            // Shift+Left from the text cell of byte 5 selects 5..3, and Delete removes 3 and 4.
            Module1.SendMessageW(Hwnd(hex), 513u, 0u, 4 << 16 | 468);
            Key(hex, 37, 16);
            Key(hex, 37, 16);
            // Extending leftwards leaves the ends unordered, anchor 5 and end 3, yet Delete still
            // removes bytes 3 and 4.
            Assert.Equal(new[] { 3, 1, 5, 3 }, new[] { F(hex, 140), F(hex, 144), F(hex, 148), F(hex, 152) });
            Key(hex, 46);
            Assert.Equal(new[] { 60, -1, -1 }, new[] { F(hex, 132), F(hex, 148), F(hex, 152) });
            Assert.Equal(new byte[] { 2, 7, 8 }, Data(hex).Skip(2).Take(3));
        }

        [Fact]
        public void VerticalScrollKeepsItsLimitsAndShiftsTheCaret()
        {
            CHexEdit* hex = Hex();
            F(hex, 140) = 3;
            // SB_LINEDOWN (1) moves the top one row of 16 and carries the caret along, from 3 to
            // 19; the scroll bar position counts rows.
            Module1.CHexEdit_OnVScroll(hex, 1u, 0u, null);
            Assert.Equal(new[] { 16, 19 }, new[] { F(hex, 136), F(hex, 140) });
            Assert.Equal(1, Module1.GetScrollPos(Hwnd(hex), 1));
            // SB_PAGEDOWN (3) reaches 32, and further steps stay there, so 32 is the lowest top
            // for 64 bytes in this window.
            Module1.CHexEdit_OnVScroll(hex, 3u, 0u, null);
            Assert.Equal(32, F(hex, 136));
            Module1.CHexEdit_OnVScroll(hex, 1u, 0u, null);
            Module1.CHexEdit_OnVScroll(hex, 3u, 0u, null);
            Assert.Equal(32, F(hex, 136));
            // SB_THUMBPOSITION (4) is ignored, while SB_THUMBTRACK (5) with position 1 jumps to
            // top 16.
            Module1.CHexEdit_OnVScroll(hex, 4u, 1u, null);
            Assert.Equal(32, F(hex, 136));
            Module1.CHexEdit_OnVScroll(hex, 5u, 1u, null);
            Assert.Equal(new[] { 16, 19 }, new[] { F(hex, 136), F(hex, 140) });
            Module1.CHexEdit_OnVScroll(hex, 2u, 0u, null);
            Assert.Equal(0, F(hex, 136));
            Module1.CHexEdit_OnVScroll(hex, 0u, 0u, null);
            Module1.CHexEdit_OnVScroll(hex, 2u, 0u, null);
            Assert.Equal(new[] { 0, 3 }, new[] { F(hex, 136), F(hex, 140) });

            // The keys place the caret themselves (180), and without data nothing scrolls.
            F(hex, 180) = 1;
            Module1.CHexEdit_OnVScroll(hex, 1u, 0u, null);
            // With 180 set, the view still scrolls to 16, but the caret stays on byte 3.
            Assert.Equal(new[] { 16, 3 }, new[] { F(hex, 136), F(hex, 140) });
            F(hex, 128) = 0;
            Module1.CHexEdit_OnVScroll(hex, 1u, 0u, null);
            Assert.Equal(16, F(hex, 136));
        }

        [Fact]
        public void HitTestFindsTheColumnOrAnswersMinusOne()
        {
            CHexEdit* hex = Hex();
            CPoint c;
            Module1.CHexEdit_CalcPos(hex, &c, 10, 20);
            Assert.Equal(new[] { 0, 1, 16, 0 }, new[] { c.x, c.y, F(hex, 140), F(hex, 144) });
            // x 172 and x 180 fall in columns 21 and 22, the two digits of byte 5 (6 + 3 × 5 =
            // 21).
            Module1.CHexEdit_CalcPos(hex, &c, 172, 4);
            Assert.Equal(new[] { 21, 0, 5, 2 }, new[] { c.x, c.y, F(hex, 140), F(hex, 144) });
            Module1.CHexEdit_CalcPos(hex, &c, 180, 4);
            Assert.Equal(new[] { 22, 5, 3 }, new[] { c.x, F(hex, 140), F(hex, 144) });
            Module1.CHexEdit_CalcPos(hex, &c, 440, 20);
            Assert.Equal(new[] { 56, 1, 18, 1 }, new[] { c.x, c.y, F(hex, 140), F(hex, 144) });

            // A point right of the text, below the rows or past the 20-byte length answers -1, -1
            // and leaves the caret at the last hit, byte 18.
            Module1.CHexEdit_CalcPos(hex, &c, 600, 4);
            Assert.Equal(new[] { -1, -1 }, new[] { c.x, c.y });
            Module1.CHexEdit_CalcPos(hex, &c, 172, 48);
            Assert.Equal(new[] { -1, -1 }, new[] { c.x, c.y });
            F(hex, 132) = 20;
            Module1.CHexEdit_CalcPos(hex, &c, 172, 32);
            Assert.Equal(new[] { -1, -1, 18 }, new[] { c.x, c.y, F(hex, 140) });
        }

        [Fact]
        public void KeysSelectJumpInsertAndDelete()
        {
            CHexEdit* hex = Hex();
            F(hex, 144) = 2;
            F(hex, 140) = 6;
            Key(hex, 37, 16);
            Assert.Equal(new[] { 5, 3, 6, 5 }, new[] { F(hex, 140), F(hex, 144), F(hex, 148), F(hex, 152) });
            // Shift+Ctrl+End (35 with 16 and 17) brings the caret and selection end to 63 and
            // scrolls the top to 32.
            Key(hex, 35, 16, 17);
            Assert.Equal(new[] { 63, 6, 63, 32 }, new[] { F(hex, 140), F(hex, 148), F(hex, 152), F(hex, 136) });
            Key(hex, 36, 17);
            Assert.Equal(new[] { 0, -1, 0 }, new[] { F(hex, 140), F(hex, 148), F(hex, 136) });

            Key(hex, 45);
            Assert.Equal(65, F(hex, 132));
            Assert.Equal(new byte[] { 0, 0, 1 }, Data(hex).Take(3));
            // With two bytes selected, Insert adds two zero bytes instead of one.
            Module1.CHexEdit_SetSel(hex, 4, 2);
            F(hex, 140) = 1;
            Key(hex, 45);
            Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 2 }, Data(hex).Take(6));
            Module1.CHexEdit_SetSel(hex, -1, -1);
            Key(hex, 46);
            Assert.Equal(new byte[] { 0, 0, 0, 1, 2 }, Data(hex).Take(5));
            Assert.Equal(66, F(hex, 132));
        }

        [Fact]
        public void CaretStepsFlipTheDigitAndStayInTheData()
        {
            CHexEdit* hex = Hex();
            F(hex, 140) = 5;
            Module1.CHexEdit_Move(hex, 1, 0);
            Assert.Equal(5, F(hex, 140));
            F(hex, 144) = 2;
            // Horizontal steps walk the digits: digit 2 to 3 in the same byte, then on to digit 2
            // of the next byte.
            Module1.CHexEdit_Move(hex, 1, 0);
            Assert.Equal(new[] { 5, 3 }, new[] { F(hex, 140), F(hex, 144) });
            Module1.CHexEdit_Move(hex, 1, 0);
            Assert.Equal(new[] { 6, 2 }, new[] { F(hex, 140), F(hex, 144) });
            Module1.CHexEdit_Move(hex, -1, 0);
            Assert.Equal(new[] { 5, 3 }, new[] { F(hex, 140), F(hex, 144) });
            Module1.CHexEdit_Move(hex, -1, 0);
            Assert.Equal(new[] { 5, 2 }, new[] { F(hex, 140), F(hex, 144) });
            F(hex, 144) = 1;
            // In the text cell, steps move whole bytes: one right and one row down from 5 gives 5
            // + 1 + 16 = 22.
            Module1.CHexEdit_Move(hex, 1, 1);
            Assert.Equal(22, F(hex, 140));
            // Two rows up from 22 would give -10, which is clamped to 0; a row down from 60 would
            // pass the data, so the caret stays.
            Module1.CHexEdit_Move(hex, 0, -2);
            Assert.Equal(0, F(hex, 140));
            F(hex, 140) = 60;
            Module1.CHexEdit_Move(hex, 0, 1);
            Assert.Equal(60, F(hex, 140));
        }

        [Fact]
        public void SelectionIsOrderedCopiedCutAndDeleted()
        {
            CHexEdit* hex = Hex();
            F(hex, 148) = 9;
            F(hex, 152) = 4;
            Module1.CHexEdit_NormalizeSel(hex);
            Assert.Equal(new[] { 4, 9 }, new[] { F(hex, 148), F(hex, 152) });

            F(hex, 148) = 12;
            F(hex, 152) = 10;
            // Cutting the reversed range 12 to 10 puts bytes 10 and 11 on clipboard format 0x200
            // and removes them.
            Module1.CHexEdit_OnEditCut(hex);
            byte* clip = (byte*)Module1.LocalLock(Module1.GetClipboardData(0x200u));
            Assert.Equal(new byte[] { 10, 11 }, new[] { clip[0], clip[1] });
            Assert.Equal(new[] { 62, -1, -1 }, new[] { F(hex, 132), F(hex, 148), F(hex, 152) });
            Assert.Equal(new byte[] { 9, 12 }, Data(hex).Skip(9).Take(2));

            Module1.CHexEdit_SetSel(hex, 2, 4);
            Module1.CHexEdit_OnEditClear(hex);
            Assert.Equal(new[] { 2, 60 }, new[] { F(hex, 140), F(hex, 132) });
            Assert.Equal(new byte[] { 1, 4 }, Data(hex).Skip(1).Take(2));

            Module1.CHexEdit_OnEditSelectAll(hex);
            Assert.Equal(new[] { 0, 60 }, new[] { F(hex, 148), F(hex, 152) });
        }

        [Fact]
        public void LayoutSettingsGoToTheirFields()
        {
            CHexEdit* hex = Hex();
            F(hex, 204) = 0;
            // The arguments land at 164, 172, 168 and 176 in that order; both calls set 204, which
            // is reset first to show it.
            Module1.CHexEdit_SetOptions(hex, 1, 0, 1, 1);
            Assert.Equal(new[] { 1, 1, 0, 1, 1 }, new[] { F(hex, 164), F(hex, 168), F(hex, 172), F(hex, 176), F(hex, 204) });
            F(hex, 204) = 0;
            Module1.CHexEdit_SetBytesPerRow(hex, 8);
            Assert.Equal(new[] { 8, 1 }, new[] { F(hex, 156), F(hex, 204) });
        }
    }
}
