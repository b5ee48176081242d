/*
 * Records one UI change as a name, an Object value and a UIChangeType, all filled in by the
 * constructor.
 */
using System;

namespace ScriptParser
{
    class UIChangeInfo
    {
        public String name;
        public Object value;
        public UIChangeType type;
        public UIChangeInfo(String name, Object value, UIChangeType type)
        {
            this.name = name;
            this.value = value;
            this.type = type;
        }
    }
}
