/*
 * Stores a script file's name, extension and path as three public strings.
 */
using System;

namespace ScriptParser
{
    public class ScriptFile
    {
        public String extension;
        public String name;
        public String path;
    }
}
