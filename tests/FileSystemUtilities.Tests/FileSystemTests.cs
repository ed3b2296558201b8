/*
 * xUnit tests for FileSystem. xUnit builds a new instance for each test, so every test gets its
 * own temp root, which the constructor creates and Dispose removes with all its contents. MakeFile
 * places files under that root, and the tests check copying, attribute setting, deletion, short
 * paths, and the string-only helpers MakePathRelative and ResolvePath.
 */
using System;
using System.IO;
using Xunit;

namespace Common.FileSystemUtilities.Tests
{
	public class FileSystemTests : IDisposable
	{
		/// <summary>
		/// GetRandomFileName makes a name unlikely to clash with anything already in the temp
		/// folder.
		/// </summary>
		private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FileSystemTests()
		{
			Directory.CreateDirectory(root);
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		private string MakeFile(string relativePath, string text)
		{
			string path = Path.Combine(root, relativePath);
			// CreateDirectory makes every missing parent and does nothing if the folder exists, so
			// nested relative paths work.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		[Fact]
		public void MakeShortPathGivesAnExistingPathAsItIsOrThrows()
		{
			string file = MakeFile(Path.Combine("Résumé files", "cv.txt"), "cv");
			// Segments of 200 and 100 characters push this path past 300 characters, and the test
			// expects MakeShortPath to throw IOException for it, as it does for a missing file.
			string longPath = Directory.CreateDirectory(Path.Combine(root, new string('d', 200), new string('e', 100))).FullName;

			Assert.Equal(file, FileSystem.MakeShortPath(file));
			Assert.Throws<IOException>(() => FileSystem.MakeShortPath(Path.Combine(root, "missing.txt")));
			Assert.Throws<IOException>(() => FileSystem.MakeShortPath(longPath));
		}

		[Fact]
		public void SetFileAttributesReachesSubfoldersOnlyWithRecurse()
		{
			string top = MakeFile("top.txt", "top");
			string nested = MakeFile(Path.Combine("sub", "nested.txt"), "nested");

			FileSystem.SetFileAttributes(root, false, FileAttributes.ReadOnly);
			Assert.True(File.GetAttributes(top).HasFlag(FileAttributes.ReadOnly));
			Assert.False(File.GetAttributes(nested).HasFlag(FileAttributes.ReadOnly));

			FileSystem.SetFileAttributes(root, true, FileAttributes.ReadOnly);
			Assert.True(File.GetAttributes(nested).HasFlag(FileAttributes.ReadOnly));
		}

		[Fact]
		public void CopyDirectoryCopiesTheTreeAndOverwritesOnlyWhenAsked()
		{
			MakeFile(Path.Combine("source", "a.txt"), "new a");
			MakeFile(Path.Combine("source", "sub", "b.txt"), "b");
			string copiedA = MakeFile(Path.Combine("copy", "a.txt"), "old a");
			string source = Path.Combine(root, "source");
			string copy = Path.Combine(root, "copy");

			// The existing copy/a.txt makes the copy fail when overwrite is false, and the next
			// line checks that its old text survived.
			Assert.Throws<IOException>(() => FileSystem.CopyDirectory(source, copy, false));
			Assert.Equal("old a", File.ReadAllText(copiedA));

			FileSystem.CopyDirectory(source, copy, true);
			Assert.Equal("new a", File.ReadAllText(copiedA));
			Assert.Equal("b", File.ReadAllText(Path.Combine(copy, "sub", "b.txt")));
		}

		[Fact]
		public void DeleteDirectoryRemovesATreeWithReadOnlyFilesButNotWhatItLinksTo()
		{
			string tree = Path.Combine(root, "tree");
			File.SetAttributes(MakeFile(Path.Combine("tree", "sub", "locked.txt"), "locked"), FileAttributes.ReadOnly);
			string kept = MakeFile(Path.Combine("kept", "kept.txt"), "kept");
			// The link inside the tree points at the kept folder, so deleting the tree must remove
			// the link without deleting the files it leads to.
			Directory.CreateSymbolicLink(Path.Combine(tree, "link"), Path.GetDirectoryName(kept));

			FileSystem.DeleteDirectory(tree);

			Assert.False(Directory.Exists(tree));
			Assert.True(File.Exists(kept));
		}

		[Fact]
		public void DeleteDirectoryWithSuffixLeavesNeitherName()
		{
			string tree = Path.Combine(root, "tree");
			File.SetAttributes(MakeFile(Path.Combine("tree", "sub", "locked.txt"), "locked"), FileAttributes.ReadOnly);

			FileSystem.DeleteDirectory(tree, ".deleting");

			Assert.False(Directory.Exists(tree));
			Assert.False(Directory.Exists(tree + ".deleting"));
		}

		[Fact]
		public void MakePathRelativeWalksUpFromTheCommonPrefix()
		{
			// The common prefix is "/a", so one ".." climbs out of "b", then "c/d.txt" is
			// appended.
			Assert.Equal("../c/d.txt", FileSystem.MakePathRelative("/a/b", "/a/c/d.txt"));
			Assert.Throws<ArgumentNullException>(() => FileSystem.MakePathRelative(null, "/a"));
			Assert.Throws<ArgumentException>(() => FileSystem.MakePathRelative("/a", ""));
			// Both paths are relative here, and that is expected to be rejected.
			Assert.Throws<ArgumentException>(() => FileSystem.MakePathRelative("a/b", "c/d"));
		}

		[Fact]
		public void ResolvePathCollapsesDotsIntoThePath()
		{
			Assert.Equal("/a/c", FileSystem.ResolvePath("/a/b/../c"));
			// The second path is resolved against the folder of the first: from "/a/b",
			// "./c/../d.txt" collapses to "/a/b/d.txt".
			Assert.Equal("/a/b/d.txt", FileSystem.ResolvePath("/a/b/file.txt", "./c/../d.txt"));
			// An absolute second path ignores the first entirely.
			Assert.Equal("/e/f.txt", FileSystem.ResolvePath("/a/b/file.txt", "/e/f.txt"));
		}
	}
}
