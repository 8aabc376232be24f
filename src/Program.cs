/*
 * Runs the MU launcher window when the first argument is exactly "MU", and the WW launcher window
 * otherwise, including when there are no arguments.
 */
using System;
using System.Windows.Forms;

namespace OLTLauncher
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length > 0 && args[0] == "MU")
				Application.Run(new frmLauncher_MU());
			else
				Application.Run(new frmLauncher_WW());
		}
	}
}
