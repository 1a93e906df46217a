// Stand-in for H2Reg.exe, the Windows tool that registers Microsoft Help 2 collections, which
// cannot run here. It registers nothing: it appends the command line and the working folder it
// was started with to H2Reg.log in that folder, so the installer's call can be checked.
using System;
using System.IO;

internal static class H2Reg
{
	private static int Main(string[] args)
	{
		File.AppendAllText("H2Reg.log", Environment.CurrentDirectory + "|" + string.Join(" ", args) + Environment.NewLine);
		return 0;
	}
}
