namespace ZenlaVio
{
    /// <summary>
    /// Interface names as BusType spells them (StringToMSIterface), and the SREG data error text.
    /// </summary>
    public static class InterfaceNames
    {
        public const string MW = "MW";
        public const string MWAlias = "ByteBus";
        public const string I2C = "I2C";
        public const string I2CAlias = "I2C ";
        public const string SPI = "SPI";
        public const string SPIAlias = "in2C";
        public const string WrongSregData = "Wrong SREG data for this interface";
    }
}
