using System;

/// <summary>
/// Where the current sub-question of play_questions stands: to be answered (RESOLVER), answered
/// (RESPONDIDO), or another user's answer to be given points (AVALIAR).
/// </summary>
[Serializable]
public enum SubViewState
{
		NONE,
		RESOLVER,
		RESPONDIDO,
		AVALIAR
}
