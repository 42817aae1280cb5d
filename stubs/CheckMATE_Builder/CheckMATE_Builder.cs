// Stand-in for CheckMATE_Builder.exe: prints the arguments it was started with on one line.
using System;

public class CheckMATE_Builder {

	public static void  Main(string[] args) {
		Console.WriteLine(String.Join(" ", args));
	}
}
