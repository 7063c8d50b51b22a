using System;

/// <summary>
/// State of the camera scene (CtrlCamera). play_questions reads it on return: TIRA_FOTO means one
/// confirmed photo, TIRA_MULTI_FOTO confirmed photos, NONE nothing to send.
/// </summary>
[Serializable]
public enum CameraState
{
		NONE,
		TIRA_FOTO,
		TIRA_MULTI_FOTO,
		CONFIRMA_FOTO,
		CONFIRMA_MULTI_FOTO,
		PREVIEW_MULTI_FOTO
}
