using System.Text;

namespace MMHexCL
{
    public class Record
    {
        private int address;

        public byte Type { get; private set; }
        public byte[] Data { get; private set; }

        public Record(byte type, int address, byte[] data)
        {
            Type = type;
            this.address = address;
            Data = data;
        }

        public void SetAddress(int address)
        {
            this.address = address;
        }

        public ushort Address()
        {
            return (ushort)address;
        }

        public byte Checksum
        {
            get
            {
                int sum = (Data == null ? 0 : Data.Length) + (byte)(address >> 8) + (byte)address + Type;
                if (Data != null)
                    foreach (byte b in Data)
                        sum += b;
                return (byte)(-sum);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(":");
            sb.AppendFormat("{0:X2}{1:X4}{2:X2}", Data == null ? 0 : Data.Length, Address(), Type);
            if (Data != null)
                foreach (byte b in Data)
                    sb.AppendFormat("{0:X2}", b);
            sb.AppendFormat("{0:X2}", Checksum);
            return sb.ToString();
        }
    }
}
