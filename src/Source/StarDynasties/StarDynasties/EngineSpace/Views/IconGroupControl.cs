/*
 * Lays out a pooled group of icon images as a horizontal row of overlapping squares sized to the
 * control's height, with optional per-icon or whole-group tooltips. Image objects are reused
 * across calls and hidden when not needed, and the layout is redone whenever the spacing, the icon
 * list or the rectangle size changes.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.UI;

internal class IconGroupControl : PooledBehaviour
{
	private TooltipController TooltipController;

	private RectTransform RectTransform;

	private float MaxIconSpacing;

	private List<Image> IconImageList;

	private void Awake()
	{
		base.name = "Icon Group Control (Uninitialized)";
		this.RectTransform = base.gameObject.GetAddComponent<RectTransform>();
		this.TooltipController = base.gameObject.AddComponent<TooltipController>();
		this.IconImageList = new List<Image>();
	}

	public override void OnPoolRelease()
	{
		base.name = "Icon Group Control (Released)";
	}

	public void InitializeIconGroupControl(GameManager gameManager, IList<ITextElement> iconList, LazyText collectiveTooltip = null, float maxIconSpacing = float.MaxValue)
	{
		// Negative spacing is clamped to 0; float.MaxValue is kept as a marker that UpdateLayout
		// replaces.
		this.MaxIconSpacing = Math.Max(0f, maxIconSpacing);
		this.TooltipController.InitializeTooltipController(gameManager);
		this.Set(iconList, collectiveTooltip);
		base.name = "Icon Group Control";
	}

	public void SetMaxSpacing(float maxIconSpacing = float.MaxValue)
	{
		this.MaxIconSpacing = Math.Max(0f, maxIconSpacing);
		this.UpdateLayout();
	}

	private void OnRectTransformDimensionsChange()
	{
		this.UpdateLayout();
	}

	public void Set(IList<ITextElement> iconList, LazyText collectiveTooltip)
	{
		// Existing images are reused: the first count are reactivated, missing ones are created,
		// and extras are deactivated rather than destroyed.
		for (int i = 0; i < Math.Min(this.IconImageList.Count, iconList.Count); i++)
		{
			this.IconImageList[i].gameObject.SetActive(true);
		}
		for (int j = this.IconImageList.Count; j < iconList.Count; j++)
		{
			this.IconImageList.Add(UIFactory.CreateWithComponent<Image>("Icon", base.gameObject));
		}
		for (int k = iconList.Count; k < this.IconImageList.Count; k++)
		{
			this.IconImageList[k].gameObject.SetActive(false);
		}
		for (int l = 0; l < iconList.Count; l++)
		{
			this.IconImageList[l].SetConcise(iconList[l].Image);
			// Per-icon tooltips apply only when there is no collective tooltip; otherwise each
			// icon's tooltip is cleared and the group object carries the shared one.
			if (collectiveTooltip == null && iconList[l].SubText != null)
			{
				this.TooltipController.SetTooltipText(this.IconImageList[l].gameObject, iconList[l].SubText, false);
			}
			else
			{
				this.TooltipController.ClearTooltip(this.IconImageList[l].gameObject);
			}
		}
		if (collectiveTooltip != null)
		{
			this.TooltipController.SetTooltipText(base.gameObject, collectiveTooltip, false);
		}
		this.UpdateLayout();
	}

	private void UpdateLayout()
	{
		int numIcons = 0;
		// Counts active icons only up to the first inactive one, which works because Set keeps the
		// active images at the front of the list.
		for (int i = 0; i < this.IconImageList.Count; i++)
		{
			if (!this.IconImageList[i].gameObject.activeSelf)
			{
				break;
			}
			numIcons++;
		}
		Vector2 size = this.RectTransform.rect.size;
		if (this.MaxIconSpacing == float.MaxValue)
		{
			// The default spacing becomes half the icon height and is stored, so it replaces
			// float.MaxValue from then on.
			this.MaxIconSpacing = size.y / 2f;
		}
		// Spacing is chosen so that the last icon ends at the right edge, capped by
		// MaxIconSpacing. For width 100, height 20 and 5 icons: (100 - 20) / 4 = 20, capped at 10,
		// so icons sit at x = 0, 10, 20, 30 and 40.
		float spacing = (numIcons <= 1) ? size.x : Math.Min(this.MaxIconSpacing, (size.x - size.y) / (numIcons - 1));
		for (int j = 0; j < this.IconImageList.Count; j++)
		{
			UIFactory.SetPositionInFixedParent(this.IconImageList[j].gameObject, new Rect(j * spacing, 0f, size.y, size.y));
		}
	}
}
