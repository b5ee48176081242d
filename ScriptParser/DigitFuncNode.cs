namespace ScriptParser
{
    /// <summary>
    /// Нод текстового поля ввода.
    /// </summary>
    internal class DigitFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.digit; } }
        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        public object Ref { get; set; }
        /// <summary>
        /// Заголовок Label'а.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Координата X.
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// Координата Y.
        /// </summary>
        public int Top { get; set; }
        /// <summary>
        /// Ширина поля ввода.
        /// </summary>
        public int Width { get; set; }
    }
}
