namespace ScriptParser
{
    /// <summary>
    /// Нод изображения.
    /// </summary>
    internal class PictureFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.picture; } }
        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        public object Ref { get; set; }
        /// <summary>
        /// Имя изображения.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Координата X.
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// Координата Y.
        /// </summary>
        public int Top { get; set; }
    }
}
