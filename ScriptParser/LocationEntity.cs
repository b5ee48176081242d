namespace ScriptParser
{
    /// <summary>
    /// Информация по позиции узла дерева в скрипте.
    /// </summary>
    internal class LocationEntity
    {
        /// <summary>
        /// Смещение узла дерева.
        /// </summary>
        internal int Offset;
        /// <summary>
        /// Длина узла дерева.
        /// </summary>
        internal int Length;
        /// <summary>
        /// Позиция начала узла дерева.
        /// </summary>
        internal int StartLocation;
        /// <summary>
        /// Позиция конца узла дерева.
        /// </summary>
        internal int EndLocation;
    }
}
