using System;
using System.Windows.Forms;
using MMBinaryViewer;
using Xunit;

namespace QUAROTRA.Tests
{
    public class HexEditorTests
    {
        class Editor : HexEditor
        {
            public void ClickAt(int x, int y) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        [Fact]
        public void ClickOnBitFlipsItAndRaisesDataChanged()
        {
            var ed = new Editor { Size = new System.Drawing.Size(160, 40), Endian = Endian.Big, Data = new byte[] { 0x01, 0x02 },
                PosViewVisible = YesNo.No, ValViewVisible = YesNo.Yes, NumericSystem = NumSys.hex };
            int changed = 0;
            ed.DataChanged += (s, e) => changed++;

            ed.ClickAt(155, 5);                     // крайняя правая ячейка - младший бит (байт 1 при Big)
            Assert.Equal(new byte[] { 0x01, 0x03 }, ed.Data);
            Assert.Equal(1, changed);
            Assert.Equal("0103", ed.ValueText);
            ed.ClickAt(5, 5);                       // крайняя левая - старший бит
            Assert.Equal(new byte[] { 0x81, 0x03 }, ed.Data);
            ed.NumericSystem = NumSys.dec;
            Assert.Equal("-32509", ed.ValueText);
            ed.NumericSystem = NumSys.Binary;
            Assert.Equal("1000000100000011", ed.ValueText);

            ed.Endian = Endian.Little;               // младший байт - первый: 0x0381
            Assert.Equal("0000001110000001", ed.ValueText);
            ed.BitMask = 0x00FF;                     // старший байт вне маски
            ed.ClickAt(5, 5);
            ed.ClickAt(5, 35);                       // строка значения - не бит
            Assert.Equal(new byte[] { 0x81, 0x03 }, ed.Data);
            Assert.Equal(2, changed);
        }
    }
}
