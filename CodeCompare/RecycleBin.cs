using System;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Sends files and folders to the desktop trash (the freedesktop.org layout: the item goes to
/// Trash/files, a .trashinfo record with its original path and deletion time to Trash/info), so
/// a delete can be undone from the file manager.
/// </summary>
internal static class RecycleBin
{
	public static bool Send(string path)
	{
		string fullPath = Path.GetFullPath(path.TrimEnd('\\', '/'));
		bool isDirectory = Directory.Exists(fullPath);
		if (!isDirectory && !File.Exists(fullPath))
		{
			return false;
		}

		string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		if (string.IsNullOrEmpty(dataHome))
		{
			dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share");
		}
		string filesFolder = Path.Combine(dataHome, "Trash/files");
		string infoFolder = Path.Combine(dataHome, "Trash/info");
		Directory.CreateDirectory(filesFolder);
		Directory.CreateDirectory(infoFolder);

		string name = Path.GetFileName(fullPath);
		string trashName = name;
		for (int i = 1; File.Exists(Path.Combine(infoFolder, trashName + ".trashinfo")) || File.Exists(Path.Combine(filesFolder, trashName)) || Directory.Exists(Path.Combine(filesFolder, trashName)); i++)
		{
			trashName = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", name, i);
		}

		string infoPath = Path.Combine(infoFolder, trashName + ".trashinfo");
		File.WriteAllText(infoPath, string.Format(CultureInfo.InvariantCulture, "[Trash Info]\nPath={0}\nDeletionDate={1:yyyy-MM-ddTHH:mm:ss}\n",
			Uri.EscapeUriString(fullPath), DateTime.Now), new UTF8Encoding(false));

		string target = Path.Combine(filesFolder, trashName);
		try
		{
			if (isDirectory)
			{
				MoveDirectory(fullPath, target);
			}
			else
			{
				File.Move(fullPath, target);
			}
			return true;
		}
		catch (Exception)
		{
			File.Delete(infoPath);
			throw;
		}
	}

	/// <summary>
	/// Directory.Move cannot cross file systems; then the tree is copied and the original removed.
	/// </summary>
	private static void MoveDirectory(string source, string target)
	{
		try
		{
			Directory.Move(source, target);
		}
		catch (IOException)
		{
			CopyDirectory(source, target);
			Directory.Delete(source, true);
		}
	}

	private static void CopyDirectory(string source, string target)
	{
		Directory.CreateDirectory(target);
		foreach (string file in Directory.GetFiles(source))
		{
			File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
		}
		foreach (string folder in Directory.GetDirectories(source))
		{
			CopyDirectory(folder, Path.Combine(target, Path.GetFileName(folder)));
		}
	}
}
