namespace MMBinaryViewer
{
    public static class MMBV
    {
        public static int ByteCountToByte(ByteCount byteCount)
        {
            switch (byteCount)
            {
                case ByteCount.one:
                    return 1;
                case ByteCount.two:
                    return 2;
                default:
                    return 4;
            }
        }

        public static ByteCount ByteToByteCount(byte bytes)
        {
            if (bytes <= 1)
                return ByteCount.one;
            if (bytes <= 2)
                return ByteCount.two;
            return ByteCount.four;
        }

        // true - прямой порядок (старший байт первым), false - обратный
        public static bool IsBigEndian(Endian order)
        {
            return order == Endian.Big;
        }

        public static bool SignToBool(Sign sign)
        {
            return sign == Sign.Signed;
        }
    }
}
