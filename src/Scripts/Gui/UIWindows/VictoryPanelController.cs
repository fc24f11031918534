/*
 * Builds a modal panel that explains the victory condition and shows progress toward it as the
 * number of systems controlled out of 50. GetContents lays out the body text, a bordered bar and a
 * row of 50 planet icons. InitializeVictoryPanelController then reads how many systems the player
 * controls, writes the heading and turns that many icons white. The initializer depends on the
 * IndicatorTitle and IconList that GetContents creates.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.UI;

internal class VictoryPanelController : ModalPanelController
{
	#region UI Values

	private static readonly Vector2 Margin = new Vector4(8f, 8f);

	private const int TargetControlled = 50;

	private const float ControlWidth = 480f;

	private const float VSpacing = 8f;

	private static readonly Vector2 IconSize = new Vector2(32f, 32f);

	/// <summary>
	/// The rects stack down from the top margin: the bar runs from 8 to 40, the heading from 40 to
	/// 56 and the body text from 64 to 192. The contents height of 200 leaves 8 units below the
	/// text.
	/// </summary>
	private static readonly float InternalWidth = ControlWidth - Margin.x * 2f;

	private static readonly Rect IndicatorBarRect = new Rect(Margin.x, Margin.y, InternalWidth, IconSize.y);

	private static readonly Rect IndicatorTitleRect = new Rect(Margin.x, IndicatorBarRect.yMax, InternalWidth, 16f);

	private static readonly Rect TextRect = new Rect(Margin.x, IndicatorTitleRect.yMax + VSpacing, InternalWidth, 128f);
	
	private static readonly Rect ContentsRect = new Rect(0f, 0f, ControlWidth, TextRect.yMax + VSpacing);
	#endregion UI Values

	TextRenderer TextBox;
	TextRenderer IndicatorTitle;
	GameObject Indicator;
	List<Image> IconList;

	public VictoryPanelController()
	{
	}

	protected override GameObject GetContents()
	{
		GameObject content = UIFactory.CreateEmpty(null);
		UIFactory.SetSize(content, ContentsRect.width, ContentsRect.height);

		LazyText victoryText = LazyText.Get("   The goal of the game is for your house to become a great house that dominates half the colonized galaxy.  To achieve this you must control a minimum number of systems (either directly in your faction, or indirectly through a league), at the end of your turn." + System.Environment.NewLine + System.Environment.NewLine + "    You will lose the game if your house is no longer a leading house.");

		TextBox = TextRenderer.CreateWithinContainer(content);
		TextBox.InitializeTextRenderer(null, Telmetra.StarDynasties.Engine.UI.TextType.Body, TextAlignmentOptions.TopLeft, victoryText, TextLinkMode.Inactive, UIFactory._TextFixedColor);
		UIFactory.SetPositionInFixedParent(TextBox.ContainerObject, TextRect);

		IndicatorTitle = TextRenderer.CreateWithinContainer(content);
		UIFactory.SetPositionInFixedParent(IndicatorTitle.ContainerObject, IndicatorTitleRect);

		GameObject bar = UIFactory.CreateEmpty(content);
		UIFactory.SetPositionInFixedParent(bar, IndicatorBarRect);
		UIFactory.AddBorder(bar, true);

		IconList = new List<Image>();
		for (int i = 0; i < TargetControlled; i++)
		{
			Image icon = UIFactory.CreateWithComponent<Image>(content);
			IconList.Add(icon);
			icon.SetConcise(Color.gray, MainManager.ResourceManager.GetImage("ringed-planet"));

			// Spreads the icons so the first starts at the bar's left edge and the last ends at
			// its right edge. Each step is (464 - 32) / 49, about 8.8 units, so the 32-unit icons
			// overlap.
			float extraSpace = (IndicatorBarRect.width - IconSize.x) / (TargetControlled - 1);
			UIFactory.SetPositionInFixedParent(icon.gameObject, new Rect(IndicatorBarRect.x + extraSpace * i, IndicatorBarRect.y, IconSize.x, IconSize.y));
		}

		return content;
	}

	#region Init

	public void InitializeVictoryPanelController(GameManager gameManager)
	{
		InitializeModalPanelController(gameManager, LazyText.Get("Victory Progress"), true, true);
		name = "Victory Progress Panel";

		int controlled;
		// The league's system count is used only when the player character has a league whose
		// archon house is the player house; otherwise only the faction's own systems are counted.
		if ((GameManager.Game.GalaxyView.PlayerCharacter.League == null) || !GameManager.Game.GalaxyView.PlayerCharacter.League.ArchonHouse.IsPlayerHouse)
		{
			controlled = GameManager.Game.GalaxyView.PlayerFaction.Systems.Count();
		}
		else
		{
			controlled = GameManager.Game.GalaxyView.PlayerFaction.League.NumSystems;
		}

		IndicatorTitle.InitializeTextRenderer(GameManager, Telmetra.StarDynasties.Engine.UI.TextType.Heading, TextAlignmentOptions.TopLeft, LazyText.Get("Systems Controlled " + controlled + "/" + TargetControlled), TextLinkMode.Inactive);

		for (int i = 0; i < TargetControlled; i++)
		{
			// With 12 systems, icons 0 to 11 are white and the rest are gray. Above 50, every icon
			// is white while the heading still shows the real count, such as 53/50.
			IconList[i].color = (i < controlled) ? Color.white : Color.gray;
		}
	}
	#endregion Init
}
