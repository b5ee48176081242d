/*
 * Extension method that reports whether a value equals any element of an array; an empty array
 * gives false.
 */
using System;

namespace ScriptParser
{
    /// <summary>
    /// Класс вспомогательных функций. 
    /// </summary>
    internal static class Extensions
    {
        internal static bool IsAnyOf<T>(this T source, T[] elements)
        {
            foreach (T element in elements)
            {
                // object.Equals treats two nulls as equal, so a null source matches a null
                // element.
                if (object.Equals(source, element)) { return true; }
            }
            return false;
        }
    }
}
