using System;
using System.Collections.Generic;

namespace ScriptParser
{
    /// <summary>
    /// Нод ComboBox'а.
    /// </summary>
    internal class ComboBoxFuncNode: Node
    {
        /// <summary>
        /// Reading Type always gives comboBox because only the getter is overridden. Cases is not
        /// initialised here and stays null until it is assigned.
        /// </summary>
        internal override NodeType Type { get { return NodeType.comboBox; } }
        /// <summary>
        /// Ссылка элемента.
        /// </summary>
        public object Ref { get; set; }
        /// <summary>
        /// Заголовок Label'а.
        /// </summary>
        public string Text {get;set;}
        /// <summary>
        /// Координата X.
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// Координата Y.
        /// </summary>
        public int Top { get; set; }
        /// <summary>
        /// Длина поля комбобокса.
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Список вариантов комбобокса.
        /// </summary>
        public List<string> Cases {get;set;}
    }
}
