/*
 * Places a row of icon groups, taken from a provider, inside a pooled control, with one pooled
 * IconGroupControl per group. Widths are worked out in units of the row height, and icon and group
 * spacing are reduced step by step until the row fits its width. IconGroups are disposed when the
 * row goes back to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Memory;
using UnityEngine;

internal class IconGroupRowControl : PooledBehaviour
{
	private RectTransform RectTransform;

	private List<IconGroup> IconGroupList;

	private List<IconGroupControl> ControlList;

	public int NumIcons
	{
		get
		{
			return this.IconGroupList.Sum((IconGroup g) => g.IconList.Count);
		}
	}

	private void Awake()
	{
		base.name = "Icon Group Row Control (Uninitialized)";
		this.RectTransform = base.gameObject.GetAddComponent<RectTransform>();
		this.IconGroupList = new List<IconGroup>();
		this.ControlList = new List<IconGroupControl>();
	}

	public override void OnPoolRelease()
	{
		MemoryHelper.DisposeContentsAndClear<IconGroup>(this.IconGroupList);
	}

	public void InitializeIconGroupRowControl(GameManager gameManager, IIconGroupListProvider iconGroupListProvider)
	{
		this.IconGroupList.Clear();
		// The provider fills the list, which was just emptied; controls from earlier calls are
		// reused and extras are deactivated.
		iconGroupListProvider.GetIcons(this.IconGroupList);
		for (int i = 0; i < this.IconGroupList.Count; i++)
		{
			if (this.ControlList.Count <= i)
			{
				this.ControlList.Add(MainManager.GlobalObjectPool.Get<IconGroupControl>(base.gameObject));
			}
			else
			{
				this.ControlList[i].gameObject.SetActive(true);
			}
			this.ControlList[i].InitializeIconGroupControl(gameManager, this.IconGroupList[i].IconList, this.IconGroupList[i].CollectiveTooltip, float.MaxValue);
		}
		for (int j = this.IconGroupList.Count; j < this.ControlList.Count; j++)
		{
			this.ControlList[j].gameObject.SetActive(false);
		}
		this.UpdateLayout();
		base.name = "Icon Group Row Control";
	}

	private void OnRectTransformDimensionsChange()
	{
		this.UpdateLayout();
	}

	private void UpdateLayout()
	{
		Vector2 size = this.RectTransform.rect.size;
		// Starting values in row-height units: groups meet edge to edge (outer 1) and icons step
		// by half an icon (inner 0.5).
		float outerSpacing = 1f;
		float innerSpacing = 0.5f;
		float width = this.GetWidth(outerSpacing, innerSpacing) * size.y;
		// Each step reduces the outer spacing by 1/16 and the inner spacing by 1/32. The loop
		// stops once outerSpacing falls below 0, so a row that is still too wide can overflow.
		while (width > size.x && outerSpacing >= 0f)
		{
			outerSpacing -= 0.0625f;
			innerSpacing -= 0.03125f;
			width = this.GetWidth(outerSpacing, innerSpacing) * size.y;
		}
		float x = 0f;
		for (int i = 0; i < this.IconGroupList.Count; i++)
		{
			// Passes the same inner spacing used in the width calculation, so each group fills
			// exactly the width it was given.
			this.ControlList[i].SetMaxSpacing(innerSpacing * size.y);
			width = this.GetGroupWidth(this.IconGroupList[i], innerSpacing) * size.y;
			UIFactory.SetPositionInFixedParent(this.ControlList[i].gameObject, new Rect(x, 0f, width, size.y));
			// The next group starts (1 - outerSpacing) heights before this one ends, so the groups
			// overlap as spacing shrinks.
			x += width - (1f - outerSpacing) * size.y;
		}
	}

	/// <summary>
	/// Total row width in units of height. For two 3-icon groups at (1, 0.5), each group is 1 + 2 ×
	/// 0.5 = 2, giving 4 with no overlap.
	/// </summary>
	private float GetWidth(float maxOuterSpacing = 1f, float maxInnerSpacing = 0.5f)
	{
		float width = 0f;
		for (int i = 0; i < this.IconGroupList.Count; i++)
		{
			width += this.GetGroupWidth(this.IconGroupList[i], maxInnerSpacing);
			if (i > 0)
			{
				width -= 1f - maxOuterSpacing;
			}
		}
		return width;
	}

	private float GetGroupWidth(IconGroup group, float spacing)
	{
		// An empty group takes no width; a group of n icons is one full icon plus n - 1 steps.
		if (group.IconList.Count == 0)
		{
			return 0f;
		}
		return 1f + (float)(group.IconList.Count - 1) * spacing;
	}
}
