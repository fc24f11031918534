/*
 * Holds the text settings for one style of UI text: size, minimum pixel height, line spacing, and
 * one font asset for each UI scale step. The font is chosen when it is read, so it follows the
 * current UI scale.
 */
using System;
using TMPro;

internal class FontConfig
{
	private TMP_FontAsset[] FontByScaleFactor;
	
	public FontConfig(TMP_FontAsset[] fontByScaleFactorArr, float fontSize, float minimumPixelHeight, float lineSpacing)
	{
		FontByScaleFactor = fontByScaleFactorArr;
		FontSize = fontSize;
		MinimumPixelHeight = minimumPixelHeight;
		LineSpacing = lineSpacing;
	}

	/// <summary>
	/// Repeats the single font in all four scale slots, so any scale from 1 to 4 gets the same
	/// asset.
	/// </summary>
	public FontConfig(TMP_FontAsset font, float fontSize, float minimumPixelHeight, float lineSpacing) : this(new TMP_FontAsset[] { font, font, font, font }, fontSize, minimumPixelHeight, lineSpacing) { }

	public float FontSize { get; private set; }
	public float MinimumPixelHeight { get; private set; }
	public float LineSpacing { get; private set; }
	/// <summary>
	/// Rounds the UI scale to the nearest whole step and uses step minus one as the index. For
	/// example, 2.4 rounds to 2 and picks slot 1. Math.Round uses banker's rounding, so 2.5 also
	/// picks slot 1.
	/// </summary>
	public TMP_FontAsset Font { get { return FontByScaleFactor[(int)Math.Round(MainManager.UIScaleManager.ScaleMultiplier) - 1]; } }
}
