using System;
using System.Text.RegularExpressions;

namespace ScriptParser
{
    /// <summary>
    /// Представляет лексемы служебных слов помещённых в память.
    /// </summary>
    internal class LexemDefinition<T>
    {

        /// <summary>
        /// Получает тип лексемы распознавания.
        /// </summary>
        public LexemType Type { get; protected internal set; }

        /// <summary>
        /// Регулярное выражение лексемы.
        /// </summary>
        public T Representation { get; protected set; }

    }

    internal class DynamicLexemDefinition : LexemDefinition<System.Text.RegularExpressions.Regex>
    {
        /// <summary>
        /// Инициализирует лексему служебного слова, изменяемую в процессе парсинга.
        /// </summary>
        /// <param name="rep">Регулярное выражение лексемы.</param>
        /// <param name="type">Тип лексемы распознавания.</param>
        /// <returns>Лексема служебного слова, размещаемая в памяти.</returns>
        internal DynamicLexemDefinition(string rep, LexemType type)
        {
            // \G pins the match to the start position, so Match(input, pos) recognises a lexeme
            // only if it begins exactly at pos, instead of scanning ahead. rep is read as a
            // pattern, not as literal text.
            Representation = new Regex(@"\G" + rep, RegexOptions.Compiled);
            Type = type;
        }
    }
}
