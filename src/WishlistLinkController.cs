/*
 * Builds a fixed-size "WISHLIST" caption next to a store logo, positioned from the bottom middle.
 * A transparent image covering the whole area opens the store page when it is clicked.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class WishlistLinkController : ExtendedBehaviour
{
	private static readonly Vector2 LogoSize = new Vector2(155, 48);
	private static readonly Vector2 TextSize = new Vector2(96, 48);
	/// <summary>
	/// 96 for the text plus 155 for the logo gives a 251 × 48 strip; the text takes x 0–96 and the
	/// logo x 96–251.
	/// </summary>
	public static readonly Vector2 Size = new Vector2(LogoSize.x + TextSize.x, LogoSize.y);
	
	public void Awake()
	{
		name = "Wishlist Now";
		UIFactory.SetSize(gameObject, Size);
		UIFactory.SetPositionFromBottomMiddle(gameObject,Size.x / 2f, 0);
		var wishListLink = TextRenderer.CreateWithinContainer(gameObject);
		UIFactory.SetPositionInFixedParent(wishListLink.ContainerObject, new Rect(0, 0, TextSize.x, TextSize.y));
		wishListLink.InitializeTextRenderer(null, TextType.WindowCaption, TextAlignmentOptions.Center, "WISHLIST".ToLazyText());
		var steamLogo = UIFactory.CreateWithComponent<Image>("Steam Logo", gameObject);
		UIFactory.SetPositionInFixedParent(steamLogo.gameObject, new Rect(TextSize.x, 0, LogoSize.x,
			LogoSize.y));
		steamLogo.sprite = MainManager.ResourceManager.GetImage("steamlogo");
		// Created last, so it is drawn over the caption and logo and spans both; a transparent
		// image still acts as a UI graphic, so a click anywhere in the strip reaches this handler.
		var steamClicker = UIFactory.CreateWithComponent<Image>("Clicker", gameObject);
		steamClicker.color = new Color(0, 0, 0, 0);
		UIFactory.SetPositionInFixedParent(steamClicker.gameObject, new Rect(0, 0, Size.x, Size.y));
		steamClicker.gameObject.AddComponent<PointerClickHandler>()
			.PointerClicked += (o, e) => { Application.OpenURL(@"https://store.example/app/game/"); };
	}
}
