using System;

/// <summary>
/// The user's answer to DownloadFicha's "try again / cancel" message. WAIT while the message is
/// open.
/// </summary>
[Serializable]
public enum UserConfirm
{
		WAIT,
		CONFIRM,
		CANCEL
}
