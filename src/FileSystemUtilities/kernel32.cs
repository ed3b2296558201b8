/*
 * Declares the Windows short-path API that FileSystem.MakeShortPath calls to get the short form of
 * a path.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Common.FileSystemUtilities
{
	class Kernel32
	{
		/// <summary>
		/// With CharSet.Auto, the runtime picks the ANSI or Unicode entry point. The call returns
		/// zero on failure, or a length larger than the buffer when the buffer is too small.
		/// </summary>
		[DllImport("kernel32.dll",CharSet=CharSet.Auto)]
		public static extern int GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)] string path,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
			int shortPathLength
		);
	}
}
