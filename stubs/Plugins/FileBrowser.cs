// Stand-in for the file-dialog plug-ins: SFB.ExtensionFilter and UniFileBrowser (UniFileBrowser.use), plus FileDialog,
// the one pending open-file request: a script's OpenFileWindow registers its callback there, and the player's
// `files PATH...` command answers it with FileDialog.Answer (no paths = the user cancelled).
using System;
using System.IO;

namespace SFB
{
	public struct ExtensionFilter
	{
		public string Name;
		public string[] Extensions;
		public ExtensionFilter(string filterName, params string[] filterExtensions) { Name = filterName; Extensions = filterExtensions; }
	}
}

/// <summary>The open file dialog waiting for its answer, if any.</summary>
public static class FileDialog
{
	static Action<string[]> pending;

	internal static void Open(Action<string[]> callback) { pending = callback; }

	/// <summary>Closes the open dialog with these files (full paths are made of relative ones); none means cancel.
	/// False when no dialog was open.</summary>
	public static bool Answer(params string[] paths)
	{
		Action<string[]> cb = pending;
		if (cb == null) return false;
		pending = null;
		string[] full = Array.ConvertAll(paths ?? new string[0], p => Path.GetFullPath(p));
		cb(full);
		return true;
	}
}

public class UniFileBrowser
{
	public static readonly UniFileBrowser use = new UniFileBrowser();

	public void SetFileExtensions(string[] extensions) { }
	public void SetWindowTitle(string title) { }
	public void OpenFileWindow(Action<string[]> onFilesChosen) { FileDialog.Open(onFilesChosen); }
	public char getPathChar() { return Path.DirectorySeparatorChar; }
}
