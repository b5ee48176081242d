/*
 * Static helpers for talking to a device and handling its bytes. Exchange sends a prepared command
 * to a connected device and reports the outcome as a status code. The other methods turn bytes
 * into uppercase hex text and back, compute a CRC-16 (polynomial 0x1021, starting at zero) and
 * print it low byte first, compare arrays, swap byte pairs and fill arrays with cryptographic
 * random bytes. No state is kept between calls.
 */
namespace ZenlaVio
{
    using System;
    using System.Text;
    using System.Security.Cryptography;
    using TaltaLia;
    using PortAPILib;


    public static class ExchExec
    {
        public static int Exchange(CoSiDevice device, IExchangeCommand cmd, int rxTimeOut, out byte[] exRes)
        {
            int result;
            // Status codes: -3 command not prepared, -1 device not connected, -2 any exception
            // (exRes is null), 0 success.
            if (!cmd.commandPrepared())
            { exRes = null; return -3; }
            try
            {
                if (device.Connected)
                {
                    // The buffer is sized from responseLength and passed by ref as object, so the
                    // device call may replace it; the cast below expects a byte array back.
                    object response = new byte[cmd.responseLength];
                    object additional = cmd.additionalCommand;
                    device.Exchange(cmd.cmd, cmd.wValue, cmd.wIndex, ref additional, ref response, rxTimeOut);
                    exRes = (byte[])response; result = 0;
                }
                else
                {
                    exRes = null; result = -1;
                }
            }
            catch (Exception e) { e.ToString(); exRes = null; result = -2; }
            return result;
        }

        public static string BTS(byte[] res)
        {
            if (res == null)
                return string.Empty;
            StringBuilder builder = new StringBuilder(res.Length * 2);
            for (int i = 0; i < res.Length; i++)
            {
                builder.AppendFormat("{0:X2}", res[i]);
            }
            return builder.ToString();
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The hex string must have an even number of digits.");
            byte[] result = new byte[hex.Length >> 1];
            for (int i = 0; i < hex.Length >> 1; i++)
            { result[i] = (byte)((ExchExec.GetHexVal(hex[i << 1]) << 4) + ExchExec.GetHexVal(hex[(i << 1) + 1])); }
            return result;
        }

        public static int GetHexVal(char hex)
        {
            // Digits (below 58) subtract 48, uppercase (below 97) subtracts 55 and lowercase
            // subtracts 87, so 'B' (66) and 'b' (98) both give 11. Other characters are not
            // checked.
            return hex - (hex < 58 ? 48 : hex < 97 ? 55 : 87);
        }

        public static ushort CalcCRC(byte[] data)
        {
            ushort crc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is XORed into the high byte, then shifted out one bit at a time; a set
                // top bit (0x8000) brings in the polynomial.
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 32768) == 0)
                        crc <<= 1;
                    else
                        crc = (ushort)((crc << 1) ^ 4129);
                }
            }

            return crc;
        }

        public static string CRC(byte[] data)
        {
            ushort crc = ExchExec.CalcCRC(data);
            // Low byte first: a CRC of 0x1234 gives "3412".
            return ExchExec.BTS(new byte[] { (byte)crc, (byte)(crc >> 8) });
        }

        public static bool ByteArrayCompare(byte[] p_BytesLeft, byte[] p_BytesRight)
        {
            if (p_BytesLeft == null || p_BytesRight == null)
                return p_BytesLeft == null && p_BytesRight == null;
            if (p_BytesLeft.Length != p_BytesRight.Length)
                return false;
            int length = p_BytesLeft.Length;
            for (int i = 0; i < length; i++)
            { if (p_BytesLeft[i] != p_BytesRight[i]) { return false; } }
            return true;
        }

        public static byte[] ReverseEndian(byte[] data)
        {
            if (data.Length % 2 == 1)
                throw new Exception("The hex string must have an even number of digits.");
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i += 2)
            {
                // Swaps each pair, so {1,2,3,4} becomes {2,1,4,3}.
                result[i] = data[i + 1]; result[i + 1] = data[i];
            }
            return result;
        }

        public static byte[] RandomArray(int len)
        {
            byte[] result = new byte[len];
            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(result);
            }
            return result;
        }
    }
}
