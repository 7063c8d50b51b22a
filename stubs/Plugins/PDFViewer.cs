// Stand-in for the PDF renderer plug-in (Paroxe.PdfRenderer.PDFViewer): no rendering. When enabled or reloaded it
// calls the method named BytesSupplierFunctionName on BytesSupplierComponent (a method taking nothing and returning
// byte[]) and holds the answer in loadedBytes, which the player's `show` reports.
using System.Reflection;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
	public class PDFViewer : MonoBehaviour
	{
		public Component BytesSupplierComponent;
		public string BytesSupplierFunctionName;
		public bool isEnabledZoom = true;

		/// <summary>The document shown: the bytes the supplier gave (null when none).</summary>
		[System.NonSerialized] public byte[] loadedBytes;

		void OnEnable() { LoadFromSupplier(); }

		public void ReloadDocument(int pageIndex = 0)
		{
			LoadFromSupplier();
		}

		void LoadFromSupplier()
		{
			if (BytesSupplierComponent == null || string.IsNullOrEmpty(BytesSupplierFunctionName)) return;
			MethodInfo m = BytesSupplierComponent.GetType().GetMethod(BytesSupplierFunctionName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m == null || m.ReturnType != typeof(byte[]))
			{
				Debug.LogError("PDFViewer: " + BytesSupplierComponent.GetType().Name + " has no method byte[] " + BytesSupplierFunctionName + "()");
				return;
			}
			loadedBytes = (byte[])m.Invoke(BytesSupplierComponent, null);
		}
	}
}
