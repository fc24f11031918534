/*
 * Keeps a row of token images, with optional drop shadows, that fits a given width and is aligned
 * left, right or centre. PrepTokens has to be called first for a given count: it creates any
 * missing images, positions and shows the first numTokens, and hides the rest. SetToken then gives
 * each prepared index its sprite and colour, and gives its shadow the same sprite in black.
 * InitializeTokenRow must run before PrepTokens, because the layout depends on the size, spacing,
 * alignment and shadow flag it stores.
 */
using Telmetra.StarDynasties.Engine.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class TokenRow : ExtendedBehaviour
{
	public enum AlignmentType
	{
		Left,
		Right,
		Centre
	}

	private Vector2 Size;
	private float MaxTokenSpacing;
	private AlignmentType Alignment;
	private bool DropShadow;

	List<Image> TokenImageList = new List<Image>();
	List<Image> ShadowImageList = new List<Image>();



	public TokenRow()
    {
    }

	#region MonoBehaviour
	protected virtual void Awake()
	{
		name = "Token Row";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}
	}
	#endregion

	public void InitializeTokenRow(Vector2 size, float maxTokenSpacing, AlignmentType alignment, bool dropShadow = false)
	{
		Size = size;
		MaxTokenSpacing = maxTokenSpacing;
		Alignment = alignment;
		DropShadow = dropShadow;
	}

	public void PrepTokens(int numTokens)
	{
		// The shadow and token lists grow together, so they only stay the same length if
		// DropShadow is not changed after images have been created.
		for (int i = TokenImageList.Count; i < numTokens; ++i)
		{
			if (DropShadow)
			{
				ShadowImageList.Add(UIFactory.CreateWithComponent<Image>("Shadow", gameObject));
			}
			TokenImageList.Add(UIFactory.CreateWithComponent<Image>("Token", gameObject));
		}

		// Spacing is the room left after one token's width, divided among the gaps and capped at
		// MaxTokenSpacing.
		float tokenSpacing = numTokens <= 1 ? Size.x : Math.Min(MaxTokenSpacing, (Size.x - Size.y) / (numTokens - 1));
		for (int i = 0; i < numTokens; ++i)
		{
			TokenImageList[i].gameObject.SetActive(true);
			if(Alignment == AlignmentType.Left)
            {
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing, 0f, Size.y, Size.y));
			}
			else if (Alignment == AlignmentType.Right)
			{
				// Example: Size (100, 20) with 3 tokens at spacing 20 puts them at 40, 60 and 80,
				// so the last one ends at the right edge.
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(Size.x - (numTokens - 1) * tokenSpacing + i * tokenSpacing - Size.y, 0f, Size.y, Size.y));
			}
			else
			{
				// Example: Size (100, 20) with 3 tokens at spacing 20 gives a span of 60 centred
				// at 50, so the tokens start at 20, 40 and 60.
				TokenImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing + Size.x * 0.5f - ((numTokens - 1) * tokenSpacing + Size.y) * 0.5f, 0f, Size.y, Size.y));
			}
			// Each token, and then its shadow, is moved to the front of the sibling list, so every
			// shadow draws under its token and earlier tokens draw over later ones.
			TokenImageList[i].transform.SetAsFirstSibling();

			if(DropShadow)
            {
				ShadowImageList[i].gameObject.SetActive(true);
				if (Alignment == AlignmentType.Left)
				{
					// Shadows sit one unit to the right of their tokens.
					ShadowImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing + 1f, 0f, Size.y, Size.y));
				}
				else if (Alignment == AlignmentType.Right)
				{
					ShadowImageList[i].gameObject.SetPositionInFixedParent(new Rect(Size.x - (numTokens - 1) * tokenSpacing + i * tokenSpacing - Size.y + 1f, 0f, Size.y, Size.y));
				}
				else
				{
					ShadowImageList[i].gameObject.SetPositionInFixedParent(new Rect(i * tokenSpacing + Size.x * 0.5f - ((numTokens - 1) * tokenSpacing + Size.y) * 0.5f + 1f, 0f, Size.y, Size.y));
				}
				ShadowImageList[i].transform.SetAsFirstSibling();
			}
		}
		for (int i = numTokens; i < TokenImageList.Count; ++i)
		{
			if (DropShadow)
			{
				ShadowImageList[i].gameObject.SetActive(false);
			}
			TokenImageList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The index must be below the count last passed to PrepTokens; the shadow loads the image's
	/// sprite by ID and draws it in black.
	/// </summary>
	public void SetToken(int index, IImage image)
    {
		if (DropShadow)
		{
			ShadowImageList[index].SetConcise(Color.black, MainManager.ResourceManager.GetImage(image.ID), null);
		}
		TokenImageList[index].SetConcise(image);
	}

	public void SetToken(int index, Color color, Sprite sprite)
	{
		if (DropShadow)
		{
			ShadowImageList[index].SetConcise(Color.black, sprite, null);
		}
		TokenImageList[index].SetConcise(color, sprite, null);
	}
}
