using System;


namespace ScriptParser
{
    /// <summary>
    /// Базовый узел.
    /// </summary>
    internal class Node : LocationEntity
    {
        /// <summary>
        /// Тип узла.
        /// </summary>
        internal virtual NodeType Type { get; set; }
    }
}
