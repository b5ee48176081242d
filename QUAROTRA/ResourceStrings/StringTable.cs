using System.Collections.Generic;

namespace ResourceStrings
{
    /// <summary>
    /// The program's string table: an id is the string's byte offset in the table (4-byte length, then UTF-16),
    /// so consecutive ids differ by 4 + 2 * length.
    /// </summary>
    internal static class StringTable
    {
        static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 3236, ".calc" },                      // calc-name marker
            { 3466, "tlconfiguration.ini" },        // main region config
            { 4636, "<MAIN_CONFIG_NAME_2>" },       // main region config of the UART adapter
            { 8118, "buttonRead" }, { 8142, "buttonWM" }, { 8162, "buttonWS" }, { 8182, "buttonRI2CS" },
            { 8208, "buttonUartRecive" }, { 8244, "buttonUartSend" }, { 8276, "buttonUartTransfer" },
            { 9986, "Read / Write" },
            { 14644, "mws.ini" },                   // MW protect register (MWS)
            { 14662, "sr.ini" },                    // SPI status register (SPIS)
            { 14678, "i2csblock.ini" },             // I2C special blocks (I2CS)
            { 14708, "he.ini" },                    // I2C hardware erase (I2CHE)
            { 14724, "flowLayoutPanel1" },
            { 14760, "Read the chip" }, { 14790, "Write main region to chip" }, { 14844, "Write SREG to the chip" },
            { 14892, "Read I2C SREG bytes" }, { 14934, "UART: send a byte" }, { 14972, "UART: get a byte" },
            { 15008, "UART exchange" }, { 15038, "RWControls" },
            { 16620, "ToolWindow" }, { 16644, "Setting" }, { 16662, "AutoSaveView" }, { 16690, "ShowError" },
            { 16712, "arrow_redo" }, { 16736, "arrow_switch" }, { 16764, "arrow_undo" }, { 16788, "open_book_green" },
            { 16822, "Write3" },
        };

        internal static string GetString(int id)
        {
            return strings[id];
        }
    }
}
