namespace ScriptParser
{
    /// <summary>
    /// Тип лексемы.
    /// </summary>
    internal enum LexemType
    {
        identifier,
        hexNumber,
        number,
        stringLiteral,
        parenOpen,
        parenClose,
        curlyOpen,
        curlyClose,
        comma,
        semicolon,
        /// <summary>
        /// Прочие символы (операторы в теле функций скрипта).
        /// </summary>
        other,
        eof
    }
}
