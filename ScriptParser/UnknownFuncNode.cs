namespace ScriptParser
{
    /// <summary>
    /// Нод неизвестной функции (функции скрипта onshow, onapply).
    /// </summary>
    internal class UnknownFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.unknown; } }
        /// <summary>
        /// Имя функции.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Текст тела функции.
        /// </summary>
        public string Text { get; set; }
    }
}
