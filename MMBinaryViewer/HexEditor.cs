using System;
using System.Drawing;
using System.Windows.Forms;

namespace MMBinaryViewer
{
    // строка бит (щелчок инвертирует бит)
    public class HexEditor : UserControl
    {
        private UserProperties props = new UserProperties();
        private BitProvider bits;
        private byte[] data = new byte[1];
        private int bitMask;

        public event EventHandler DataChanged;

        public HexEditor()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            bits = new BitProvider(data, props.Endian);
            props.onEndianChanged += (s, e) => { bits = new BitProvider(data, e.Endian); Invalidate(); };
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
        public NumSys NumericSystem { get; set; }
        public YesNo PosViewVisible { get; set; }
        public YesNo ValViewVisible { get; set; }

        // ячейка слева направо (старший бит слева) -> байт и бит в BitProvider; false - бит недоступен
        private bool Locate(int cell, out int byteIndex, out int bitIndex)
        {
            int bitPosition = bits.bitCount - 1 - cell;
            byteIndex = MMBV.IsBigEndian(Endian) ? bits.bitCount / 8 - 1 - bitPosition / 8 : bitPosition / 8;
            bitIndex = bitPosition % 8;
            return byteIndex < data.Length && (bitMask == 0 || ((bitMask >> bitPosition) & 1) == 1);
        }

        private Rectangle Cell(int cell)
        {
            int w = ClientSize.Width / bits.bitCount;
            return new Rectangle(cell * w, 0, w, ClientSize.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextFormatFlags center = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
            for (int cell = 0; cell < bits.bitCount; cell++)
            {
                int b, i;
                bool active = Locate(cell, out b, out i);
                Rectangle r = Cell(cell);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
                TextRenderer.DrawText(e.Graphics, bits.GetBit(b, i).ToString(), Font, r, active ? ForeColor : SystemColors.GrayText, center);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int cell = 0; cell < bits.bitCount; cell++)
            {
                int b, i;
                if (Cell(cell).Contains(e.Location) && Locate(cell, out b, out i))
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
