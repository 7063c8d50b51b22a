/*
 * Drives a horizontally scrolling strip of items cloned from itemPrefab, where exactly one item
 * can be selected and prev/next buttons step through them. Items are added with addItem or
 * addEmptyFoto, and each one's click is routed back to setPos. setPos clamps the index, swaps the
 * selected item's mask and interactable state, fires onChange_Callback and scrolls the strip so
 * the selection is in view. currentPos and navList are the shared state, and -1 means nothing is
 * selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[Serializable]
public class NavSelector : MonoBehaviour
{
		
		public Text title;
		public Button btnNext;
		public Button btnPrev;
		public ScrollRect scrollRect;
		public RectTransform content;
		public GameObject itemPrefab;
		
		
		/// <summary>
		/// The position in this list is each item's index; removeFoto renumbers the remaining items
		/// so the indices stay contiguous.
		/// </summary>
		private List<NavItem> navList;
		private int currentPos=-1;

		public NavSelector()
		{
			navList=new List<NavItem>();
		}
		
		public virtual void Awake()
		{

			// The prefab is only a template, so it is hidden here, and each clone is activated
			// explicitly.
			itemPrefab.SetActive(false);

		}

		/// <summary>
		/// The new item gets index Count (taken before it is added), and it does not become
		/// selected. Each call replaces onChange_Callback, so only the last func passed is kept.
		/// </summary>
		public virtual NavItem addItem(
			string name,
			Color col,
			Callback<int>.OnSelect func)
		{
				
			GameObject tgt=GameObject.Instantiate(itemPrefab);
			// Passing false keeps the prefab's local layout values instead of its world position.
			tgt.transform.SetParent(content,false);
			
			tgt.name=name;
			
			tgt.SetActive(true);
			
			NavItem item=tgt.GetComponent<NavItem>();
			
			item.setData(
				navList.Count,
				name,
				col,
				
				delegate(int i)
					{
						setPos(i);
					}
			);
			
			navList.Add(item);
			
			onChange_Callback=func;

			return item;
		}
		
		public virtual void setCheck(
			int pos,
			bool flag)
		{
			navList[pos].setCheck(flag);
		}

		
		public virtual void setInteractable(bool flag){
			
			btnPrev.interactable=flag;
			btnNext.interactable=flag;
			
			
			if(navList.Count==0)return;

			foreach(NavItem item in navList){
				item.setInteractable(flag);
			}
			
			// The loop above also enabled the selected item, so it is disabled again and the
			// arrows are recomputed; with nothing selected, both arrows stay enabled.
			if(flag && currentPos>-1){
				navList[currentPos].setInteractable(false);
				updateNextPrev();
			}					
		
		}

		public virtual int getPos()
		{
			return currentPos;
		}
		
		/// <summary>
		/// An out-of-range index recurses with the nearest bound: with 5 items, setPos(7) becomes
		/// setPos(4). The callback and arrow update run only when the position actually changes,
		/// but the scroll snap always runs.
		/// </summary>
		public virtual void setPos(int nextPos)
		{
			
			if(navList.Count==0)return;
			
			
			if(nextPos<0){
				setPos(0);
			}else if(nextPos>navList.Count-1){
				setPos(navList.Count-1);
			}else{

				if(currentPos>-1){
					navList[currentPos].setSelectedMask(false);
					navList[currentPos].setInteractable(true);
				}

				navList[nextPos].setSelectedMask(true);
				navList[nextPos].setInteractable(false);
				
				if(nextPos!=currentPos){
					currentPos=nextPos;
					updateNextPrev();
					
					onChange_Callback(nextPos);
				}

				scrollSnapToSelected();

			}
		}

		public Callback<int>.OnSelect onChange_Callback;
		
		public virtual void scrollSnapToSelected()
		{
			// This maps the index to 0..1 across the strip: with 5 items and currentPos 2, the
			// result is 2/4 = 0.5. A single item gives 0 to avoid dividing by zero.
			scrollRect.horizontalNormalizedPosition=(navList.Count>1)?currentPos/((float)navList.Count-1):0;
		}

		public virtual void onClickPrev()
		{
			// At the first item this calls setPos(-1), which clamps to 0 and changes nothing.
			setPos(currentPos-1);
		}
		
		public virtual void onClickNext()
		{
			setPos(currentPos+1);
		}

		private void updateNextPrev()
		{
			
			btnPrev.interactable=currentPos>0;
			btnNext.interactable=currentPos<navList.Count-1;
			
		}

		public virtual int count()
		{
			return navList.Count;
		}


		/// <summary>
		/// The item is named by its index and given no title or color, and it is selected at once,
		/// so the callback fires.
		/// </summary>
		public virtual NavItem addEmptyFoto(Callback<int>.OnSelect func)
		{
			
			GameObject tgt=GameObject.Instantiate(itemPrefab);
			tgt.transform.SetParent(content,false);
			
			tgt.name=navList.Count.ToString();
			
			tgt.SetActive(true);
			
			NavItem item=tgt.GetComponent<NavItem>();
			
			item.setData(
				navList.Count,
				
				delegate(int i)
					{
						setPos(i);
				}
			);
			
			navList.Add(item);
			onChange_Callback=func;


			setPos(navList.Count-1);

			return item;
		}

		public virtual void removeFoto(int i)
		{
			GameObject.Destroy(navList[i].gameObject);
			navList.RemoveAt(i);

			
			int pos=0;
			foreach(NavItem item in navList){
				item.setIndex(pos++);
			}

			// Resetting to -1 keeps setPos from touching the shifted entry and forces the change
			// callback. Removing the last of 3 items calls setPos(2), which clamps to 1.
			currentPos=-1;
			setPos(i);
			
		}

		public virtual void setCurrentFoto(Texture2D tex)
		{
			navList[currentPos].setFoto(tex);
		}

		public virtual Texture2D getFoto(int i)
		{
			if(i>=0 && i<navList.Count){
			
				Texture fotoTexture=navList[i].foto.texture;
				
				// The white texture marks a slot without a photo, so null is returned for it.
				if(fotoTexture!=Texture2D.whiteTexture){
					return (Texture2D)fotoTexture;
				}
			}

			return null;

			
		}


		public virtual List<Texture2D> getFotos()
		{
			List<Texture2D> texs=new List<Texture2D>();

			foreach(NavItem item in navList){
				if(item.foto!=null && item.foto.texture!=null && 
				   item.foto.texture != Texture2D.whiteTexture){
					texs.Add((Texture2D)item.foto.texture);
				}
			}
			
			return texs;
		}

		

		public virtual void clear()
		{
			foreach(NavItem item in navList){
				GameObject.Destroy(item.gameObject);
			}
			navList.Clear();
			
			currentPos=-1;
		}
		
		/// <summary>
		/// Unlike clear, each item's dispose runs before its object is destroyed; OnDestroy relies
		/// on this.
		/// </summary>
		public virtual void dispose()
		{
			foreach(NavItem item in navList){

				Debug.Log("DISPOSE TEX");
				item.dispose();
				GameObject.Destroy(item.gameObject);
			}
			navList.Clear();
			
			currentPos=-1;
		}
		
		
		public virtual void OnDestroy()
		{
			
			dispose();

		}


}
