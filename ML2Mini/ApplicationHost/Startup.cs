using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Bootstrap;

namespace ApplicationHost
{
	internal static class Startup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[STAThread]
		private static void Main()
		{
			aeopAONpQLSi1dLFGST.r7YBwaN9oxns0SwTod6.kLjw4iIsCLsZtxc4lksN0j();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			DiagnosticLog.Fr6PE1qz4WEm0();
			Application.Run(new ML2Mini.ML2Mini());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Startup()
		{
			InitializeRuntime();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			aeopAONpQLSi1dLFGST.r7YBwaN9oxns0SwTod6.kLjw4iIsCLsZtxc4lksN0j();
		}
	}
}
