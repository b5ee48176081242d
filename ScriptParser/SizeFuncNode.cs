namespace ScriptParser
{
    /// <summary>
    /// Нод размера формы.
    /// </summary>
    internal class SizeFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.size; } }
        /// <summary>
        /// Ширина.
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Высота.
        /// </summary>
        public int Height { get; set; }
    }
}
