/*
 * Wraps a TextRenderer child in a label control. Awake creates the child, and initialization
 * stretches it over the control's rect and converts the engine's TextAdjustment into a TextMeshPro
 * alignment. The Rect setter keeps the child the same size as the wrapper. Text, margin and colour
 * calls are forwarded to the child, and height queries are answered from it.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class ExternalTextRenderer : ControlController<ILabelSubController>, ILabelController
{
	#region Public Properties

	public override UIRect Rect
	{
		get => base.Rect;
		set
		{
			base.Rect = value;
			// The child is placed at 0,0 with the wrapper's size, so resizing the wrapper resizes
			// the text area.
			UIFactory.SetPositionInFixedParent(TextRenderer.gameObject, new Rect(0, 0, value.Width, value.Height));
		}
	}

	/// <summary>
	/// Write-only; it sets the renderer's FixTruncatedLinks flag directly.
	/// </summary>
	public bool IsUsingTruncatedLinksFix { set => TextRenderer.FixTruncatedLinks = value; }

	#endregion Public Properties

	#region Private Fields

	private TextRenderer TextRenderer;

	#endregion Private Fields

	#region Private Methods

	private void Awake()
	{
		name = "Text Renderer Wrapper (Uninitialized)";
		TextRenderer = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
	}

	public void InitializeExternalTextRenderer(GameManager gameManager, ILabelSubController subController,
		Rect targetRect, TextType type, TextAdjustment adjustment)
	{
		InitializeControlController(gameManager, subController, targetRect);
		UIFactory.SetPositionInFixedParent(TextRenderer.gameObject, new Rect(0, 0, targetRect.width, targetRect.height));
		// The adjustment passed here is never null, so Map's null branch is reached only through
		// other callers.
		TextRenderer.InitializeTextRenderer(GameManager, type, Map(adjustment));
		name = "Text Renderer Wrapper (Initialized)";
	}

	public void SetText(LazyText text) => TextRenderer.SetText(text);

	public void SetMargin(float left, float top, float right, float bottom)
		=> TextRenderer.margin = new Vector4(left, top, right, bottom);

	public void SetColor(RGBColor color)
	{
		TextRenderer.color = color.ToColor();
	}

	/// <summary>
	/// A null value, or a value not listed, falls back to TopLeft, the same result as UpperLeft.
	/// </summary>
	private TextAlignmentOptions Map(TextAdjustment? alignment)
	{
		if (alignment != null)
		{
			switch (alignment.Value)
			{
				case TextAdjustment.Left: return TextAlignmentOptions.Left;
				case TextAdjustment.Center: return TextAlignmentOptions.Center;
				case TextAdjustment.Right: return TextAlignmentOptions.Right;
				case TextAdjustment.UpperLeft: return TextAlignmentOptions.TopLeft;
				case TextAdjustment.Top: return TextAlignmentOptions.Top;
				case TextAdjustment.UpperRight: return TextAlignmentOptions.TopRight;
				case TextAdjustment.BottomLeft: return TextAlignmentOptions.BottomLeft;
				case TextAdjustment.Bottom: return TextAlignmentOptions.Bottom;
				case TextAdjustment.BottomRight: return TextAlignmentOptions.BottomRight;
			}
		}
		return TextAlignmentOptions.TopLeft;
	}

	#endregion Private Methods

	/// <summary>
	/// Preferred text height plus the top (margin.y) and bottom (margin.w) margins, matching
	/// SetMargin's order. Example: preferred 40 with margins top 5 and bottom 3 gives 48.
	/// </summary>
	public float GetTextHeight() => TextRenderer.GetPreferredValues().y + TextRenderer.margin.y + TextRenderer.margin.w;
}
