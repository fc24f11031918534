/*
 * Implements a virtualized vertical list on a scroll view. An IDynamicListViewController supplies
 * the item count, each index's cell type and height, and creates, fills and destroys cells.
 * ReloadData sizes the content to the summed heights and resets CellList to one slot per item,
 * null where no cell is shown. Each scroll calls UpdateLayout, which finds the index range
 * overlapping the viewport, parks cells that left it in per-type stacks, and reuses or creates
 * cells for newly visible indices. InitializeListViewController must run before ReloadData,
 * scrolling or destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

    /// <summary>
    /// Callbacks the list view uses to build its cells. A cell from CreateCell may later be reused
    /// for any index of the same type, after UpdateCell refills it.
    /// </summary>
    internal interface IDynamicListViewController
    {
        int NumItems { get; }
		float CellWidth { get; }

		string GetCellType(int index);

		ExtendedBehaviour CreateCell(string type);
		void UpdateCell(int index, ExtendedBehaviour cell);
		void DestroyCell(ExtendedBehaviour cell);
		float GetCellHeight(int index);
	}

	internal class DynamicListViewController : ScrollViewController
    {
		private GameObject Contents;

		private IDynamicListViewController Controller;

		/// <summary>
		/// PooledCells holds off-screen cells per type. CellTypeMap records each cell's type so a
		/// cell can be released without asking the controller about its index.
		/// </summary>
		private Dictionary<string, Stack<ExtendedBehaviour>> PooledCells = new Dictionary<string, Stack<ExtendedBehaviour>>();
		private Dictionary<ExtendedBehaviour, string> CellTypeMap = new Dictionary<ExtendedBehaviour, string>();
		private List<ExtendedBehaviour> CellList = new List<ExtendedBehaviour>();
		/// <summary>
		/// The index range that currently holds cells. ReloadData sets it to MaxValue/MinValue so
		/// the release loops in the next UpdateLayout run zero times.
		/// </summary>
		private int FirstVisibleItem;
		private int LastVisibleItem;
		private int NumItems;

		public static DynamicListViewController Create(GameObject parent = null)
		{
			GameObject scrollView = GameObject.Instantiate(Resources.Load<GameObject>("UI/Scroll View"), parent == null ? null : parent.transform);
			DynamicListViewController listViewController = scrollView.AddComponent<DynamicListViewController>();

			return listViewController;
		}

		protected override void Awake()
		{
			base.Awake();
			name = "Dynamic List View";

			SetBackgroundColor(new Color(0, 0, 0, 0));

			// The content is anchored and pivoted at the top-left, so cells are placed with
			// negative y measured down from the top.
			Contents = UIFactory.CreateEmpty("Contents");
			RectTransform contentsRectTransform = Contents.GetComponent<RectTransform>();
			contentsRectTransform.anchorMin = new Vector2(0, 1);
			contentsRectTransform.anchorMax = new Vector2(0, 1);
			contentsRectTransform.pivot = new Vector2(0, 1);

			SetContents(Contents);

			ScrollRect.onValueChanged.AddListener(ScrollPositionChanged);
		}

		public void InitializeListViewController(IDynamicListViewController controller)
		{
			Controller = controller;
		}

		private void Start()
		{
			ScrollRect.verticalNormalizedPosition = 1;
		}

		private void OnDestroy()
		{
			// Hands every cell, visible or pooled, back to the controller to destroy.
			for (int i = 0; i < CellList.Count; i++)
			{
				if (CellList[i] != null)
				{
					Controller.DestroyCell(CellList[i]);
				}
			}

			foreach (var pool in PooledCells)
			{
				foreach (ExtendedBehaviour cell in pool.Value)
				{
					Controller.DestroyCell(cell);
				}
			}
		}

		private void ScrollPositionChanged(Vector2 arg0)
		{
			UpdateLayout();
		}

		public void ReloadData()
		{
			NumItems = Controller.NumItems;

			for(int i = 0; i < CellList.Count; i++)
			{
				if(CellList[i] != null)
				{
					ReleaseToLocalPool(i);
				}
			}
			CellList.Clear();
			for(int i = 0; i < NumItems; i++)
			{
				CellList.Add(null);
			}

			FirstVisibleItem = Int32.MaxValue;
			LastVisibleItem = Int32.MinValue;

			UIFactory.SetSize(Contents, Controller.CellWidth, GetListHeight());

			// Clamps the normalized position into 0..1 before relaying out after the content
			// height has changed.
			ScrollRect.verticalNormalizedPosition = Math.Min(1, Math.Max(0, ScrollRect.verticalNormalizedPosition));
			UpdateLayout();
		}

		public void ScrollToTop()
		{
			ScrollRect.verticalNormalizedPosition = 1;
		}

		private void UpdateLayout()
		{
			if (NumItems > 0)
			{
				// Converts the scroll position into distances from the content's top edge. For
				// example, content 1000 tall, viewport 200 tall and normalized position 0.25 give
				// top 0.75·1000 − 0.75·200 = 600 and bottom 800.
				float topYRelative = (1 - ScrollRect.verticalNormalizedPosition) * ((RectTransform)Contents.transform).rect.height - ((1 - ScrollRect.verticalNormalizedPosition) * ((RectTransform)transform).rect.height);
				float bottomYRelative = (1 - ScrollRect.verticalNormalizedPosition) * ((RectTransform)Contents.transform).rect.height - ((1 - ScrollRect.verticalNormalizedPosition) * ((RectTransform)transform).rect.height) + ((RectTransform)transform).rect.height;

				int startIndex = GetIndex(topYRelative);
				int endIndex = GetIndex(bottomYRelative);

				// Cells above the new range and below it are parked. Only indices from the
				// previous visible range are checked.
				for(int i = FirstVisibleItem; i < startIndex; i++)
				{
					if(CellList[i] != null)
					{
						ReleaseToLocalPool(i);
						CellList[i] = null;
					}
				}

				for (int i = endIndex + 1; i <= LastVisibleItem; i++)
				{
					if (CellList[i] != null)
					{
						ReleaseToLocalPool(i);
						CellList[i] = null;
					}
				}

				for (int i = startIndex; i <= endIndex; i++)
				{
					if (CellList[i] == null)
					{
						CellList[i] = GetFromLocalPool(i);
						// A new cell's top edge is placed at the summed heights of all items above
						// it.
						UIFactory.SetPositionFromTopLeft(CellList[i].gameObject, 0, -1 * GetVerticalPosition(i));
					}
				}

				FirstVisibleItem = startIndex;
				LastVisibleItem = endIndex;
			}
		}

		/// <summary>
		/// Returns the first index whose bottom edge reaches verticalPosition. With heights 50, 50
		/// and 100, position 80 gives index 1. A negative position gives 0, and one past the end
		/// gives the last index. Each call walks the heights linearly.
		/// </summary>
		private int GetIndex(float verticalPosition)
		{
			float runningHeight = 0;
			for(int i = 0; i < NumItems; i++)
			{
				float height = Controller.GetCellHeight(i);
				runningHeight += height;
				if(runningHeight >= verticalPosition)
				{
					return i;
				}
			}

			return NumItems == 0 ? 0 : NumItems - 1;
		}

		private float GetVerticalPosition(int index)
		{
			float runningHeight = 0;
			for(int i = 0; i < index; i++)
			{
				runningHeight += Controller.GetCellHeight(i);
			}

			return runningHeight;
		}

		private float GetListHeight()
		{
			return GetVerticalPosition(NumItems);
		}

		/// <summary>
		/// Parks the cell at (-1000, -1000) inside the content instead of deactivating it. Callers
		/// clear the CellList slot themselves.
		/// </summary>
		private void ReleaseToLocalPool(int index)
		{
			string cellType = CellTypeMap[CellList[index]];

			Stack<ExtendedBehaviour> pool;
			if(!PooledCells.TryGetValue(cellType, out pool))
			{
				pool = new Stack<ExtendedBehaviour>();
				PooledCells.Add(cellType, pool);
			}

			pool.Push(CellList[index]);
			UIFactory.SetPositionFromTopLeft(CellList[index].gameObject, -1000, -1000);
		}

		/// <summary>
		/// Reuses the most recently parked cell of the index's type, or else creates one and
		/// parents it to the content. In both cases UpdateCell fills the cell for this index.
		/// </summary>
		private ExtendedBehaviour GetFromLocalPool(int index)
		{
			string cellType = Controller.GetCellType(index);

			ExtendedBehaviour retVal = null;
			Stack<ExtendedBehaviour> pool;
			if (PooledCells.TryGetValue(cellType, out pool))
			{
				if (pool.Count > 0)
				{
					retVal = pool.Pop();
				}
			}

			if(retVal == null)
			{
				retVal = Controller.CreateCell(cellType);
				retVal.gameObject.SetParent(Contents);
			}

			CellTypeMap[retVal] = cellType;
			Controller.UpdateCell(index, retVal);
			return retVal;
		}
    }
