/*
 * Wraps one Endian value as EventArgs data.
 */
using System;

namespace MMBinaryViewer
{
    public class EndianChangeEventArgs : EventArgs
    {
        private Endian endian;
        public EndianChangeEventArgs(Endian endian)
        {
            this.endian = endian;
        }
        public Endian Endian
        {
            get { return endian; }
            // Writable, so any holder of these args can overwrite the carried value.
            set { endian = value; }
        }
    }
}
