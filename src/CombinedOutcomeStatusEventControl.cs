/*
 * Builds a row of icon tokens and one tooltip that sum up moral act outcomes and respect changes.
 * Set counts the tokens of each kind in both lists and sizes the TokenRow once for the total. It
 * then fills moral tokens from index 0 and status tokens straight after them, so both setters
 * share one index range and must use the offset passed in. The tooltip text is built in the same
 * call, with one section for each non-empty list. InitializeCombinedOutcomeStatusEventControl must
 * run before Set, since Awake only creates the TooltipController and TokenRow.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Geometry;
using UnityEngine;

internal class CombinedOutcomeStatusEventControl : PooledBehaviour
{
	private TooltipController TooltipController;
	private bool ForceShowActor;
	private TokenRow TokenRow;

	private void Awake()
	{
		name = "Combined Outcome and Status Event Control";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		TooltipController = gameObject.AddComponent<TooltipController>();
		TokenRow = UIFactory.CreateWithComponent<TokenRow>(gameObject);
		UIFactory.SetCustomStretch(TokenRow.gameObject, 0, 0, 1, 1);
	}

	public void InitializeCombinedOutcomeStatusEventControl(GameManager gameManager, Vector2 size, float maxTokenSpacing = 16f, bool forceShowActor = false, TokenRow.AlignmentType align = TokenRow.AlignmentType.Left)
	{
		ForceShowActor = forceShowActor;
		TooltipController.InitializeTooltipController(gameManager);
		TokenRow.InitializeTokenRow(size, maxTokenSpacing, align);
	}

	public void Set(IList<MoralActOutcomeView> outcomeList, IList<SocialStatusEventView> eventList)
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]
		/// [GALAXY-THREAD-AWARE]

		int numShaltNot;
		int numCrime;
		int numFavour;
		int numShalt;
		int numBalance;
		int numMoralTokens;
		CalculateNumMoralTokens(outcomeList, out numShaltNot, out numCrime, out numFavour, out numShalt, out numBalance, out numMoralTokens);
		int numRespect;
		int numDisrespect;
		int numStatusTokens;
		CalculateNumStatusTokens(eventList, out numRespect, out numDisrespect, out numStatusTokens);

		int numTokens = numMoralTokens + numStatusTokens;
		// PrepTokens runs once with the combined count before any SetToken call. For example,
		// outcomes that give 2 Crime tokens and events that give 1 respect token make numTokens 3:
		// Crime at 0 and 1, respect at 2.
		TokenRow.PrepTokens(numTokens);

		SetMoralTokens(numShaltNot, numCrime, numFavour, numShalt, numBalance, 0);
		// Status tokens start at numMoralTokens, which counts the single balance token when
		// outcomes exist but every strength is zero.
		SetStatusTokens(numRespect, numDisrespect, numMoralTokens);

		LazyText tooltip = LazyText.Get();
		if (outcomeList.Count > 0)
		{
			tooltip.AppendInColor(UIFactory._TextFixedColor.ToColor(), "Moral Consequences", Environment.NewLine, Environment.NewLine);

			// Actor names are printed only when the actors differ or ForceShowActor is set; a list
			// with one outcome always counts as a single actor.
			bool allOutcomesSameActor = AreAllOutcomesSameActor(outcomeList);
			for (int i = 0; i < outcomeList.Count; ++i)
			{
				tooltip.Append(i == 0 ? string.Empty : (Environment.NewLine + Environment.NewLine));

				if (ForceShowActor || !allOutcomesSameActor)
				{
					tooltip.Append(outcomeList[i].Actor, ": ");
				}

				tooltip.Append(outcomeList[i].Analysis);
			}
		}

		if (eventList.Count > 0)
		{
			if (outcomeList.Count > 0)
			{
				// The moral and respect sections are separated only when both lists are non-empty.
				tooltip.Append(Environment.NewLine, Environment.NewLine, Environment.NewLine);
			}

			tooltip.AppendInColor(UIFactory._TextFixedColor, "Changes to Respect", Environment.NewLine);

			bool allEventsSameCharacter = AreAllEventsSameCharacter(eventList);
			for (int i = 0; i < eventList.Count; ++i)
			{
				tooltip.Append(i == 0 ? string.Empty : Environment.NewLine);

				if (ForceShowActor || !allEventsSameCharacter)
				{
					tooltip.Append(eventList[i].Character, ": ");
				}

				// The sign of Strength picks the icon and its size gives the count. Strength -2
				// runs this loop twice and skips the next one, giving two disrespect icons; 3
				// gives three respect icons; 0 gives none.
				for (int j = eventList[i].Strength; j < 0; ++j)
				{
					tooltip.Append(SocialStatusEventView.EmbeddedDisrespectIcon);
				}
				for (int j = 0; j < eventList[i].Strength; ++j)
				{
					tooltip.Append(SocialStatusEventView.EmbeddedRespectIcon);
				}

				tooltip.Append(": ");
				tooltip.Append(eventList[i].Description);
			}
		}

		TooltipController.SetTooltipText(gameObject, tooltip);
	}

	private void CalculateNumMoralTokens(IList<MoralActOutcomeView> outcomeList, out int numShaltNot, out int numCrime, out int numFavour, out int numShalt, out int numBalance, out int numMoralTokens)
	{
		numShaltNot = 0;
		numCrime = 0;
		numFavour = 0;
		numShalt = 0;

		for (int i = 0; i < outcomeList.Count; ++i)
		{
			MoralActOutcomeView outcome = outcomeList[i];
			// Each outcome adds the absolute value of its InitialStrength to the count for its act
			// type; act types other than these four add nothing.
			if (outcome.ActType == MoralActType.ThouShaltNot)
			{
				numShaltNot += Math.Abs(outcome.InitialStrength);
			}
			else if (outcome.ActType == MoralActType.Crime)
			{
				numCrime += Math.Abs(outcome.InitialStrength);
			}
			else if (outcome.ActType == MoralActType.Favour)
			{
				numFavour += Math.Abs(outcome.InitialStrength);
			}
			else if (outcome.ActType == MoralActType.ThouShalt)
			{
				numShalt += Math.Abs(outcome.InitialStrength);
			}
		}

		numBalance = 0;
		numMoralTokens = numShaltNot + numCrime + numFavour + numShalt;

		// When there are outcomes but their strengths add up to zero tokens, one balance token
		// stands for them, so they still show in the row.
		if (numMoralTokens == 0 && outcomeList.Count > 0)
		{
			numMoralTokens = numBalance = 1;
		}
	}

	private void CalculateNumStatusTokens(IList<SocialStatusEventView> eventList, out int numRespect, out int numDisrespect, out int numStatusTokens)
	{
		numRespect = 0;
		numDisrespect = 0;
		
		for (int i = 0; i < eventList.Count; ++i)
		{
			// A zero strength goes to the respect branch but adds nothing.
			if (eventList[i].Strength < 0)
			{
				numDisrespect += Math.Abs(eventList[i].Strength); 
			}
			else
			{
				numRespect += eventList[i].Strength;
			}
		}

		numStatusTokens = numRespect + numDisrespect;
	}

	private void SetMoralTokens(int numShaltNot, int numCrime, int numFavour, int numShalt, int numBalance, int imageOffset)
	{
		// Moral tokens are laid out as ShaltNot, Crime, Favour, Shalt, then Balance, each block
		// starting where the one before it ended.
		int offsetIndex = imageOffset;
		for (int i = 0; i < numShaltNot; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, MoralActOutcomeView.ThouShaltNotElement.Image);
		}

		offsetIndex += numShaltNot;
		for (int i = 0; i < numCrime; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, MoralActOutcomeView.CrimeElement.Image);
		}

		offsetIndex += numCrime;
		for (int i = 0; i < numFavour; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, MoralActOutcomeView.FavourElement.Image);
		}

		offsetIndex += numFavour;
		for (int i = 0; i < numShalt; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, MoralActOutcomeView.ThouShaltElement.Image);
		}

		offsetIndex += numShalt;
		for (int i = 0; i < numBalance; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, MoralActOutcomeView.BalanceElement.Image);
		}

		offsetIndex += numBalance;
	}

	private void SetStatusTokens(int numRespect, int numDisrespect, int imageOffset)
	{
		int offsetIndex = imageOffset;
		// Respect tokens come before disrespect tokens, starting at the offset passed in.
		for (int i = 0; i < numRespect; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, SocialStatusEventView.StatusEventPositiveElement.Image);
		}

		offsetIndex += numRespect;
		for (int i = 0; i < numDisrespect; ++i)
		{
			TokenRow.SetToken(i+offsetIndex, SocialStatusEventView.StatusEventNegativeElement.Image);
		}

		offsetIndex += numDisrespect;
	}

	private bool AreAllOutcomesSameActor(IList<MoralActOutcomeView> outcomeList)
	{
		// An empty list returns true, as does a list of one.
		if (outcomeList.Count > 0)
		{
			var actor = outcomeList[0].Actor;

			for (int i = 1; i < outcomeList.Count; ++i)
			{
				if (outcomeList[i].Actor != actor)
				{
					return false;
				}
			}
		}

		return true;
	}

	private bool AreAllEventsSameCharacter(IList<SocialStatusEventView> eventList)
	{
		if (eventList.Count > 0)
		{
			var character = eventList[0].Character;

			for (int i = 1; i < eventList.Count; ++i)
			{
				if (eventList[i].Character != character)
				{
					return false;
				}
			}
		}

		return true;
	}
}
