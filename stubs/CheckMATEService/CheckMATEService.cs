// Stand-in for the CheckMATEService pipe service: answers each request line with the folder given as its argument.
using System;
using System.IO;
using System.IO.Pipes;

public class CheckMATEService {

	public static void  Main(string[] args) {
		while (true) {
			using (var pipe = new NamedPipeServerStream("CheckMATEService"))
			using (var reader = new StreamReader(pipe))
			using (var writer = new StreamWriter(pipe)) {

				pipe.WaitForConnection();

				reader.ReadLine();
				writer.WriteLine(args[0]);
				writer.Flush();
			}
		}
	}
}
