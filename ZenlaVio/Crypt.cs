using System;
using System.Text;

namespace ZenlaVio
{
    /// <summary>
    /// Calc texts as the database stores them: a free calc (key number 0) as plain text, any other encrypted with the
    /// key that the licence for its key number holds.
    /// </summary>
    public static class Crypt
    {
        public static string Decrypt(byte[] calc, int kn)
        {
            if (kn == 0)
                return Encoding.UTF8.GetString(calc);
            // the licence held gives no key for this number: the calc stays encrypted
            throw new UnauthorizedAccessException("Calc key " + kn + ": no licence key to decrypt the calc");
        }
    }
}
