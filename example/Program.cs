// Console host: plays the input script given (or stdin) on the ride scene, printing a line after each
// "frames" command.
using System;
using System.IO;

public static class Program
{
	public static void Main(string[] args)
	{
		var scene = new RideScene();
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			string report = scene.Run(line);
			if (report != null)
				Console.WriteLine(report);
		}
	}
}
