/*
 * Shows a set of social-status events as a row of respect and disrespect tokens with a tooltip
 * listing each event. Set adds up positive and negative strengths into token counts, then reuses,
 * creates or hides pooled token images so the right number are visible and spaced to fit the
 * control's width. Positive tokens come first, then negative ones. The tooltip gives each event's
 * character (when they differ), one icon per point of strength and the event's description.
 * InitializeStatusEventCollectionControl must run before Set.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

internal class StatusEventCollectionControl : PooledBehaviour
{
	List<Image> TokenImageList = new List<Image>();

	private TooltipController TooltipController;
	private Vector2 Size;
	private float MaxTokenSpacing;
	private bool AddTooltipTitle;



	public StatusEventCollectionControl()
    {
    }

	#region MonoBehaviour
	private void Awake()
	{
		name = "Status Event Control (Uninitialized)";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		TooltipController = gameObject.AddComponent<TooltipController>();
	}
	#endregion

	public void InitializeStatusEventCollectionControl(GameManager gameManager, Vector2 size, float maxTokenSpacing, bool addTooltipTitle)
	{
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		AddTooltipTitle = addTooltipTitle;

		TooltipController.InitializeTooltipController(gameManager);
	}

	public void Set(IList<SocialStatusEventView> eventList)
	{
		int positiveEvents = 0;
		int negativeEvents = 0;
		// A strength of zero falls into the positive branch but adds nothing, so it yields no
		// token.
		for (int i = 0; i < eventList.Count; ++i)
		{
			if (eventList[i].Strength < 0)
			{
				negativeEvents += -eventList[i].Strength;
			}
			else
			{
				positiveEvents += eventList[i].Strength;
			}
		}
		int totalTokens = positiveEvents + negativeEvents;

		// Tokens are spread over the width minus one token, capped at MaxTokenSpacing; with one
		// token or none the spacing is never used.
		float tokenSpacing = totalTokens <= 1 ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (totalTokens - 1));

		for (int i = 0; i < Math.Min(TokenImageList.Count, totalTokens); ++i)
		{
			TokenImageList[i].gameObject.SetActive(true);
			TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing, 0f, Size.y, Size.y));
		}
		for (int i = TokenImageList.Count; i < totalTokens; ++i)
		{
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
			TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing, 0f, Size.y, Size.y));
		}
		for (int i = totalTokens; i < TokenImageList.Count; ++i)
		{
			TokenImageList[i].gameObject.SetActive(false);
		}

		// Positive tokens take indices 0 to positiveEvents - 1, and negative tokens follow
		// straight after them.
		int componentIndex = 0;
		for (int i = 0; i < positiveEvents; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(SocialStatusEventView.StatusEventPositiveElement.Image);
		}
		componentIndex += positiveEvents;
		for (int i = 0; i < negativeEvents; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(SocialStatusEventView.StatusEventNegativeElement.Image);
		}
		componentIndex += negativeEvents;


		LazyText tooltipDescription = LazyText.Get();

		if (AddTooltipTitle && eventList.Count > 0)
		{
			tooltipDescription.AppendInColor(UIFactory._TextFixedColor, "Changes to Respect", Environment.NewLine);
		}

		bool allSameCharacter = AreAllEventsSameCharacter(eventList);
		// An empty list gives a tooltip with no text, because both the title and the loop need at
		// least one event.
		for (int i = 0; i < eventList.Count; ++i)
		{
			tooltipDescription.Append(i == 0 ? string.Empty : Environment.NewLine);
			if (!allSameCharacter)
			{
				tooltipDescription.Append(eventList[i].Character, ": ");
			}
			// Only one of these two loops runs for each event: a strength of -2 adds two
			// disrespect icons, a strength of 3 adds three respect icons.
			for (int j = eventList[i].Strength; j < 0; ++j)
			{
				tooltipDescription.Append(SocialStatusEventView.EmbeddedDisrespectIcon);
			}
			for (int j = 0; j < eventList[i].Strength; ++j)
			{
				tooltipDescription.Append(SocialStatusEventView.EmbeddedRespectIcon);
			}
			tooltipDescription.Append(": ");
			tooltipDescription.Append(eventList[i].Description);
		}

		TooltipController.SetTooltipText(gameObject, tooltipDescription);
	}

	private bool AreAllEventsSameCharacter(IList<SocialStatusEventView> eventList)
	{
		if (eventList.Count > 0)
		{
			var first = eventList[0].Character;
			for (int i = 1; i < eventList.Count; ++i)
			{
				if (eventList[i].Character != first)
				{
					return false;
				}
			}
		}
		return true;
	}
}
