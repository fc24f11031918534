/*
 * Lays out two fixed-size logo images side by side in a strip just wide enough for both, creating
 * the images and loading their sprites from the resource manager when the object wakes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class LogosController : ExtendedBehaviour
{
    private const float Spacing = 16;
    private static readonly Vector2 IcebergLogoSize = new Vector2(195, 64);
    private static readonly Vector2 TelmetraLogoSize = new Vector2(103, 64);
    /// <summary>
    /// The strip is 195 + 16 + 103 = 314 wide and 64 tall; the narrower logo sits at x 0 and the
    /// wider one starts after it plus the gap, at 103 + 16 = 119.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(IcebergLogoSize.x + Spacing + TelmetraLogoSize.x, IcebergLogoSize.y);

    public void Awake()
	{
		name = "Wishlist Now";
		UIFactory.SetSize(gameObject, Size);
		var telmetraGamesLogo = UIFactory.CreateWithComponent<Image>("Telmetra Games Logo", gameObject);
		UIFactory.SetPositionInFixedParent(telmetraGamesLogo.gameObject, new Rect(0, 0, TelmetraLogoSize.x, TelmetraLogoSize.y));
		telmetraGamesLogo.sprite = MainManager.ResourceManager.GetImage("pawleygameslogo");
		var icebergLogo = UIFactory.CreateWithComponent<Image>("Publisher Logo", gameObject);
		UIFactory.SetPositionInFixedParent(icebergLogo.gameObject, new Rect(TelmetraLogoSize.x + Spacing, 0, IcebergLogoSize.x,
			IcebergLogoSize.y));
		icebergLogo.sprite = MainManager.ResourceManager.GetImage("iceberglogo");
	}
}
