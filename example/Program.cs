/*
 * Copies the folder named by the first argument to a sibling folder with a "-copy" suffix, prints
 * its short and relative paths, then deletes the copy.
 */
using System;
using System.IO;
using Common.FileSystemUtilities;

namespace Example
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("usage: dotnet run --project example -- FOLDER");
				return 1;
			}

			// Trimming the separator keeps the suffix on the folder name, so "/tmp/x/" gives
			// "/tmp/x-copy" rather than "/tmp/x/-copy".
			string source = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
			string copy = source + "-copy";
			FileSystem.CopyDirectory(source, copy, true);
			Console.WriteLine("copied to:  {0}", copy);
			Console.WriteLine("short path: {0}", FileSystem.MakeShortPath(copy));
			Console.WriteLine("relative:   {0}", FileSystem.MakePathRelative(source, copy));
			FileSystem.DeleteDirectory(copy, ".deleting");
			Console.WriteLine("deleted:    {0}", copy);
			return 0;
		}
	}
}
