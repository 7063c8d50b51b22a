/*
 * Caches downloaded bytes by URL in a static dictionary shared by every instance, capped through a
 * static history list ordered from least to most recently used. getPDF answers from the cache,
 * returns the empty array while this instance is already fetching that URL, or starts a
 * downloadImage coroutine. storeData inserts bytes obtained elsewhere under the same cap.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PDFManager : MonoBehaviour
{
		
		
		private List<string> inProgress;
		public byte[] empty;

		public PDFManager()
		{
			inProgress=new List<string> ();
		}

		[NonSerialized]
		private static int maxImages=30;

		[NonSerialized]
		private static List<string> history=new List<string>();

		[NonSerialized]
		private static Dictionary<string,byte[]> imageDict=new Dictionary<string, byte[]>();


		public virtual void setMaxImages(int num)
		{

			// The stored cap is twice num, and the caches are cleared when it shrinks. From 30,
			// setMaxImages(10) clears and sets 20; setMaxImages(20) would instead set 40 without
			// clearing.
			if(num>0){//clear old dictionary to avoid memory overflow
				if(num*2<maxImages)
				{
					history.Clear();
					imageDict.Clear();
					inProgress.Clear();
				}

				maxImages=num*2;

			}
		}


		public virtual void getPDF(string url,Callback<byte[]>.OnResult onCompleteCB)
		{

			if (imageDict.ContainsKey (url))
			{
				// Moving the URL to the end marks it as most recently used, so it is evicted last.
				history.Remove (url);
				history.Add (url);

				onCompleteCB (imageDict[url]);
			}
			else if(inProgress.Contains (url))
			{
				onCompleteCB (empty);
			}else{
				inProgress.Add (url);
				
				StartCoroutine(

					downloadImage(url,

						delegate(byte[] data) {

							// Kept only while listed in history (not evicted meanwhile) and not
							// already stored by storeData or another instance's download.
							if(history.Contains (url) && !imageDict.ContainsKey (url))
								imageDict.Add (url, data);

							onCompleteCB (data);
							inProgress.Remove (url);

				}));

				// When the history exceeds the cap, the oldest URL is dropped from both the
				// history and the dictionary.
				history.Add(url);
				if(history.Count>maxImages){
					string remove=history[0];
					print ("removed:"+remove);
					history.RemoveAt(0);
					imageDict.Remove(remove);
				}

			}
			
		
		}

		
		public virtual IEnumerator downloadImage(string url,Callback<byte[]>.OnResult cbFunc)
		{

			WWW w=new WWW(url);

			yield return w;
			
			if(w.error!=null)
			{
				print("failGetData:"+url+"\nerro:"+w.error);

				// A failed request still invokes the callback, with the empty array, so getPDF
				// clears its in-progress entry.
				cbFunc(empty);

				w.Dispose();
				w=null;
				yield break;
			}


			cbFunc(w.bytes);
			
			w.Dispose();
			w=null;
			

		}

		public virtual void storeData(string url,byte[] data)
		{

			if(imageDict.ContainsKey (url))return;

			imageDict.Add (url, data);
			history.Add(url);
			
			if(history.Count>maxImages){
				string next=history[0];
				print ("removed:"+next);
				imageDict.Remove(next);
				history.RemoveAt(0);
			}

		}
		
		
		


}
