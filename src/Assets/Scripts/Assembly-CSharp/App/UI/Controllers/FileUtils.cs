/*
 * File helpers: DeleteFile skips empty names and missing files; CombinePaths folds its parts left
 * to right with Path.Combine and returns null for a null array.
 */
using System.IO;

// <summary>
// Utilities for interacting with Files.
// </summary>
public class FileUtils
{
	public static void DeleteFile(string file)
	{
		if (file.Length > 0)
		{
			if (File.Exists(file))
			{
				File.Delete(file);
			}
		}
	}

	public static string CombinePaths(params string[] paths)
	{
		if (paths == null)
			return null;

		string ret = paths[0];
		for(int idx = 1; idx < paths.Length; ++idx)
			ret = Path.Combine(ret, paths[idx]);
		return ret;
	}
}
