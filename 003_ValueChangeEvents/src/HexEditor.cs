using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MMBinaryViewer
{
    // строка позиций (PosViewVisible), строка бит (щелчок инвертирует бит), строка значения (ValViewVisible)
    public class HexEditor : UserControl
    {
        private UserProperties props = new UserProperties();
        private BitProvider bits;
        private byte[] data = new byte[1];
        private int bitMask;
        private YesNo valViewVisible;

        public event EventHandler DataChanged;

        public HexEditor()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            bits = new BitProvider(data, props.Endian);
            props.onEndianChanged += (s, e) => { bits = new BitProvider(data, e.Endian); Invalidate(); };
            props.onNumSysChanged += (s, e) => Invalidate();
        }

        public byte[] Data
        {
            get { return (byte[])data.Clone(); }
            set
            {
                data = (byte[])value.Clone();
                bits = new BitProvider(data, props.Endian);
                Invalidate();
            }
        }
        // 0 - все биты доступны, иначе биты вне маски заблокированы
        public int BitMask
        {
            get { return bitMask; }
            set { bitMask = value; Invalidate(); }
        }
        public Endian Endian
        {
            get { return props.Endian; }
            set { props.Endian = value; }
        }
        public NumSys NumericSystem
        {
            get { return props.NumericSystem; }
            set { props.NumericSystem = value; }
        }
        public YesNo PosViewVisible
        {
            get { return props.PosViewVisible ? YesNo.Yes : YesNo.No; }
            set { props.PosViewVisible = value == YesNo.Yes; Invalidate(); }
        }
        public YesNo ValViewVisible
        {
            get { return valViewVisible; }
            set { valViewVisible = value; Invalidate(); }
        }

        internal string ValueText
        {
            get
            {
                switch (NumericSystem)
                {
                    case NumSys.dec:
                        return bits.GetStringValue(false, props.Signed);
                    case NumSys.hex:
                        return bits.GetStringValue(true, props.Signed);
                    case NumSys.all:
                        return bits.GetStringValue(false, props.Signed) + " / " + bits.GetStringValue(true, props.Signed);
                    default:
                        StringBuilder sb = new StringBuilder();
                        for (int cell = 0; cell < bits.bitCount; cell++)
                        {
                            int b, i;
                            Locate(cell, out b, out i);
                            sb.Append(bits.GetBit(b, i));
                        }
                        return sb.ToString();
                }
            }
        }

        // ячейка слева направо (старший бит слева) -> байт и бит в BitProvider; false - бит недоступен
        private bool Locate(int cell, out int byteIndex, out int bitIndex)
        {
            int v = bits.bitCount - 1 - cell;
            byteIndex = MMBV.ByteOrder(Endian) ? bits.bitCount / 8 - 1 - v / 8 : v / 8;
            bitIndex = v % 8;
            return byteIndex < data.Length && (bitMask == 0 || ((bitMask >> v) & 1) == 1);
        }

        private Rectangle Cell(int cell, int row)
        {
            int rows = 1 + (PosViewVisible == YesNo.Yes ? 1 : 0) + (ValViewVisible == YesNo.Yes ? 1 : 0);
            int w = ClientSize.Width / bits.bitCount, h = ClientSize.Height / rows;
            return cell < 0 ? new Rectangle(0, row * h, ClientSize.Width, h) : new Rectangle(cell * w, row * h, w, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextFormatFlags center = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            int row = PosViewVisible == YesNo.Yes ? 1 : 0;
            for (int cell = 0; cell < bits.bitCount; cell++)
            {
                int b, i;
                bool active = Locate(cell, out b, out i);
                if (row == 1)
                    TextRenderer.DrawText(e.Graphics, (bits.bitCount - 1 - cell).ToString(), Font, Cell(cell, 0), ForeColor, center);
                Rectangle r = Cell(cell, row);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                TextRenderer.DrawText(e.Graphics, bits.GetBit(b, i).ToString(), Font, r, active ? ForeColor : SystemColors.GrayText, center);
            }
            if (ValViewVisible == YesNo.Yes)
                TextRenderer.DrawText(e.Graphics, ValueText, Font, Cell(-1, row + 1), ForeColor, center);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int row = PosViewVisible == YesNo.Yes ? 1 : 0;
            for (int cell = 0; cell < bits.bitCount; cell++)
            {
                int b, i;
                if (Cell(cell, row).Contains(e.Location) && Locate(cell, out b, out i))
                {
                    bits.ReverseBit(b, i);
                    data[b] = bits.GetByte(b);
                    Invalidate();
                    DataChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
