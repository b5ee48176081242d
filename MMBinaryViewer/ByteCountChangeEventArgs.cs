/*
 * Wraps one ByteCount value as EventArgs data.
 */
using System;


namespace MMBinaryViewer
{
    public class ByteCountChangeEventArgs : EventArgs
    {
        private ByteCount byteCount;
        public ByteCountChangeEventArgs(ByteCount byteCount)
        {
            // Goes through the public setter, and receivers may also replace the value afterwards.
            this.ByteCount = byteCount;
        }
        public ByteCount ByteCount
        {
            get { return byteCount; }
            set { byteCount = value; }
        }
    }
}
