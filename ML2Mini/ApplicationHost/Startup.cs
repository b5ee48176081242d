using System;
using System.Windows.Forms;

namespace ApplicationHost
{
	internal static class Startup
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new ML2Mini.ML2Mini());
		}
	}
}
