using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using System.Runtime.InteropServices;

namespace Common.FileSystemUtilities
{
	public class FileSystem
	{
		public static string MakeShortPath(string path)
		{
			int length = 255;	// windows max
			StringBuilder shortPath = new StringBuilder(length);
			// Returns 0 on failure, or the buffer size it needs when 255 characters is too small,
			// so either value means there is no usable result.
			int shortLength = Kernel32.GetShortPathName(path, shortPath, length);
			if (shortLength == 0 || shortLength > length)
				throw new IOException(string.Format("Could not make a short path for '{0}'", path));
			return shortPath.ToString();
		}
		
		/// <summary>
		/// Replaces the whole attribute set of every file under path. The directories themselves
		/// keep their attributes.
		/// </summary>
		public static void SetFileAttributes(string path, bool recurse, FileAttributes attributes)
		{
			if (recurse)
			{
				string[] directoryPaths = Directory.GetDirectories(path);
				foreach (string subPath in directoryPaths)
				{
					SetFileAttributes(subPath, recurse, attributes);
				}
			}

			string[] filePaths = Directory.GetFiles(path);
			foreach (string filePath in filePaths)
			{
				FileInfo fileInfo = new FileInfo(filePath);
				fileInfo.Attributes = attributes;
			}
		}
		
		/// <summary>
		/// Existing destination folders are merged into. With overwrite false, File.Copy throws on
		/// the first file that already exists.
		/// </summary>
		public static void CopyDirectory(string sourcePath, string destinationPath, bool overwrite)
		{
			if (!Directory.Exists(destinationPath))
			{
				Directory.CreateDirectory(destinationPath);
			}

			string[] sourceDirectories = Directory.GetDirectories(sourcePath);
			foreach (string sourceDirectory in sourceDirectories)
			{
				DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
				CopyDirectory(directory.FullName, Path.Combine(destinationPath, directory.Name), overwrite);
			}

			string[] sourceFiles = Directory.GetFiles(sourcePath);
			foreach (string file in sourceFiles)
			{
				FileInfo fileInfo = new FileInfo(file);
				File.Copy(fileInfo.FullName, Path.Combine(destinationPath, fileInfo.Name), overwrite);
			}
		}

		public static void DeleteDirectory(string path)
		{
			string[] files = Directory.GetFiles(path);
			foreach (string file in files)
			{
				// File.Delete fails on read-only files, so their attributes are cleared first.
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}
            
			string[] directories = Directory.GetDirectories(path);
			foreach (string directory in directories)
			{
				if (new DirectoryInfo(directory).LinkTarget != null)
					Directory.Delete(directory);	// a link: its target is not ours to delete
				else
					DeleteDirectory(directory);
			}

			// This is only reached once the folder is empty, because this call is not recursive.
			Directory.Delete(path);
		}

		public static void DeleteDirectory(string path, string tempSuffix)
		{
			SetFileAttributes(path, true, FileAttributes.Normal);
			string tempName = string.Format("{0}{1}", path, tempSuffix);
			// After the move the original path is free, even if the delete below stops partway.
			Directory.Move(path, tempName);
			DeleteDirectory(tempName);
		}

