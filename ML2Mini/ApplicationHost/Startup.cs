using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ApplicationHost
{
	internal static class Startup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new ML2Mini.ML2Mini());
		}
	}
}
