using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a NavSelector strip, cloned from its itemPrefab: a numbered slot of the question,
/// sub-question and answer strips, or a photo slot of the camera's strip. A click on the slot
/// passes its index to the callback given in setData.
/// </summary>
[Serializable]
public class NavItem : MonoBehaviour
{
		// the slot's photo; whiteTexture marks a photo slot without a photo (NavSelector.getFoto)
		public RawImage foto;
		// the slot's button: a click selects the slot
		public Button button;
		// the slot's coloured face: the colour given in setData (the question's level)
		public Image background;
		// the slot's label: the name given in setData, or the number of a photo slot
		public Text txtIndex;
		// shown when the slot's question or sub-question is answered
		public GameObject checkMark;
		// shown on the selected slot
		public GameObject selectedMask;

		[NonSerialized]
		public int index;

		private Callback<int>.OnSelect onClick_Callback;
		// a texture given by setFoto belongs to the slot and is destroyed by dispose
		private Texture2D ownFoto;


		// numbered slot: label, colour and click callback
		public virtual void setData(
			int i,
			string name,
			Color col,
			Callback<int>.OnSelect func)
		{
			index = i;
			txtIndex.text = name;
			background.color = col;

			setClick(func);

			setCheck(false);
			setSelectedMask(false);
		}

		// empty photo slot: numbered from 1, no photo yet
		public virtual void setData(
			int i,
			Callback<int>.OnSelect func)
		{
			setIndex(i);

			foto.texture = Texture2D.whiteTexture;
			ownFoto = null;

			setClick(func);

			setCheck(false);
			setSelectedMask(false);
		}

		private void setClick(Callback<int>.OnSelect func)
		{
			onClick_Callback = func;

			// Instantiate gives the clone its own onClick, so each slot reports its own index.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(onClick_item);
		}

		public virtual void onClick_item()
		{
			onClick_Callback(index);
		}

		public virtual void setCheck(bool flag)
		{
			checkMark.SetActive(flag);
		}

		// the server's "true"/"false"; anything else (or nothing) leaves the slot unchecked
		public virtual void setCheck(string flag)
		{
			bool val = false;
			bool.TryParse(flag, out val);
			setCheck(val);
		}

		public virtual void setInteractable(bool flag)
		{
			button.interactable = flag;
		}

		public virtual void setSelectedMask(bool flag)
		{
			selectedMask.SetActive(flag);
		}

		// renumbering after a photo slot is removed
		public virtual void setIndex(int i)
		{
			index = i;
			txtIndex.text = "" + (i + 1);
		}

		public virtual void setFoto(Texture2D tex)
		{
			foto.texture = tex;
			ownFoto = tex;
		}

		// frees the slot's photo
		public virtual void dispose()
		{
			if (ownFoto != null)
			{
				foto.texture = Texture2D.whiteTexture;
				Destroy(ownFoto);
				ownFoto = null;
			}
		}

}