		/// <summary>
		/// Creates a relative path from one file or folder to another.
		/// </summary>
		/// <param name="fromDirectory">Contains the directory that defines the start of the relative path.</param>
		/// <param name="toPath">Contains the path that defines the endpoint of the relative path.</param>
		/// <returns>The relative path from the start directory to the end path.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentException"></exception>
		public static string MakePathRelative(string fromDirectory, string toPath)
		{
			if (fromDirectory == null)
				throw new ArgumentNullException("fromDirectory");

			if (fromDirectory.Length == 0)
				throw new ArgumentException("Must contain a valid path", "fromDirectory");

			if (toPath == null)
				throw new ArgumentNullException("toPath");

			if (toPath.Length == 0)
				throw new ArgumentException("Must contain a valid path", "toPath");

			if (Path.IsPathRooted(fromDirectory) && Path.IsPathRooted(toPath))
			{
				string fromRoot = Path.GetPathRoot(fromDirectory);
				string toRoot = Path.GetPathRoot(toPath);
				if (string.Compare(fromRoot, toRoot) != 0)
				{
					throw new ArgumentException(string.Format("The paths '{0}' and '{1}' have different roots", fromDirectory, toPath));
				}
			}

			// Only Path.DirectorySeparatorChar splits, and segments are compared case-sensitively.
			// Example: from "C:\a\b" to "C:\a\c\d.txt" shares "C:" and "a", which gives
			// "..\c\d.txt".
			string[] fromDirs = fromDirectory.Split(Path.DirectorySeparatorChar);
			string[] toDirs = toPath.Split(Path.DirectorySeparatorChar);
			int max = Math.Min(fromDirs.Length, toDirs.Length);
			int lastCommon = -1;
			for (int i = 0; i < max; i++)
			{
				if (string.Compare(fromDirs[i], toDirs[i]) != 0)
					break;
				lastCommon = i;
			}
			if (lastCommon == -1)
			{
				throw new ArgumentException(string.Format("The paths '{0}' and '{1}' do not have a common prefix path.", fromDirectory, toPath));
			}

			List<string> relativeDirs = new List<string>();
			// Empty elements from a trailing separator add no "..". Equal paths give an empty
			// string.
			for (int i = lastCommon + 1; i < fromDirs.Length; i++)
				if (fromDirs[i].Length > 0)
					relativeDirs.Add("..");

			for (int i = lastCommon + 1; i < toDirs.Length; i++)
				relativeDirs.Add(toDirs[i]);

			return string.Join(Path.DirectorySeparatorChar.ToString(), relativeDirs.ToArray());
		}

		/// <summary>
		/// Resolves relative path elements relative to the current path root to make a valid path string.
		/// In other words, collapses ".." and "." in a string to the expanded path it represents.
		/// </summary>
		/// <param name="path">The path string to resolve.</param>
		/// <returns>The full path with all relative path elements replaced with the expanded path they represent.</returns>
		public static string ResolvePath(string path)
		{
			string resolvedPath = path;
			if (path.Contains(".."))
			{
				// Everything before the first ".." is the root. For example, "C:\a\b\..\c" gives
				// root "C:\a\b\" and relative "..\c", which resolves to "C:\a\c".
				int firstDot = path.IndexOf("..");
				string root = path.Substring(0, firstDot);
				string relative = path.Substring(firstDot);
				resolvedPath = ResolvePath(root, relative);
			}

			return resolvedPath;
		}

		/// <summary>
		/// Resolves an relative path from a root path to make a valid path string.
		/// In other words, collapses ".." and "." in a string to the expanded path it represents.
		/// </summary>
		/// <param name="root">The root path that the relative path will be based from/</param>
		/// <param name="relativePath">The relative path to resolve.</param>
		/// <returns>The full path with all relative path elements replaced with the expanded path they represent.</returns>
		public static string ResolvePath(string root, string relativePath)
		{
			if (Path.IsPathRooted(relativePath))
			{
				return relativePath;
			}

			string resolvedPath = "";

			char[] pathSeparators = new char[] { '\\', '/' };

			// The last element of root is dropped as if it were a file name, unless root ends with
			// a separator. A bare drive root has no directory name, so the fallback uses the root
			// itself.
			string rootDir = Path.GetDirectoryName(root);
			if (string.IsNullOrEmpty(rootDir))
			{
				rootDir = Path.GetPathRoot(root);
			}
			string[] rootElements = rootDir.Split(pathSeparators);

			List<string> elements = new List<string>(rootElements);

			string[] relativeElements = relativePath.Split(pathSeparators);

			foreach (string element in relativeElements)
			{
				if (element == "..")
				{
					// The first element is never removed, so ".." cannot climb above the root.
					if (elements.Count > 1)
					{
						elements.RemoveAt(elements.Count - 1);
					}
				}
				else if (element == ".")
				{
					// skip this one
				}
				else
				{
					elements.Add(element);
				}
			}


			bool first = true;
			foreach (string element in elements)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					// Both separator kinds in the input come out as Path.DirectorySeparatorChar.
					resolvedPath += Path.DirectorySeparatorChar;
				}
				resolvedPath += element;
			}

			return resolvedPath;
		}
	}
}
