// The scenes play_questions, camera and VoiceRecorder, built in code (see SceneKit).
using UnityEngine;

public static class QuestionScenes
{
	public static void PlayQuestions()
	{
	}

	public static void Camera()
	{
	}

	public static void VoiceRecorder()
	{
	}

}
