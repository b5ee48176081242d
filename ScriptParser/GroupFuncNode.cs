using System.Collections.Generic;

namespace ScriptParser
{
    /// <summary>
    /// Нод GroupBox'а.
    /// </summary>
    internal class GroupFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.group; } }
        /// <summary>
        /// Заголовок GroupBox'а.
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
        /// Ширина.
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Высота.
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// Дочерние элементы.
        /// </summary>
        public List<Node> Nodes { get; set; }
    }
}
