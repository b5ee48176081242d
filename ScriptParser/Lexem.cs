/*
 * Pairs a lexem's type and text with an inherited source location.
 */
using System;

namespace ScriptParser
{
    class Lexem : LocationEntity
    {
        internal LexemType Type;
        internal string Value;
    }
}
