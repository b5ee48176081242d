namespace ML2Mini.Properties
{
    /// <summary>
    /// Ресурсы программы: сообщения и протоколы ЭБУ. Протокол — XML с типом обмена (type) и, для помощников
    /// на сценариях, раскладкой памяти каждого ЭБУ (Layout, адреса и размеры в hex).
    /// </summary>
    internal static class Resources
    {
        internal static string ERROR => "Ошибка";

        internal static string SHOWINFO => "Внимание";

        internal static string JLRReadFormatNotEnabled => "Неверный размер файла: для M7.9.8 нужен образ 851968 байт (0xD0000).";

        internal static string LoadFromUsage => "В загрузчике (0x0000-0x7FFF) есть данные. Записать только калибровки (0xA0000-0xBFFFF)?\nНет - записать всю прошивку.";

        /// <summary>M7.9.7</summary>
        internal static object GetM7_9_7Protocol() => "<Protocol name='M7.9.7' type='ptKWP2000' />";

        /// <summary>ME17.9.7</summary>
        internal static object GetProtocolDefinition() => "<Protocol name='ME17.9.7' type='ptKWP2000' />";

        /// <summary>EMS3120, EMS3125, EMS3132</summary>
        internal static string EMS31xx_PROT => "<Protocol name='EMS31xx' type='ptISO15765' />";

        /// <summary>M7.9.8; восстановление — на сценариях</summary>
        internal static string _7_9_8_PROT =>
            "<Protocol name='M7.9.8' type='ptISO15765'>" +
            "<Layout ecu='M7_9_8_Repair' fullStart='0' fullSize='D0000' part1Start='10000' part1Size='4000' part2Start='A0000' part2Size='20000' />" +
            "</Protocol>";

        /// <summary>ME17.9.7, восстановление</summary>
        internal static object GetME17_9_7RepairProtocol() =>
            "<Protocol name='ME17.9.7 Repair' type='ptScript'>" +
            "<Layout ecu='ME17_9_7_Repair' fullStart='A0000000' fullSize='178000' part1Start='A001C000' part1Size='4000' part2Start='A0020000' part2Size='20000' />" +
            "</Protocol>";

        /// <summary>ME17.9.71</summary>
        internal static object GetME17_9_71Protocol() =>
            "<Protocol name='ME17.9.71' type='ptScript'>" +
            "<Layout ecu='ME17_9_71' fullStart='A0000000' fullSize='180000' part1Start='A0018000' part1Size='8000' part2Start='A0020000' part2Size='20000' />" +
            "</Protocol>";

        /// <summary>M7.4.5, M75, Mikas12</summary>
        internal static object GetM7xProtocol() =>
            "<Protocol name='M7x' type='ptScript'>" +
            "<Layout ecu='M74_5' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='4000' />" +
            "<Layout ecu='M75' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C18000' partSize='8000' extSize='0' />" +
            "<Layout ecu='Mikas12' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='0' />" +
            "</Protocol>";

        /// <summary>M7.4/CAN, M7.4.5 CAN, M86 с защитой</summary>
        internal static object GetM7xCanProtocol() =>
            "<Protocol name='M7x CAN' type='ptScript'>" +
            "<Layout ecu='M74_orCAN' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='4000' />" +
            "<Layout ecu='M74_5_CAN' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='4000' />" +
            "<Layout ecu='M86_Protect' fullStart='C00000' fullSize='100000' bootSize='10000' partStart='C40000' partSize='40000' extSize='0' />" +
            "</Protocol>";

        /// <summary>M7.4.5, M75, Mikas12, M86: восстановление</summary>
        internal static object GetM7xRepairProtocol() =>
            "<Protocol name='M7x Repair' type='ptScript'>" +
            "<Layout ecu='M74_5_Repair' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='4000' />" +
            "<Layout ecu='M75_Repair' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C18000' partSize='8000' extSize='0' />" +
            "<Layout ecu='Mikas12_Repair' fullStart='C00000' fullSize='80000' bootSize='8000' partStart='C10000' partSize='10000' extSize='0' />" +
            "<Layout ecu='M86_Protect_Repair' fullStart='C00000' fullSize='100000' bootSize='10000' partStart='C40000' partSize='40000' extSize='0' />" +
            "</Protocol>";

        /// <summary>M86 без защиты</summary>
        internal static string MF_4CT_T2_D102 =>
            "<Protocol name='M86' type='ptScript'>" +
            "<Layout ecu='M86_NoProtect' fullStart='C00000' fullSize='100000' partStart='C40000' partSize='40000' bootStart='C00000' bootSize='10000' />" +
            "</Protocol>";

        /// <summary>Delphi MT05.2, MR140, HV240</summary>
        internal static object GetDelphiProtocol() =>
            "<Protocol name='Delphi' type='ptScript'>" +
            "<Layout ecu='Delphi_MT05_opdot2' fullStart='0' fullSize='80000' partStart='10000' partSize='10000' bootStart='0' bootSize='10000' />" +
            "<Layout ecu='Delphi_MT05_opdot2_Repair' fullStart='0' fullSize='80000' partStart='10000' partSize='10000' bootStart='0' bootSize='10000' />" +
            "<Layout ecu='Delphi_MR140' fullStart='0' fullSize='80000' partStart='70000' partSize='10000' bootStart='0' bootSize='8000' />" +
            "<Layout ecu='Delphi_MR140_Repair' fullStart='0' fullSize='80000' partStart='70000' partSize='10000' bootStart='0' bootSize='8000' />" +
            "<Layout ecu='Delphi_HV240' fullStart='0' fullSize='100000' partStart='E0000' partSize='20000' bootStart='0' bootSize='10000' />" +
            "<Layout ecu='Delphi_HV240_Repair' fullStart='0' fullSize='100000' partStart='E0000' partSize='20000' bootStart='0' bootSize='10000' />" +
            "</Protocol>";
    }
}
