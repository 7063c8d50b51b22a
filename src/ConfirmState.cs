using System;

/// <summary>
/// The confirmation step play_questions is in: a chosen option to confirm, self-evaluation
/// points, the written answer panel, the file upload panel, or the worksheet rating.
/// </summary>
[Serializable]
public enum ConfirmState
{
		NONE,
		CONFIRMA_ESCOLHA,
		AUTO_AVALIA,
		CONFIRM_TEXTUAL,
		CONFIRM_UPLOADFILE,
		RATE_STARS
}
