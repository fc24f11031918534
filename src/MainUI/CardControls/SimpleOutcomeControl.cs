/*
 * Draws a row of moral-consequence tokens and builds a matching tooltip from a set of outcome
 * views. Set totals the strength of each act type into token counts, reuses, creates or hides
 * pooled token images to match the total, and lays them out across the control's width in either
 * direction. It then colours the tokens in a fixed type order and writes each outcome's analysis
 * into the tooltip. InitializeSimpleOutcomeControl must run before Set, since Set reads the size,
 * spacing and direction it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using System.Linq;

internal class SimpleOutcomeControl : PooledBehaviour
{
	private List<Image> TokenImageList = new List<Image>();

	private TooltipController TooltipController;
	private Vector2 Size;
	private float MaxTokenSpacing;
	private bool AddTooltipTitle;
	private bool IsLeftToRight;



	public SimpleOutcomeControl()
    {
    }

	#region MonoBehaviour
	private void Awake()
	{
		name = "Simple Outcome (Uninitialized)";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		TooltipController = gameObject.AddComponent<TooltipController>();
	}
	#endregion

	public void InitializeSimpleOutcomeControl(GameManager gameManager, Vector2 size, float maxTokenSpacing, bool addTooltipTitle, bool isLeftToRight = true)
	{
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		AddTooltipTitle = addTooltipTitle;
		IsLeftToRight = isLeftToRight;


		TooltipController.InitializeTooltipController(gameManager);
	}

	public void Set(IEnumerable<MoralActOutcomeView> outcomes)
	{
		// Strengths of one act type are summed before the absolute value is taken, so outcomes of
		// the same type with strengths +2 and -1 give one token, not three.
		int thouShaltNots = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.ThouShaltNot).Sum(o => o.InitialStrength));
		int crimes = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.Crime).Sum(o => o.InitialStrength));
		int favours = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.Favour).Sum(o => o.InitialStrength));
		int thouShalts = Math.Abs(outcomes.Where(o => o.ActType == MoralActType.ThouShalt).Sum(o => o.InitialStrength));

		int numBalances = 0;
		int totalTokens = thouShaltNots + crimes + favours + thouShalts;
		// When outcomes exist but every type totals zero, a single balance token is shown so the
		// row is not left empty.
		if (totalTokens == 0 && outcomes.Any())
		{
			numBalances = totalTokens = 1;
		}

		// Example: Size (100, 20), MaxTokenSpacing 30 and 5 tokens give (100 - 20) / 4 = 20,
		// capped to 20, so tokens start at 0, 20, 40, 60 and 80 and the last one ends exactly at
		// 100.
		float tokenSpacing = totalTokens <= 1 ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (totalTokens - 1));

		// Images already in the pool are reactivated and moved, because earlier calls may have
		// hidden them.
		for (int i = 0; i < Math.Min(TokenImageList.Count, totalTokens); ++i)
		{
			TokenImageList[i].gameObject.SetActive(true);
			if(IsLeftToRight)
            {
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing, 0f, Size.y, Size.y));
			}
            else
            {
				// Right to left mirrors the position, so token 0 sits flush with the right edge at
				// Size.x - Size.y.
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(Size.x - i * tokenSpacing - Size.y, 0f, Size.y, Size.y));
			}
		}
		for (int i = TokenImageList.Count; i < totalTokens; ++i)
		{
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
			if (IsLeftToRight)
			{
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing, 0f, Size.y, Size.y));
			}
			else
			{
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(Size.x - i * tokenSpacing - Size.y, 0f, Size.y, Size.y));
			}
		}
		// Surplus images from a larger earlier call are kept for reuse and only hidden.
		for (int i = totalTokens; i < TokenImageList.Count; ++i)
		{
			TokenImageList[i].gameObject.SetActive(false);
		}

		// Tokens are filled in a fixed order: thou-shalt-nots, crimes, favours, then thou-shalts;
		// componentIndex is where each group starts.
		int componentIndex = 0;
		for (int i = 0; i < thouShaltNots; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(MoralActOutcomeView.ThouShaltNotElement.Image);
		}
		componentIndex += thouShaltNots;
		for (int i = 0; i < crimes; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(MoralActOutcomeView.CrimeElement.Image);
		}
		componentIndex += crimes;
		for (int i = 0; i < favours; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(MoralActOutcomeView.FavourElement.Image);
		}
		componentIndex += favours;
		for (int i = 0; i < thouShalts; ++i)
		{
			TokenImageList[i + componentIndex].SetConcise(MoralActOutcomeView.ThouShaltElement.Image);
		}
		if (numBalances == 1)
		{
			// This case only arises when all four counts are zero, so token 0 is the only token
			// and none of the loops above touched it.
			TokenImageList[0].SetConcise(MoralActOutcomeView.BalanceElement.Image);
		}


		LazyText tooltipDescription = LazyText.Get();

		List<MoralActOutcomeView> outcomeList = outcomes.ToList();
		if (AddTooltipTitle && outcomeList.Count > 0)
		{
			tooltipDescription.AppendInColor(UIFactory._TextFixedColor, "Moral Consequences", Environment.NewLine, Environment.NewLine);
		}

		bool allSameActor = AreAllOutcomesSameActor(outcomeList);
		for (int i = 0; i < outcomeList.Count; ++i)
		{
			// Entries after the first are separated by a blank line.
			tooltipDescription.Append(i == 0 ? string.Empty : Environment.NewLine + Environment.NewLine);
			if (!allSameActor)
			{
				tooltipDescription.Append(outcomeList[i].Actor, ": ");
			}
			tooltipDescription.Append(outcomeList[i].Analysis);
		}

		TooltipController.SetTooltipText(gameObject, tooltipDescription);
	}

	/// <summary>
	/// An empty list counts as all the same actor, so no actor names are written.
	/// </summary>
	private static bool AreAllOutcomesSameActor(List<MoralActOutcomeView> outcomeList)
	{
		if (outcomeList.Count > 0)
		{
			var first = outcomeList[0].Actor;
			for (int i = 1; i < outcomeList.Count; ++i)
			{
				if (outcomeList[i].Actor != first)
				{
					return false;
				}
			}
		}
		return true;
	}
}
