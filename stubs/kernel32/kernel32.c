/*
 * Stands in for Windows' kernel32.dll on Linux, with only the one function that
 * kernel32.cs imports: GetShortPathName. .NET finds it as libkernel32.dll.so beside
 * the program; kernel32.targets builds it there.
 *
 * Linux file systems keep no 8.3 names, so the short form of each part of a path is
 * its own name, and the short path of an existing path is the path as given.
 * Strings are NUL-terminated UTF-16, as .NET marshals LPTStr here.
 */
#include <iconv.h>
#include <string.h>
#include <sys/stat.h>
#include <uchar.h>

int GetShortPathName(const char16_t *path, char16_t *shortPath, int shortPathLength)
{
	size_t length = 0;
	while (path[length])
		length++;

	char name[3 * length + 1];
	char *in = (char *)path, *out = name;
	size_t inLeft = 2 * length, outLeft = 3 * length;
	iconv_t utf16ToUtf8 = iconv_open("UTF-8", "UTF-16LE");
	size_t converted = iconv(utf16ToUtf8, &in, &inLeft, &out, &outLeft);
	iconv_close(utf16ToUtf8);
	*out = '\0';

	struct stat status;
	if (converted == (size_t)-1 || stat(name, &status) != 0)
		return 0;

	if ((int)length + 1 > shortPathLength)
		return (int)length + 1;

	memcpy(shortPath, path, (length + 1) * sizeof(char16_t));
	return (int)length;
}
