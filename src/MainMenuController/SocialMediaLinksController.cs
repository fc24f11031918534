/*
 * Places four clickable icon images in a single 48-tall row, and each icon opens its own external
 * web page through the platform URL opener when clicked. The row is sized from the right edge of
 * the last icon.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class SocialMediaLinksController : ExtendedBehaviour
{
	void Awake()
	{
		name = "Social Media Links";
		UIFactory.SetSize(gameObject, Size);
		AddClickableIcon("Discord Logo", "discordlogo_full", DiscordLogoRect, (o, e) =>
		{
			Application.OpenURL(@"https://chat.example/invite/community");
		});
		AddClickableIcon("Reddit Logo", "redditlogo", RedditLogoRect, (o, e) =>
		{
			Application.OpenURL(@"https://forum.example/r/game/");
		});
		AddClickableIcon("Twitter Logo", "twitterlogo", TwitterLogoRect, (o, e) =>
		{
			Application.OpenURL(@"https://microblog.example/game");
		});
		AddClickableIcon("Facebook Logo", "facebooklogo", FacebookLogoRect, (o, e) =>
		{
			Application.OpenURL(@"https://social.example/game/");
		});
	}

	/// <summary>
	/// Creates the image at a fixed rectangle inside this object, loads its sprite by name and
	/// attaches the click callback; the returned image is not used by Awake.
	/// </summary>
	Image AddClickableIcon(string objName, string spriteName, Rect rect, PointerEventHandler clickHandler)
	{
		var image = UIFactory.CreateWithComponent<Image>(objName, gameObject);
		UIFactory.SetPositionInFixedParent(image.gameObject, rect);
		image.sprite = MainManager.ResourceManager.GetImage(spriteName);
		image.gameObject.AddComponent<PointerClickHandler>().PointerClicked += clickHandler;
		return image;
	}

	/// <summary>
	/// Static fields are initialised in textual order, and each rectangle is placed from the
	/// previous one's right edge. With 8 then 2 then 2 pixel gaps, the icons span 0–160, 168–216,
	/// 218–266 and 268–316, giving Size = 316 × 48.
	/// </summary>
	private static readonly Vector2 LogoSize = new Vector2(48, 48);
	private static readonly Rect DiscordLogoRect = new Rect(0, 0, 160, LogoSize.y);
	private static readonly Rect RedditLogoRect = new Rect(DiscordLogoRect.xMax + 8, 0, LogoSize.x, LogoSize.y);
	private static readonly Rect TwitterLogoRect = new Rect(RedditLogoRect.xMax + 2, 0, LogoSize.x, LogoSize.y);
	private static readonly Rect FacebookLogoRect = new Rect(TwitterLogoRect.xMax + 2, 0, LogoSize.x, LogoSize.y);
	public static readonly Vector2 Size = new Vector2(FacebookLogoRect.xMax, LogoSize.y);
	private const float Spacing = 2;
}
