using System;

/// <summary>
/// Delegate types that take one T. void1 is the completion callback of PDFManager, ImageManager
/// and ZoomView; void1_void2 is the change callback of NavSelector and its slots (NavItem).
/// </summary>
[Serializable]
public class Callback<T>
{
		public delegate void void1(T arg);

		public delegate void void1_void2(T arg);
}
