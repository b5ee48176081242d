/*
 * Wraps one NumSys value as EventArgs data.
 */
using System;

namespace MMBinaryViewer
{
    public class NumSysChangeEventArgs : EventArgs
    {
        private NumSys numSys;
        public NumSysChangeEventArgs(NumSys numSys)
        {
            this.numSys = numSys;
        }
        public NumSys NumSys
        {
            get { return numSys; }
            // Writable, so any holder of these args can replace the carried value.
            set { numSys = value; }
        }
    }
}
