using System;
using System.IO;
using System.Windows.Forms;

namespace QUAROTRA
{
    static class Program
    {
        /// <summary>
        /// Opens the chip database beside the program (made from QUAROTRA.sql at first start) and runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Application.Run(new MainWindow(ZenlaVio.DBScript.MakeDb(Path.Combine(dir, "QUAROTRA.db"), Path.Combine(dir, "QUAROTRA.sql"))));
        }
    }
}
