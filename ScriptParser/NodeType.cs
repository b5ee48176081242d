namespace ScriptParser
{
    /// <summary>
    /// Тип узла дерева.
    /// </summary>
    internal enum NodeType
    {
        form,
        size,
        group,
        checkBox,
        comboBox,
        hexDigit,
        digit,
        picture,
        unknown
    }
}
