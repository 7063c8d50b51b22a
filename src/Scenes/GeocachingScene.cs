// The scenes geocaching, built in code (see SceneKit).
using UnityEngine;

public static class GeocachingScene
{
	public static void Build()
	{
	}

}
