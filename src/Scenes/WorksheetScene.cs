// The scenes choose_worksheet, built in code (see SceneKit).
using UnityEngine;

public static class WorksheetScene
{
	public static void Build()
	{
	}

}
