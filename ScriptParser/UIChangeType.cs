namespace ScriptParser
{
    /// <summary>
    /// Тип изменяемого значения контрола.
    /// </summary>
    internal enum UIChangeType
    {
        text,
        textColor,
        textFont
    }
}
