// Stand-in for the EnhancedScroller plug-in (namespace EnhancedUI.EnhancedScroller): a list that asks its delegate
// for the number of cells and for each cell view. No virtualisation: ReloadData removes the cells it made before
// and makes ALL cells at once, as children of `container` (or of the scroller itself when container is not set).
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScroller : MonoBehaviour
	{
		/// <summary>Where the cells go; the scroller's own object when null.</summary>
		public GameObject container;
		public IEnhancedScrollerDelegate Delegate;

		readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();

		Transform Container { get { return container != null ? container.transform : transform; } }

		/// <summary>Removes the cells made before and makes every cell the delegate counts.</summary>
		public void ReloadData(float scrollPositionFactor = 0)
		{
			foreach (EnhancedScrollerCellView old in activeCells)
				if (old != null) Destroy(old.gameObject);
			activeCells.Clear();
			if (Delegate == null) return;
			int n = Delegate.GetNumberOfCells(this);
			for (int i = 0; i < n; i++)
			{
				EnhancedScrollerCellView cell = Delegate.GetCellView(this, i, i);
				if (cell == null) continue;
				if (cell.transform.parent != Container) cell.transform.SetParent(Container, false);
				cell.transform.SetAsLastSibling();
				cell.gameObject.SetActive(true);
				activeCells.Add(cell);
			}
		}

		/// <summary>Calls RefreshCellView on every cell shown.</summary>
		public void RefreshActiveCellViews()
		{
			foreach (EnhancedScrollerCellView cell in activeCells)
				if (cell != null) cell.RefreshCellView();
		}

		/// <summary>A new cell: a copy of the prefab placed under the container.</summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			EnhancedScrollerCellView cell = Instantiate(cellPrefab);
			cell.transform.SetParent(Container, false);
			cell.gameObject.SetActive(true);
			return cell;
		}
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public virtual void RefreshCellView() { }
	}
}
