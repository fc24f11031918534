/*
 * Builds and drives the layered backdrop of a window panel. Awake creates the whole stack of child
 * graphics once: a drop shadow, a blurred base image on the root, a tinted background, a clipped
 * sigil container holding either a small sigil or a wide floral pattern, a tiled scanline, a
 * gradient and a hidden darkening overlay. Later children draw over earlier ones.
 * InitializeWindowBackgroundController must follow to give the shadow its sprite and pick the
 * sigil. The floral pattern is re-fitted whenever the rect resizes or the alignment flag changes.
 */
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main window background of welcome screens and various panels loaded from there
/// </summary>
class WindowBackgroundController : ExtendedBehaviour
{
	// --- Constants -------------------------------------------------------------------------------

	public const float DropshadowWidthPixels = 10F;

	public static readonly Color DropshadowColor = new Color (0, 0, 0, 0.5F);

	public static readonly Color BackgroundColor = ColorManager.WindowPanel.Darken (0.9F);
	public static readonly Color SigilColor = ColorLibrary.UIHighlightedDarker.ToColor ().
		SetAlpha (0.375F);
	public static readonly Color ScanlineColor = Color.white.SetAlpha (0.0125F);

	// --- Static Methods --------------------------------------------------------------------------

	// --- Events ----------------------------------------------------------------------------------

	// --- Properties ------------------------------------------------------------------------------

	// --- Variables -------------------------------------------------------------------------------

	Image DropShadow;
	/// <summary>
	/// Half-opaque black overlay above every other layer; it is created inactive and toggled
	/// through IsDark.
	/// </summary>
	Image Darken;

	GameObject Sigil;
	Image NormalSigilImage;
	RawImage FloralLargeSigilImage;

	/// <summary>
	/// Picks which end of the floral texture is shown when the rect is narrower than the texture.
	/// Only SetFloralLargeSigilImageDims reads it, so set it through the property, which re-fits at
	/// once.
	/// </summary>
	bool _IsFloralLargeSigilAlignedRight = false;

	// --- Methods ---------------------------------------------------------------------------------

	void Awake ()
	{
		name = "Window Background";

		// Makes sure a RectTransform exists before the stretch calls, and before
		// SetFloralLargeSigilImageDims fetches it with GetComponent.
		if (gameObject.GetComponent<RectTransform> () == null) {
			gameObject.AddComponent<RectTransform> ();
		}
		UIFactory.SetCustomStretch (gameObject, 0, 0, 1, 1);

		DropShadow = UIFactory.CreateWithComponent<Image> ("Drop-shadow", gameObject);
		DropShadow.raycastTarget = false;
		// Anchored to the full rect with offsets of ten units outward on every side. A 400 by 300
		// window therefore gets a 420 by 320 shadow that shows around its edges.
		RectTransform dropShadowRT = DropShadow.gameObject.transform as RectTransform;
		if (dropShadowRT != null) {
			dropShadowRT.anchorMin = new Vector2 (0, 0);
			dropShadowRT.anchorMax = new Vector2 (1, 1);
			dropShadowRT.offsetMin = new Vector2 (-DropshadowWidthPixels, -DropshadowWidthPixels);
			dropShadowRT.offsetMax = new Vector2 (DropshadowWidthPixels, DropshadowWidthPixels);
		}
		gameObject.AddComponent<Image> ().SetConcise (Color.white,
			material: MainManager.ResourceManager.GetMaterial ("WindowBackgroundBlur"));

		var background = UIFactory.CreateWithComponent<Image> ("Background", gameObject).
			SetConcise (BackgroundColor);
		UIFactory.SetCustomStretch (background.gameObject, 0, 0, 1, 1);

		Sigil = UIFactory.CreateEmpty ("Masked Sigil", gameObject);
		UIFactory.SetCustomStretch (Sigil, 0, 0, 1, 1);
		// RectMask2D clips both sigil variants to the window rect, so the offset small sigil and
		// the wide floral texture never spill past the edges.
		Sigil.AddComponent<RectMask2D> ();

		NormalSigilImage = UIFactory.CreateWithComponent<Image> ("Sigil", Sigil).
			SetConcise (SigilColor, MainManager.ResourceManager.GetImage ("WindowBackgroundSigil_Updated"));
		// The negative offset puts the sigil partly outside the rect, and the mask cuts off that
		// overhang.
		UIFactory.SetPositionInFixedParent (NormalSigilImage.gameObject, new Rect (-32, -32, 202, 250));

		FloralLargeSigilImage = UIFactory.CreateWithComponent<RawImage> ("Floral", Sigil);
		FloralLargeSigilImage.color = SigilColor;
		FloralLargeSigilImage.texture = MainManager.ResourceManager.GetTexture ("window_floral_pattern_large");
		UIFactory.SetCustomStretch (FloralLargeSigilImage.gameObject, 0, 0, 1, 1);
		SetFloralLargeSigilImageDims (); // <-- Don't stretch, but replicate pixel dimensions of original, and align left

		var scanline = UIFactory.CreateWithComponent<Image> ("Scanline", gameObject);
		UIFactory.SetCustomStretch (scanline.gameObject, 0, 0, 1, 1);
		scanline.SetConcise (ScanlineColor, MainManager.ResourceManager.GetImage ("WindowScanline"),
			type: Image.Type.Tiled);

		var gradient = UIFactory.CreateWithComponent<Image> ("Gradient", gameObject);
		UIFactory.SetCustomStretch (gradient.gameObject, 0, 0, 1, 1);
		gradient.SetConcise (Color.white, null, MainManager.ResourceManager.GetMaterial ("WindowBackgroundGradient"));

		Darken = UIFactory.CreateWithComponent<Image> ("Darken", gameObject);
		UIFactory.SetCustomStretch (Darken.gameObject, 0, 0, 1, 1);
		Darken.color = new Color (0, 0, 0, 0.5F);
		Darken.gameObject.SetActive (false);
	}

