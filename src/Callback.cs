using System;

/// <summary>
/// Delegate types that take one T. OnResult hands back a value: the download of PDFManager and
/// ImageManager, the new scale of ZoomView; OnSelect hands on the index of a NavSelector slot
/// (NavSelector's change, NavItem's click).
/// </summary>
[Serializable]
public class Callback<T>
{
		public delegate void OnResult(T arg);

		public delegate void OnSelect(T arg);
}
