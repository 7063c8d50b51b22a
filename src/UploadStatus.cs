using System;

/// <summary>
/// Result of the last upload or download of DownloadFicha and play_questions. NONE until one has
/// run.
/// </summary>
[Serializable]
public enum UploadStatus
{
		NONE,
		SUCCESS,
		FAIL
}