	public void InitializeWindowBackgroundController (
		ShadowType shadowType = ShadowType.Normal,
		SigilType sigilType = SigilType.Normal)
	{
		// Any shadow type other than NoDownwardShadow, including Normal, uses the standard sprite.
		var shadowSprite = shadowType switch {
			ShadowType.NoDownwardShadow => "WindowBackgroundShadow_NoDownward",
			_ => "WindowBackgroundShadow"
		};
		// Sliced, so the sprite's borders keep their size while its centre stretches over the
		// enlarged shadow rect.
		DropShadow.SetConcise (DropshadowColor, MainManager.ResourceManager.GetImage (shadowSprite),
			type: Image.Type.Sliced);

		SetSigilType (sigilType);
	}

	/// <summary>
	/// Unity calls this when the rect's size changes, so the floral pattern keeps the texture's own
	/// pixel scale instead of stretching.
	/// </summary>
	void OnRectTransformDimensionsChange ()
	{
		SetFloralLargeSigilImageDims ();
	}

	/// <summary>
	/// Normal and FloralLarge each show one variant and hide the other. None, or any other value,
	/// hides the whole masked container and leaves the children's states unchanged.
	/// </summary>
	public void SetSigilType (SigilType sigilType)
	{
		if (sigilType == SigilType.Normal) {
			Sigil.SetActive (true);
			NormalSigilImage.gameObject.SetActive (true);
			FloralLargeSigilImage.gameObject.SetActive (false);
		} else if (sigilType == SigilType.FloralLarge) {
			Sigil.SetActive (true);
			NormalSigilImage.gameObject.SetActive (false);
			FloralLargeSigilImage.gameObject.SetActive (true);
		} else {
			Sigil.SetActive (false);
		}
	}

	/// <summary>
	/// Lays the floral image across the full width at the texture's own height, centred vertically,
	/// and crops the texture through uvRect instead of scaling it. With an 800 by 600 rect and a
	/// 1024 by 512 texture, y = (600 - 512) / 2 = 44 and height is 512. The uv width is 800 / 1024
	/// = 0.78125, and uv x is 0 when left-aligned or 1 - 0.78125 = 0.21875 when right-aligned.
	/// </summary>
	void SetFloralLargeSigilImageDims ()
	{
		// Does nothing until both the image and its texture exist, so a call before Awake has
		// built them has no effect.
		if (FloralLargeSigilImage != null && FloralLargeSigilImage.texture != null) {
			var rt = GetComponent<RectTransform> ();

			if (rt != null) {
				// Measures the rect as the enclosing canvas draws it in pixels, so the crop ratio
				// is taken against texture pixels.
				var rtAdjustedRect = RectTransformUtility.PixelAdjustRect (rt, gameObject.GetComponentInParent<Canvas> ());
				UIFactory.SetPositionInFixedParent (FloralLargeSigilImage.gameObject, new Rect (
					0,
					(rtAdjustedRect.height - FloralLargeSigilImage.texture.height) / 2,
					rtAdjustedRect.width,
					FloralLargeSigilImage.texture.height
				));
				if (_IsFloralLargeSigilAlignedRight) {
					FloralLargeSigilImage.uvRect = new Rect (
						1 - rtAdjustedRect.width / FloralLargeSigilImage.texture.width,
						0,
						rtAdjustedRect.width / FloralLargeSigilImage.texture.width,
						1
					);
				} else {
					FloralLargeSigilImage.uvRect = new Rect (
						0,
						0,
						rtAdjustedRect.width / FloralLargeSigilImage.texture.width,
						1
					);
				}
			}
		}
	}

	// --- Properties / Public Methods -------------------------------------------------------------

	public bool IsDark {
		// The getter reports IsActive, which is also false when the whole background is inactive.
		// The setter only flips the overlay's own active flag.
		get => Darken.IsActive ();
		set => Darken.gameObject.SetActive (value);
	}

	public bool IsFloralLargeSigilAlignedRight {
		get => _IsFloralLargeSigilAlignedRight;
		set {
			_IsFloralLargeSigilAlignedRight = value;
			// Re-fits immediately so the new alignment shows without waiting for a resize.
			SetFloralLargeSigilImageDims ();
		}
	}

	// --- Types -----------------------------------------------------------------------------------

	public enum ShadowType
	{
		Normal,
		NoDownwardShadow
	}

	public enum SigilType
	{
		Normal,
		FloralLarge,
		None
	}
}
