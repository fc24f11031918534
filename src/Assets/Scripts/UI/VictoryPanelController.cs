/*
 * Shows a victory progress window: the number of systems the player controls against a fixed
 * target, a progress bar, progress graphs and a fixed explanatory text. Awake creates the
 * children, taking the bar from the global object pool and returning it in OnDestroy.
 * InitializeRevisedVictoryPanelController sets up the text and graphs. The layout is recomputed
 * whenever the rect's dimensions change, and UpdateContents recounts the systems.
 */
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;

namespace Assets.Scripts.UI
{
	class RevisedVictoryPanelController : TopLevelWindowController
	{
		private static readonly Vector2 Size = new Vector2(1280, 720);
		/// <summary>
		/// This target drives both the label and the bar ratio; it does not depend on the number of
		/// colonized systems.
		/// </summary>
		private const int TargetControlled = 58;
		private const float BarHeight = 16;
		private const float IndicatorHeight = 34;
		private const float TextHeight = 36;
		private static readonly LazyText Text = LazyText.Get("The goal of the game is for your house to become a great house that dominates half the colonized galaxy.  To achieve this, at the end of your turn you must control a minimum number of systems (either directly in your faction, or indirectly through a league). You will lose the game if your house is no longer a leading house.");

		private TextRenderer TextBox;

		private TextRenderer IndicatorTitle;
		private BarController ProgressBar;
		private ProgressGraphsController ProgressGraphs;

		protected override void Awake()
		{
			base.Awake();

			SetTitle("Victory Progress");

			TextBox = TextRenderer.CreateWithinContainer(Content);

			IndicatorTitle = TextRenderer.CreateWithinContainer(Content);
			// The bar is pooled rather than created, so OnDestroy must release it back to the same
			// pool.
			ProgressBar = MainManager.GlobalObjectPool.Get<BarController>(Content);

			ProgressGraphs = UIFactory.CreateWithComponent<ProgressGraphsController>(Content);

			UIFactory.SetSize(gameObject, Size);
		}

		public void InitializeRevisedVictoryPanelController(GameManager gameManager)
		{
			InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

			TextBox.InitializeTextRenderer(this.GameManager, textType: TextType.Small, textAlignmentOptions: TMPro.TextAlignmentOptions.TopLeft, text: Text);

			IndicatorTitle.InitializeTextRenderer(this.GameManager, textType: TextType.Small, textAlignmentOptions: TMPro.TextAlignmentOptions.Center);
			ProgressGraphs.InitializeProgressGraphsController(this.GameManager);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			MainManager.GlobalObjectPool.Release(ProgressBar);
		}


		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();

			// The graphs take the content height left after the fixed rows. For a content height
			// of 600 with 8-pixel spacing, the graphs get 490, the bar sits at 506–522, the
			// indicator at 522–556 and the text at 564–600, ending exactly at the bottom.
			Rect ProgressGraphsRect = new Rect(
				0,
				0,
				ContentSize.x,
				ContentSize.y - TextHeight - IndicatorHeight - BarHeight - (StandardSpacing.y * 3)
			);
			UIFactory.SetPositionInFixedParent(ProgressGraphs.gameObject, ProgressGraphsRect);
			ProgressGraphs.UpdateContents(ProgressGraphsRect.size);

			// The bar is centred, running from one sixth to five sixths of the content width.
			Rect ProgressBarRect = new Rect(
				ContentSize.x / 6,
				ProgressGraphsRect.yMax + (StandardSpacing.y * 2),
				ContentSize.x * 4 / 6,
				BarHeight
			);
			UIFactory.SetPositionInFixedParent(ProgressBar.gameObject, ProgressBarRect);

			Rect IndicatorTitleRect = new Rect(
				0,
				ProgressBarRect.yMax,
				ContentSize.x,
				IndicatorHeight
			);
			UIFactory.SetPositionInFixedParent(IndicatorTitle.ContainerObject, IndicatorTitleRect);

			Rect TextBoxRect = new Rect(
				0,
				IndicatorTitleRect.yMax + StandardSpacing.y,
				ContentSize.x,
				TextHeight
			);
			UIFactory.SetPositionInFixedParent(TextBox.ContainerObject, TextBoxRect);
		}

		public override void UpdateContents()
		{
			base.UpdateContents();

			int numControlled;
			// The league's system count is used only when the player character's league has an
			// archon house that is the player's house; otherwise only the faction's own systems
			// are counted.
			if (GameManager.Game.GalaxyView.PlayerCharacter.League != null && GameManager.Game.GalaxyView.PlayerCharacter.League.ArchonHouse != null && GameManager.Game.GalaxyView.PlayerCharacter.League.ArchonHouse.IsPlayerHouse)
				numControlled = GameManager.Game.GalaxyView.PlayerFaction.League.NumSystems;
			else
				numControlled = GameManager.Game.GalaxyView.PlayerFaction.Systems.Count();
			int numPopulated = GameManager.Game.GalaxyView.StarSystems.Count(s => s.IsPopulated);
			IndicatorTitle.SetText(LazyText.Get("Controlling <v>" + numControlled + "</v> systems out of <v>" + TargetControlled + "</v> required (there are <v>" + numPopulated + "</v> colonized systems in total)"));
			// For example, 29 controlled systems give 29 / 58 = 0.5.
			ProgressBar.Value = (float)numControlled / (float)TargetControlled;

			ProgressGraphs.UpdateContents();

			// The tutorial event fires on every refresh of this window, not only the first.
			GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.ViewVictoryPredictor);
		}
	}
}
