/*
 * Resizes grid cells whenever the rect changes, fitting the constrained number of columns or rows
 * exactly into the available space and deriving the other side from AspectRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScalingGridLayoutGroup : GridLayoutGroup
{
	/// <summary>
	/// Cell width divided by cell height.
	/// </summary>
	public float AspectRatio;

	public static ScalingGridLayoutGroup Add(GameObject gameObject, Constraint constraint, int constraintCount, Vector2 spacing, float aspectRatio)
	{
		var component = gameObject.AddComponent<ScalingGridLayoutGroup>();
		component.constraint = constraint;
		component.constraintCount = constraintCount;
		component.spacing = spacing;
		component.AspectRatio = aspectRatio;
		return component;
	}
	
	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();

		// Under the Flexible constraint neither branch runs, so cellSize keeps its current value.
		if (constraint == Constraint.FixedColumnCount)
		{
			// For example, width 500, no padding, spacing 10 and three columns give (500 - 20) / 3
			// = 160 wide, then 80 high at ratio 2.
			float cellWidth = (rectTransform.rect.width - padding.horizontal - spacing.x * (constraintCount - 1)) / constraintCount;
			float cellHeight = cellWidth / this.AspectRatio;
			cellSize = new Vector2(cellWidth, cellHeight);
		}
		else if (constraint == Constraint.FixedRowCount)
		{
			float cellHeight = (rectTransform.rect.height - padding.vertical - spacing.y * (constraintCount - 1)) / constraintCount;
			float cellWidth = cellHeight * this.AspectRatio;
			cellSize = new Vector2(cellWidth, cellHeight);
		}
	}
}
