using System.Collections.Generic;

namespace ResourceStrings
{
    /// <summary>
    /// Строки программы по номеру. Строки обмена — строки сценария (JavaScript) для хоста сценариев адаптера:
    /// события элементов OnBeforeSend / OnPositiveReply / OnErrorReply, объект ecu.
    /// </summary>
    internal static class StringTable
    {
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            // страницы, записи и сегменты кэша страниц
            { 64, "FLASH" },
            { 78, "Полная прошивка" },
            { 92, ".bin" },
            { 104, "data" },
            { 116, "CALIB" },
            { 144, "Калибровки" },
            { 170, ".cal.bin" },
            { 194, "part1" },
            { 208, "part2" },
            { 7504, "BOOT" },
            { 8276, "boot" },
            { 8328, "CALIB" },

            // диалоги выбора
            { 222, "Чтение ЭБУ" },
            { 268, "Отметьте области для чтения:" },
            { 348, "|" },
            { 1832, "Запись ЭБУ" },
            { 1878, "Отметьте области для записи:" },
            { 3472, "Сброс адаптаций" },
            { 3546, "Сервис" },
            { 3576, "Выберите операцию:" },

            // строки сценария чтения и записи страниц
            { 354, "ecu.begin();" },
            { 414, "ecu.page('" },
            { 450, "').clear();" },
            { 476, "ecu.read('" },
            { 508, "', 0x{0:X8}, 0x{1:X});" },
            { 598, "var segments = [];" },
            { 976, "segments[{0}] = [0x{1:X8}, 0x{2:X}, 0x{3:X}];" },
            { 7648, "segments[{0}] = [0x{1:X8}, 0x{2:X}, 0x{3:X}];" },
            { 1182, "').save(segments, '" },
            { 1512, "\\" },
            { 1518, "\\\\" },
            { 1526, "');" },
            { 1580, "ecu.end();" },
            { 1960, "').load('{0}', 0x{1:X}, 0x{2:X}, 0x{3:X8});" },
            { 9638, "').load('{0}', 0x{1:X}, 0x{2:X}, 0x{3:X8});" },
            { 2136, "ecu.programmingMode();" },
            { 22176, "ecu.unlock();" },
            { 2300, "ecu.erase('" },
            { 2334, "ecu.write('" },
            { 8580, "ecu.begin('read');" },
            { 9474, "ecu.begin('write');" },
            { 9812, "ecu.end('write');" },
            { 8638, "ecu.page('" },
            { 8684, "').range(" },
            { 8732, "0x{0:X8}, 0x{1:X}" },
            { 8768, "); ecu.page('" },
            { 8958, "').check(" },
            { 8990, "0x{0:X8}, 0x{1:X8}" },
            { 9120, ");" },

            // стирание всей флеш-памяти ME17.9.71 (A0000000, 0x180000)
            { 2368, "ecu.erase('FLASH', 0xA0000000, 0x10000);" },
            { 2506, "ecu.erase('FLASH', 0xA0010000, 0x10000);" },
            { 2644, "ecu.erase('FLASH', 0xA0020000, 0x20000);" },
            { 2782, "ecu.erase('FLASH', 0xA0040000, 0x40000);" },
            { 2920, "ecu.erase('FLASH', 0xA0080000, 0x40000);" },
            { 3058, "ecu.erase('FLASH', 0xA00C0000, 0x40000);" },
            { 3196, "ecu.erase('FLASH', 0xA0100000, 0x40000);" },
            { 3334, "ecu.erase('FLASH', 0xA0140000, 0x40000);" },
            // стирание всей флеш-памяти ME17.9.7 (A0000000, 0x178000)
            { 22698, "ecu.erase('FLASH', 0xA0000000, 0x20000);" },
            { 22836, "ecu.erase('FLASH', 0xA0080000, 0x80000);" },
            { 22974, "ecu.erase('FLASH', 0xA0100000, 0x78000);" },

            // события элементов обмена и их сценарии
            { 4426, "OnPositiveReply" },
            { 4508, "OnErrorReply" },
            { 4774, "OnBeforeSend" },
            { 8386, "OnExchangeFailed" },
            { 8422, "ecu.abort();" },
            { 6864, "ecu.timeout(" },
            { 5480, ")" },
            { 4460, "ecu.data(" },
            { 4482, "0x{0:X}" },
            { 4500, ");" },
            { 4536, "ecu.retry();" },
            { 4614, "{ start: " },
            { 4684, ", end: " },
            { 4746, " }" },
            { 4802, "ecu.image(" },
            { 4828, ");" },
            { 4836, "ecu.identification(0xF0, ecu.reply());" },
            { 4964, "ecu.identification(0xF1, ecu.reply());" },
            { 5092, "ecu.identification(0xFE, ecu.reply());" },
            { 5220, "ecu.identification(0xFF, ecu.reply());" },
            { 5348, "ecu.progress(" },
            { 5438, ", " },
            { 5486, "ecu.timeout(5000)" },
            { 5532, "ecu.append(ecu.reply());" },
            { 5914, "ecu.retry();" },
            { 6434, "ecu.save(" },
            { 6474, ", " },
            { 6482, ", '" },
            { 6492, "')" },
            { 6958, "ecu.check(ecu.reply());" },
            { 7008, "ecu.status('Конфигурация');" },
            { 7064, "ecu.next();" },
            { 7268, "ecu.repeatWhilePending();" },
            { 12192, "ecu.status('Стирание');" },
            { 12226, "ecu.repeatWhilePending();" },

            // сообщения
            { 1664, "Размер файла не подходит: ожидается {0} байт (полная прошивка) или {1} байт (калибровки)." },
            { 7112, "CRC16: длина больше буфера данных." },
            { 7344, "Адрес вне допустимого диапазона." },
            { 7378, "Буфер данных короче запрошенной области CRC." },
            { 13060, "Файл длиннее ожидаемого: {0} байт вместо {1}, лишнее отброшено." },
            { 13154, "Размер файла не подходит: ожидается {0} байт (полная прошивка), {1} или {2} байт (калибровки)." },
            { 21952, "Размер файла не подходит: ожидается {0} байт (полная прошивка) или {1} байт (калибровки)." },
        };

        internal static string JgXpkBBDV0(int id)
        {
            return strings[id];
        }

        internal static string Get(int id)
        {
            return JgXpkBBDV0(id);
        }

        internal static string GetString(int id)
        {
            return JgXpkBBDV0(id);
        }
    }
}
