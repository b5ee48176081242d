// TEMPORARY (issue 6): only so that CalcWindow builds and lists its calcs; issue 7 writes CheckLicense and Crypt.
using System.Collections.Generic;

namespace QUAROTRA
{
    public partial class CalcWindow
    {
        // No licence is held here: calcs with a key number stay unavailable (ParseStructs frees kn 0).
        private void CheckLicense(ref List<ZenlaVio.CalcStruct> structs)
        {
        }
    }
}

namespace ZenlaVio
{
    public static class Crypt
    {
        public static string Decrypt(byte[] data, int kn)
        {
            if (kn == 0)
                return System.Text.Encoding.UTF8.GetString(data);
            throw new System.Exception("No licence key for key number " + kn);
        }
    }
}
