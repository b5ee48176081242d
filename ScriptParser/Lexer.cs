using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ScriptParser
{
    /// <summary>
    /// Разбивает текст скрипта на лексемы.
    /// </summary>
    internal static class Lexer
    {
        /// <summary>
        /// Пробелы и комментарии между лексемами.
        /// </summary>
        private static readonly Regex space = new Regex(@"\G(\s|//[^\n]*|/\*.*?\*/)*", RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Определения лексем в порядке распознавания.
        /// </summary>
        private static readonly DynamicLexemDefinition[] definitions =
        {
            new DynamicLexemDefinition(@"[\p{L}_][\p{L}\d_]*", LexemType.identifier),
            new DynamicLexemDefinition(@"0[xX][0-9A-Fa-f]+", LexemType.hexNumber),
            new DynamicLexemDefinition(@"\d+", LexemType.number),
            new DynamicLexemDefinition(@"(""(\\.|[^""\\\n])*""|'(\\.|[^'\\\n])*')", LexemType.stringLiteral),
            new DynamicLexemDefinition(@"\(", LexemType.parenOpen),
            new DynamicLexemDefinition(@"\)", LexemType.parenClose),
            new DynamicLexemDefinition(@"\{", LexemType.curlyOpen),
            new DynamicLexemDefinition(@"\}", LexemType.curlyClose),
            new DynamicLexemDefinition(@",", LexemType.comma),
            new DynamicLexemDefinition(@";", LexemType.semicolon),
            new DynamicLexemDefinition(@".", LexemType.other)
        };

        /// <summary>
        /// Разбивает скрипт на лексемы; последняя лексема - конец скрипта (eof).
        /// </summary>
        /// <param name="src">Текст скрипта.</param>
        /// <returns>Список лексем.</returns>
        internal static List<Lexem> Parse(string src)
        {
            List<Lexem> lexems = new List<Lexem>();
            int offset = space.Match(src, 0).Length;
            while (offset < src.Length)
            {
                foreach (DynamicLexemDefinition d in definitions)
                {
                    Match m = d.Representation.Match(src, offset);
                    if (m.Success)
                    {
                        lexems.Add(new Lexem { Type = d.Type, Value = m.Value, Offset = offset, Length = m.Length });
                        offset += m.Length;
                        break;
                    }
                }
                offset += space.Match(src, offset).Length;
            }
            lexems.Add(new Lexem { Type = LexemType.eof, Value = string.Empty, Offset = src.Length });
            return lexems;
        }

        /// <summary>
        /// Формирует ошибку разбора с указанием места в скрипте.
        /// </summary>
        /// <param name="src">Текст скрипта.</param>
        /// <param name="offset">Смещение ошибки.</param>
        /// <param name="text">Описание ошибки.</param>
        internal static FormatException Error(string src, int offset, string text)
        {
            int line = 1 + Regex.Matches(src.Substring(0, offset), "\n").Count;
            int column = offset - src.LastIndexOf('\n', Math.Max(offset - 1, 0));
            return new FormatException(string.Format("Ошибка скрипта, строка {0}, столбец {1}: {2}", line, column, text));
        }
    }
}
