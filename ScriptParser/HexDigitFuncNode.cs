using System;

namespace ScriptParser
{
    /// <summary>
    /// Поле ввода.
    /// </summary>
    internal class HexDigitFuncNode: Node
    {
        /// <summary>
        /// Type always reads hexDigit, even after assignment, because only the getter is
        /// overridden. Bottom and SymbolsCount are plain values with no range checks here.
        /// </summary>
        internal override NodeType Type { get { return NodeType.hexDigit; } }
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
        /// Нижняя граница.
        /// </summary>
        public int Bottom { get; set; }
        /// <summary>
        /// Количество символов в поле ввода.
        /// </summary>
        public int SymbolsCount { get; set; }

    }
}
