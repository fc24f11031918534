using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.UI.Geometry;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

internal class CardRow : GalaxyUpdateLinkedBehaviour
{
	public const int DefaultMaxSpacing = 6;

	private List<EntityCardController> CardList = new List<EntityCardController>();
	private List<EntityView> EntityList = new List<EntityView>();

	private Vector2 Size;
	private bool IsLeftToRight;
	private float MaxSpacing;

	private void Awake()
	{
	}

	/// <summary>
	/// maxSpacing is the largest gap allowed between neighbouring cards once they no longer
	/// overlap. It is stored as a float for the layout maths.
	/// </summary>
	public void InitializeCardRow(GameManager gameManager, bool isLeftToRight = true, int maxSpacing = DefaultMaxSpacing)
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!
		// [GALAXY-THREAD-AWARE] Only runs when the galaxy context is changed!

		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

		IsLeftToRight = isLeftToRight;
		MaxSpacing = maxSpacing;
	}

	public override void UpdateContents()
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!
		// [GALAXY-THREAD-AWARE] Only runs when the galaxy context is changed!

		if (EntityList.Count > 0)
		{
			// Layout runs before the cards are filled. With an empty list nothing is laid out,
			// because PrepareCards has already hidden every card.
			ResizeActiveCards();

			for (int i = 0; i < EntityList.Count; ++i)
			{
				// Entity i goes into card Count-1-i. The layout loops use the same reversal, so
				// entity i sits at offset spacing*i.
				CardList[EntityList.Count - i - 1].Set(EntityList[i]);
			}
		}
	}

	public void Set<T>(IList<T> entityList) where T : EntityView
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!
		// [GALAXY-THREAD-AWARE] Only runs when the galaxy context is changed!

		EntityList.Clear();
		EntityList.AddFromList<EntityView, T>(entityList);

		// PrepareCards must run first. UpdateContents indexes CardList by EntityList positions and
		// needs at least as many cards as entities.
		PrepareCards();

		UpdateContents();
	}

	private void OnRectTransformDimensionsChange()
	{
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!

		Rect pixelRect = RectTransformUtility.PixelAdjustRect(gameObject.GetComponent<RectTransform>(), gameObject.GetComponentInParent<Canvas>());
		// Size stays zero until the first dimension change. Until then, cards are laid out with
		// zero size.
		Size = pixelRect.size;

		UpdateContents();
	}

	private void PrepareCards()
	{
		/// [UNITY THREAD-ONLY]

		// Add new cards to the list so there are at least as many
		// in the list as in the entityList.
		for (int i = CardList.Count; i < EntityList.Count; ++i)
		{
			// Cards are only ever added. Surplus cards are deactivated below and reused by later
			// calls.
			var cardController = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
			cardController.InitializeEntityCardController(GameManager, true, true);

			CardList.Add(cardController);
		}

		// Activate all cards that represent an entity.
		for (int i = 0; i < EntityList.Count; ++i)
		{
			CardList[i].gameObject.SetActive(true);
		}

		// Deactivate all cards that have no entity.
		for (int i = EntityList.Count; i < CardList.Count; ++i)
		{
			CardList[i].gameObject.SetActive(false);
		}
	}

	void ResizeActiveCards()
	{
		/// [UNITY THREAD-BOUND]

		// Calculate size.
		Vector2 cardSize = new Vector2(Size.y * EntityCardController.AspectRatio, Size.y);
		// Example: row 400 wide, card width 70, MaxSpacing 6, three entities gives min(76, 165) =
		// 76. Narrowing the row to 200 gives min(76, 65) = 65, so cards overlap. Max(0) keeps
		// spacing non-negative when the row is narrower than one card. A single entity needs no
		// spacing.
		float subsequentSpacing = (EntityList.Count <= 1) ? 0.0f : (float)Math.Max(0.0f, Math.Min(cardSize.x + MaxSpacing, (Size.x - cardSize.x) / (EntityList.Count - 1)));

		if (IsLeftToRight)
		{
			// Position active cards left to right, with the last in the list furthest to the left.
			for (int i = 0; i < EntityList.Count; ++i)
			{
				UIFactory.SetPositionInFixedParent(CardList[EntityList.Count - i - 1].gameObject, new Rect(subsequentSpacing * i, 0, cardSize.x, cardSize.y));
			}
		}
		else
		{
			// Position active cards right to left, with the last in the list furthest to the right.
			for (int i = 0; i < EntityList.Count; ++i)
			{
				// This mirrors the left-to-right layout. Entity 0 sits flush with the right edge
				// at Size.x - cardWidth.
				UIFactory.SetPositionInFixedParent(CardList[EntityList.Count - i - 1].gameObject, new Rect(Size.x - subsequentSpacing * i - cardSize.x, 0, cardSize.x, cardSize.y));
			}
		}
	}
}
