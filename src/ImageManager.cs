using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloads images by URL into a static cache shared by all instances, so that an image stays
/// cached when play_questions is left for the camera or the voice recorder and opened again.
/// The texture twin of PDFManager: history lists cached URLs oldest first, for eviction.
/// </summary>
[Serializable]
public class ImageManager : MonoBehaviour
{


		private List<string> inProgress;

		public ImageManager()
		{
			inProgress=new List<string> ();
		}

		[NonSerialized]
		private static int maxImages=30;

		[NonSerialized]
		private static List<string> history=new List<string>();

		[NonSerialized]
		private static Dictionary<string,Texture2D> imageDict=new Dictionary<string, Texture2D>();


		public virtual void setMaxImages(int num)
		{

			if(num>0){
				// Capacity is twice the requested count, as in PDFManager. Shrinking below the
				// current capacity empties the cache instead of trimming it.
				if(num*2<maxImages)
				{
					history.Clear();
					imageDict.Clear();
					inProgress.Clear();
				}

				maxImages=num*2;

			}
		}


		public virtual void getImage(string url,Callback<Texture2D>.OnResult onCompleteCB)
		{

			if (imageDict.ContainsKey (url))
			{
				history.Remove (url);
				// Moving a hit to the end means recently used entries are evicted last.
				history.Add (url);

				onCompleteCB (imageDict[url]);
			}
			else if(inProgress.Contains (url))
			{
				// A URL that is already downloading gets no texture right away, not the later
				// result.
				onCompleteCB (null);
			}else{
				inProgress.Add (url);

				StartCoroutine(

					downloadImage(url,

						delegate(Texture2D tex) {

							inProgress.Remove (url);

							// A failed download is not cached, so the next request tries again
							// and storeImage can still put the uploaded answer under that URL.
							if(tex!=null)
								addToCache(url, tex);

							onCompleteCB (tex);

				}));

			}


		}


		public virtual IEnumerator downloadImage(string url,Callback<Texture2D>.OnResult cbFunc)
		{

			WWW w=new WWW(url);

			yield return w;

			if(w.error!=null)
			{
				print("failGetImage:"+url+"\nerro:"+w.error);

				cbFunc(null);

				w.Dispose();
				w=null;
				yield break;
			}


			cbFunc(w.texture);

			w.Dispose();
			w=null;


		}

		// Caches a texture made here (the photo just sent) under the URL it will be asked by.
		public virtual void storeImage(string url,Texture2D tex)
		{

			// An existing entry is kept and its place in history is unchanged.
			if(imageDict.ContainsKey (url))return;

			addToCache(url, tex);

		}

		private void addToCache(string url,Texture2D tex)
		{
			if(imageDict.ContainsKey (url))
				history.Remove(url);

			imageDict[url]=tex;
			history.Add(url);

			// Evicted textures are only dropped from the cache: one may still be on screen.
			if(history.Count>maxImages){
				string next=history[0];
				print ("removed:"+next);
				imageDict.Remove(next);
				history.RemoveAt(0);
			}
		}

		// Empties the cache and frees its textures (leaving the questions).
		public virtual void dispose()
		{
			foreach(Texture2D tex in imageDict.Values){
				if(tex!=null)
					Destroy(tex);
			}
			imageDict.Clear();
			history.Clear();
			inProgress.Clear();
		}



}
