// The scenes splash, login, registration and aderir_disciplina_ou_grupo, built in code (see SceneKit).
using UnityEngine;

public static class SignInScenes
{
	public static void Splash()
	{
	}

	public static void Login()
	{
	}

	public static void Registration()
	{
	}

	public static void JoinSubjectOrGroup()
	{
	}

}
