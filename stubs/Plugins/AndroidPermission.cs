// Stand-in for the UniAndroidPermission plug-in: every permission is granted at once, as on a desktop.
using System;

public enum AndroidPermission
{
	CAMERA,
}

public static class UniAndroidPermission
{
	public static bool IsPermitted(AndroidPermission permission) { return true; }

	public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
	{
		if (onAllow != null) onAllow();
	}
}
