namespace ScriptParser
{
    /// <summary>
    /// Тип функции скрипта.
    /// </summary>
    internal enum TypeScript
    {
        onApply,
        onShow,
        unknown
    }
}
