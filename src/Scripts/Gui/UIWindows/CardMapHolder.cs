/*
 * Lays out a small floating window that groups up to four character cards in a grid at a point on
 * the map. Each card can carry strips for moral act outcomes, social status events and happiness
 * changes, all taken from a VisibleUpdate. InitializeCardMapHolder must run before Set, because
 * card creation and per-frame positioning use its GameManager. Set sizes the window with GetSize,
 * creates or reuses cards through PrepCardObjects, and then walks the same row loop as GetSize to
 * place strips and cards. The Has* checks and the Add* methods must stay in step so the measured
 * height matches the placed content, and Update then keeps the window pinned to its map anchor
 * every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;

using UnityEngine.EventSystems;

internal class CardMapHolder : ExtendedBehaviour, IPointerEnterHandler
{
	#region Sizes

	/// <summary>
	/// Left, top, right and bottom padding stored as x, y, z and w; the height adds y and w, and
	/// the width adds x and z.
	/// </summary>
	static readonly Vector4 Margin = new Vector4(10f, 10f, 10f, 12f);
	/// <summary>
	/// Cards are 96 units tall and as wide as the card controller's aspect ratio gives at that
	/// height.
	/// </summary>
	static readonly Vector2 CardSize = new Vector2(96f * RevisedCharacterCardController.AspectRatio, 96f);
	static readonly Vector2 CardSpacing = new Vector2(10f, 8f);
	/// <summary>
	/// The 16-unit reference inset scaled to this card width. Cards are shifted left by it, while
	/// strips start at Margin.x and are this much narrower than a card, so a strip's right edge
	/// lines up with its card's right edge.
	/// </summary>
	static readonly float FirstCardShort = 16f * CardSize.x / RevisedCharacterCardController.RefSize.x;
	static readonly Vector2 PointerSize = new Vector2(16f, 8f);

	/// <summary>
	/// Height at the top of the holder kept for the pointer image; the window itself gets the
	/// client height minus this.
	/// </summary>
	const float WindowOffset = 24f;
	const int MaxCols = 2;
	const float Spacing = 2f;
	const float StatusRowHeight = 24f;

	#endregion Sizes

	#region Arrays

	/// <summary>
	/// Grid shape indexed by card count: 1 to 3 cards form a single row with that many columns, and
	/// 4 cards form 2 by 2. The tables have five entries, so charList may hold 0 to 4 characters.
	/// </summary>
	static int[] NumRows = { 0, 1, 1, 1, 2 };
	static int[] NumCols = { 0, 1, 2, 3, 2 };

	#endregion Arrays

	Image LinkImage;
	WindowController Window;
	List<RevisedCharacterCardController> CardList = new List<RevisedCharacterCardController>();
	List<HappinessRowController> HappinessControlList = new List<HappinessRowController>();
	List<StatusRowController> StatusControlList = new List<StatusRowController>();
	List<MoralActOutcomeView> OutcomeList = new List<MoralActOutcomeView>();
	List<SocialStatusEventView> StatusEventList = new List<SocialStatusEventView>();
	GameManager GameManager;

	Vector3 MapAnchor;
	Vector2 ScreenOffset;

	#region Calculations

	/// <summary>
	/// Measures the holder by running the same row loop as Set without creating anything. With four
	/// cards and no strips the height is 10 + 96 + 8 + 96 + 12 = 222, and the 24-unit pointer
	/// offset makes it 246; a strip in a row adds 26 for that row. The width is both side margins
	/// less FirstCardShort, plus two card widths and one 10-unit gap.
	/// </summary>
	public static Vector2 GetSize(VisibleUpdate update, IList<CharacterView> charList)
	{
		int rows = NumRows[charList.Count];
		int cols = NumCols[charList.Count];

		float heightToFill = Margin.y;
		// Rows are walked from last to first, as in Set, so each strip's height is counted at the
		// same offset where it will be drawn.
		for (int r = rows-1; r >= 0; r--)
		{
			if (HasRowStatus(update, charList, cols, r))
				heightToFill += (StatusRowHeight + Spacing);

			if (HasRowHappiness(update, charList, cols, r))
				heightToFill += (StatusRowHeight + Spacing);

			heightToFill += CardSize.y;

			if (r > 0)
				heightToFill += CardSpacing.y;
		}
		heightToFill += Margin.w;

		return new Vector2(Margin.x + Margin.z - FirstCardShort + cols * CardSize.x + (cols - 1) * CardSpacing.x, heightToFill + WindowOffset);
	}

	/// <summary>
	/// True when any card in row r is the actor of a moral act outcome or the subject of a status
	/// event. Slots past the end of charList in a partly filled row are skipped.
	/// </summary>
	static bool HasRowStatus(VisibleUpdate update, IList<CharacterView> charList, int numCols, int r)
	{
		for (int c = 0; c < numCols; c++)
		{
			// Row-major index: with two columns, r = 1 and c = 0 give card 2.
			int i = r * numCols + c;
			if (i < charList.Count)
			{
				for (int o = 0; o < update.MoralActOutcomeList.Count; o++)
					if (update.MoralActOutcomeList[o].Actor == charList[i])
						return true;

				for (int s = 0; s < update.StatusEventList.Count; s++)
					if (update.StatusEventList[s].Character == charList[i])
						return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True when the first emotional impact entry found for any card in row r has a nonzero
	/// aggregate happiness. Later entries for the same character are not read.
	/// </summary>
	static bool HasRowHappiness(VisibleUpdate update, IList<CharacterView> charList, int numCols, int r)
	{
		for (int c = 0; c < numCols; c++)
		{
			int i = r * numCols + c;
			if (i < charList.Count)
			{
				VisibleUpdate.CharacterEmotionalImpact eh = null;
				for (int h = 0; h < update.RelatedCharacterEmotionalImpactList.Count; h++)
				{
					if (update.RelatedCharacterEmotionalImpactList[h].Character == charList[i])
					{
						eh = update.RelatedCharacterEmotionalImpactList[h];
						break;
					}
				}

				if (eh.AggregateHappiness != 0)
					return true;
			}
		}

		return false;
	}

	#endregion Calculations

	/// <summary>
	/// Creates the pointer image and the window component once; Set positions both later.
	/// </summary>
	void Awake()
	{
		LinkImage = UIFactory.CreateWithComponent<Image>(gameObject);
		LinkImage.color = ColorLibrary.UIHighlighted.ToColor();
		LinkImage.sprite = MainManager.ResourceManager.GetImage("cardholderpointer");

		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
	}

	public void InitializeCardMapHolder(GameManager gameManager)
	{
		GameManager = gameManager;

		Window.InitializeWindowController(GameManager,
			WindowBackgroundController.ShadowType.Normal,
			WindowBackgroundController.SigilType.None,
			false,
			WindowController.HeaderType.Simple,
			true,
			false);
	}

	void Update()
	{
		// Projects the map anchor through the map camera on every frame so the holder follows
		// panning and zooming, then applies the caller's screen offset.
		Vector2 screenPoint = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor).Scale();
		screenPoint += ScreenOffset;

		UIFactory.SetPositionFromBottomLeft(gameObject, screenPoint.x, screenPoint.y);
	}

	#region Pointer Events

	/// <summary>
	/// Moving to the last sibling draws this holder over the other children of its parent while the
	/// pointer is on it.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		transform.SetAsLastSibling();
	}
	#endregion Pointer Events

	#region Set

	/// <summary>
	/// Sizing comes first because the pointer and window rects derive from the client size. The
	/// pointer is centred horizontally at clientSize.y - WindowOffset, and the window fills the
	/// area below that.
	/// </summary>
	public void Set(Vector3 mapAnchor, Vector2 screenOffset, VisibleUpdate update, IList<CharacterView> charList)
	{
		MapAnchor = mapAnchor;
		ScreenOffset = screenOffset;

		Vector2 clientSize = GetSize(update, charList);
		UIFactory.SetSize(gameObject, clientSize);
		UIFactory.SetPositionInFixedParent(LinkImage.gameObject, new Rect(clientSize.x / 2 - PointerSize.x / 2, clientSize.y - WindowOffset, PointerSize.x, PointerSize.y));
		UIFactory.SetPositionInFixedParent(Window.gameObject, new Rect(0, 0, clientSize.x, clientSize.y - WindowOffset));

		// Must come before the row loop, because card placement and the Add* methods index into
		// the lists that PrepCardObjects grows.
		PrepCardObjects(charList);

		int rows = NumRows[charList.Count];
		int cols = NumCols[charList.Count];

		float heightToFill = Margin.y;
		for (int r = rows-1; r >= 0; r--)
		{
			// Each strip is placed at the current offset and raises the offset only when something
			// was shown, which keeps the layout equal to GetSize.
			if (AddStatusControls(update, charList, cols, heightToFill, r))
				heightToFill += (StatusRowHeight + Spacing);

			if (AddHappinessControls(update, charList, cols, heightToFill, r))
				heightToFill += (StatusRowHeight + Spacing);

			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i < charList.Count)
				{
					// Cards start FirstCardShort left of the margin and step right by a card width
					// plus 10 units for each column.
					UIFactory.SetPositionInFixedParent(CardList[i].gameObject, new Rect(Margin.x - FirstCardShort + c * (CardSize.x + CardSpacing.x), heightToFill, CardSize.x, CardSize.y));
					CardList[i].Set(charList[i], null, null);
				}
			}

			heightToFill += CardSize.y;

			if (r > 0)
				heightToFill += CardSpacing.y;
		}

		// Positions the holder at once instead of waiting for the next frame.
		Update();
	}

	/// <summary>
	/// Keeps three parallel lists the same length, adding a card, a happiness strip and a status
	/// strip whenever charList needs a slot that does not exist yet; the lists never shrink. Cards
	/// beyond charList are hidden, and every strip is hidden so that the Add* methods re-enable
	/// only the strips this update needs.
	/// </summary>
	void PrepCardObjects(IList<CharacterView> charList)
	{
		for (int i = 0; i < charList.Count; i++)
		{
			if (CardList.Count == i)
			{
				CardList.Add(UIFactory.CreateWithComponent<RevisedCharacterCardController>(Window.Content));
				CardList[i].InitializeRevisedCharacterCardController(GameManager, true, true, true, true);

				HappinessControlList.Add(UIFactory.CreateWithComponent<HappinessRowController>(Window.Content));
				HappinessControlList[i].InitializeHappinessRowController(GameManager, new Vector2(CardSize.x - FirstCardShort, StatusRowHeight));

				StatusControlList.Add(UIFactory.CreateWithComponent<StatusRowController>(Window.Content));
				StatusControlList[i].InitializeHappinessRowController(GameManager, new Vector2(CardSize.x - FirstCardShort, StatusRowHeight));
			}
			CardList[i].gameObject.SetActive(true);
		}

		for (int i = charList.Count; i < CardList.Count; i++)
		{
			CardList[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < CardList.Count; i++)
		{
			HappinessControlList[i].gameObject.SetActive(false);
			StatusControlList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// OutcomeList and StatusEventList are cleared for each card, so the strip for card i receives
	/// only that card's outcomes and events. Returns whether any strip in row r was shown.
	/// </summary>
	bool AddStatusControls(VisibleUpdate update, IList<CharacterView> charList, int numCols, float yOffset, int r)
	{
		bool added = false;
		for (int c = 0; c < numCols; c++)
		{
			int i = r * numCols + c;
			if (i < charList.Count)
			{
				OutcomeList.Clear();
				StatusEventList.Clear();

				for (int o = 0; o < update.MoralActOutcomeList.Count; o++)
					if (update.MoralActOutcomeList[o].Actor == charList[i])
						OutcomeList.Add(update.MoralActOutcomeList[o]);

				for (int s = 0; s < update.StatusEventList.Count; s++)
					if (update.StatusEventList[s].Character == charList[i])
						StatusEventList.Add(update.StatusEventList[s]);

				if (OutcomeList.Count > 0 || StatusEventList.Count > 0)
				{
					UIFactory.SetPositionInFixedParent(StatusControlList[i].gameObject, new Rect(Margin.x + c * (CardSize.x + CardSpacing.x), yOffset, CardSize.x - FirstCardShort, StatusRowHeight));
					StatusControlList[i].gameObject.SetActive(true);
					StatusControlList[i].Set(OutcomeList, StatusEventList);
					added = true;
				}
			}
		}
		return added;
	}

	/// <summary>
	/// Shows a happiness strip for each card in row r whose emotional impact has a nonzero
	/// aggregate happiness, and passes its initial emotions as a new list.
	/// </summary>
	bool AddHappinessControls(VisibleUpdate update, IList<CharacterView> charList, int numCols, float yOffset, int r)
	{
		bool added = false;
		for (int c = 0; c < numCols; c++)
		{
			int i = r * numCols + c;
			if (i < charList.Count)
			{
				VisibleUpdate.CharacterEmotionalImpact eh = null;
				for (int h = 0; h < update.RelatedCharacterEmotionalImpactList.Count; h++)
				{
					if (update.RelatedCharacterEmotionalImpactList[h].Character == charList[i])
					{
						eh = update.RelatedCharacterEmotionalImpactList[h];
						break;
					}
				}

				if (eh.AggregateHappiness != 0)
				{
					UIFactory.SetPositionInFixedParent(HappinessControlList[i].gameObject, new Rect(Margin.x + c * (CardSize.x + CardSpacing.x), yOffset, CardSize.x - FirstCardShort, StatusRowHeight));
					HappinessControlList[i].gameObject.SetActive(true);
					HappinessControlList[i].Set(eh.AggregateHappiness, eh.InitialEmotions.ToList());
					added = true;
				}
			}
		}
		return added;
	}

	#endregion Set
}
