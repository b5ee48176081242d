using System.Collections.Generic;

namespace ScriptParser
{
    /// <summary>
    /// Нод формы.
    /// </summary>
    internal class FormFuncNode: Node
    {
        internal override NodeType Type { get { return NodeType.form; } }
        /// <summary>
        /// Дочерние элементы.
        /// </summary>
        public List<Node> Nodes { get; set; }
    }
}
