/*
 * Shows up to four small character cards in a bordered strip beside a star system on the map.
 * Awake builds all four cards hidden, and InitializeCardOnMapController sets the manager, the
 * location and the time. AddCharacter reveals the next card and resizes the strip, HideAll returns
 * it to the empty state, and Update moves it to the location's screen position on every frame.
 */
using System.Collections.Generic;
using UnityEngine;

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Views;

internal class CardOnMapController : PooledBehaviour
{
	public const float Height = 32f;
	public const int MaxCards = 4;

	GameManager GameManager;
	WorldTime AtTime;
	List<CharacterCardController> CardList;
	int NumActiveCards;

	public StarSystemView Location { get; private set; }

	private void Awake()
	{
		if (GetComponent<RectTransform>() == null)
			gameObject.AddComponent<RectTransform>();

		CardList = new List<CharacterCardController>();

		UIFactory.AddGeneralBackground(gameObject);
		UIFactory.AddBorder(gameObject, true);

		UIFactory.SetCustomStretch(gameObject, 0, 0, 0, 0);

		for (int i = 0; i < MaxCards; i++)
		{
			CharacterCardController card = UIFactory.CreateWithComponent<CharacterCardController>("Card On Map", gameObject);
			CardList.Add(card);
			// Slots are 44 units wide with a 2-unit gap, so slot k starts at 2 + 46k.
			UIFactory.SetPositionInFixedParent(card.gameObject, new Rect(2 + 46 * (CardList.Count-1), 2, 44f, Height));
			card.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Converts the system's world position to screen space, divides it by the UI scale, and shifts
	/// it right by half the active cards' width plus 16.
	/// </summary>
	private void Update()
	{
		((RectTransform)transform).anchoredPosition = RectTransformUtility.WorldToScreenPoint(GameManager.MapManager.Camera, Location.GetPosition()) / MainManager.UIScaleManager.ScaleMultiplier 
				+ new Vector2(44f * NumActiveCards * 0.5f + 16f, 0f);
	}

	public void InitializeCardOnMapController(GameManager gameManager, StarSystemView location, WorldTime atTime)
	{
		GameManager = gameManager;
		Location = location;
		AtTime = atTime;
	}

	public void HideAll()
	{
		for (int i = 0; i < CardList.Count; i++)
		{
			// Location is cleared here, so InitializeCardOnMapController must set it again before
			// the strip is used.
			Location = null;
			CardList[i].gameObject.SetActive(false);
			CardList[i].SetCharacter(null, null, null);
		}
		NumActiveCards = 0;
		UIFactory.SetSize(gameObject, new Vector2(44f * NumActiveCards + (2f * NumActiveCards - 1) + 4, Height + 4f));
	}

	public void AddCharacter(CharacterView character)
	{
		if (NumActiveCards < CardList.Count)
		{
			CharacterCardController card = CardList[NumActiveCards];
			card.gameObject.SetActive(true);
			card.InitializeCharacterCardController(GameManager, true, true, true, false);
			card.SetCharacter(character, null, AtTime);
			NumActiveCards++;
		}

		// The width is 44 per card, 2 per gap and 4 for the border, so three cards give 132 + 5 +
		// 4 = 141. A fifth call finds no free slot and only resizes.
		UIFactory.SetSize(gameObject, new Vector2(44f * NumActiveCards + (2f * NumActiveCards - 1) + 4, Height + 4f));
		Update();
	}
}
