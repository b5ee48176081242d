using System;

namespace ScriptParser
{
    /// <summary>
    /// Нод CheckBox'а.
    /// </summary>
    internal class CheckBoxFuncNode: Node
    {
        /// <summary>
        /// Only the getter is overridden, so assigning Type still compiles, but reading it always
        /// returns checkBox.
        /// </summary>
        internal override NodeType Type { get { return NodeType.checkBox; } }
        
        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        public object Ref {get;set;}
        /// <summary>
        /// Заголовок CheckBox'а.
        /// </summary>
        public string Text {get;set;}
        /// <summary>
        /// Координата X.
        /// </summary>
        public int Left {get; set;}        
        /// <summary>
        /// Координата Y.
        /// </summary>
        public int Top {get; set;}
    }
}
