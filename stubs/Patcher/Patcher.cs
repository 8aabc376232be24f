/*
 * Stand-in for OLTPatcher.exe and Bin\Main.exe, the programs that the launcher starts after an
 * update and after a login; neither can be had here. It appends its own name and arguments to
 * started.log in the working folder and exits, so a run shows what was started and how.
 */
using System;
using System.IO;

namespace OLTPatcher
{
	static class Program
	{
		static void Main(string[] args)
		{
			File.AppendAllText("started.log", AppDomain.CurrentDomain.FriendlyName + " " + string.Join(" ", args) + Environment.NewLine);
		}
	}
}
