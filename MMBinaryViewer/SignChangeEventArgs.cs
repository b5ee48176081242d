/*
 * Wraps one Sign value as EventArgs data.
 */
using System;

namespace MMBinaryViewer
{
    public class SignChangeEventArgs : EventArgs
    {
        private Sign sign;
        public SignChangeEventArgs(Sign sign)
        {
            this.sign = sign;
        }
        public Sign Sign
        {
            get { return sign; }
            // Writable, so whoever holds these args can swap the sign.
            set{   sign = value; }
        }
    }
}
