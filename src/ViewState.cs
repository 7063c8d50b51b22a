using System;

/// <summary>
/// What play_questions shows for the current sub-question: nothing (HIDE), an empty worksheet, a
/// tutorial, a multiple choice or true/false question, or an open question by its answer kind
/// (photo, written, file, voice, video).
/// </summary>
[Serializable]
public enum ViewState
{
		HIDE,
		EMPTY_WS,
		TUTORIAL,
		ESCOLHA_MULTIPLA,
		PERGUNTA_ABERTA,
		PERGUNTA_TEXTUAL,
		PERGUNTA_UPLOADFILE,
		PERGUNTA_ORAL,
		PERGUNTA_VIDEO
}
