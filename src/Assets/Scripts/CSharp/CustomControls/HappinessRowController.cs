/*
 * Draws a half-transparent dark strip with two token rows side by side. On the left, one to six
 * triangle markers show the size and sign of a happiness change. On the right, one icon stands for
 * each distinct feeling-modifier image. InitializeHappinessRowController must run first, since it
 * gives both rows their size and position. Set fills both rows and installs a tooltip that builds
 * a RevisedFeelingLayerControl from the same feelings.
 */
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class HappinessRowController : ExtendedBehaviour
{
    const float Margin = 2f;
    const float Spacing = 2f;

    TooltipController TooltipController;

    GameManager GameManager;
    TokenRow MarkerRow;
    TokenRow ModifierRow;

    void Awake()
    {
        this.name = "Happiness Indicator";

        this.TooltipController = this.gameObject.AddComponent<TooltipController>();

        this.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, .5f);

        MarkerRow = UIFactory.CreateWithComponent<TokenRow>(this.gameObject);
        ModifierRow = UIFactory.CreateWithComponent<TokenRow>(this.gameObject);
    }

    public void InitializeHappinessRowController(GameManager gameManager, Vector2 size)
    {
        this.GameManager = gameManager;
        this.TooltipController.InitializeTooltipController(GameManager);

        // Each row gets half of the inner width. With size 200x32: width = (200 - 4 - 2) / 2 = 97
        // and height = 28. The marker row sits at x = 2 and the modifier row at x = 2 + 97 + 2 =
        // 101. Marker tokens are half the row height (14), while modifier tokens use the full 28.
        Rect markerRect = new Rect(Margin, Margin, (size.x - Margin * 2 - Spacing) / 2f, size.y - Margin * 2);
        MarkerRow.InitializeTokenRow(markerRect.size, markerRect.height / 2f, TokenRow.AlignmentType.Left);
        UIFactory.SetPositionInFixedParent(MarkerRow.gameObject, markerRect);
        Rect modifierRect = new Rect(markerRect.xMax + Spacing, Margin, (size.x - Margin * 2 - Spacing) / 2f, size.y - Margin * 2);
        ModifierRow.InitializeTokenRow(modifierRect.size, modifierRect.height, TokenRow.AlignmentType.Left);
        UIFactory.SetPositionInFixedParent(ModifierRow.gameObject, modifierRect);
    }

    public void Set(float happinessChange, IList<Feeling> feelings)
    {
        SetMarkerRow(happinessChange);
        SetModifierRow(feelings);

        // The factory captures this call's feelings list and GameManager, and each time it runs it
        // builds a fresh popup with no parent at the origin.
        TooltipController.SetTooltip(gameObject, () =>
        {
            var extendedBehavior = UIFactory.CreateWithComponent<RevisedFeelingLayerControl>(null);
            extendedBehavior.InitializeRevisedFeelingLayerControl(GameManager, extendedBehavior, true);
            extendedBehavior.Show(new Vector2(0, 0), feelings);

            return extendedBehavior;
        });
    }

    void SetMarkerRow(float happinessChange)
    {
        int numberOfMarkers;
        // Each bound is inclusive on its upper end. For example, -0.15 falls in the <= 0.2 band,
        // giving 3 markers, and anything above 0.6 gives 6. Even a change of 0 yields one marker.
        if (Mathf.Abs(happinessChange) <= 0.05f)
        {
            numberOfMarkers = 1;
        }
        else if (Mathf.Abs(happinessChange) <= 0.1f)
        {
            numberOfMarkers = 2;
        }
        else if (Mathf.Abs(happinessChange) <= 0.2f)
        {
            numberOfMarkers = 3;
        }
        else if (Mathf.Abs(happinessChange) <= 0.35f)
        {
            numberOfMarkers = 4;
        }
        else if (Mathf.Abs(happinessChange) <= 0.6f)
        {
            numberOfMarkers = 5;
        }
        else
        {
            numberOfMarkers = 6;
        }

        // PrepTokens sets the token count before each index is filled.
        MarkerRow.PrepTokens(numberOfMarkers);
        for (int i = 0; i < numberOfMarkers; i++)
        {
            // Only a strictly positive change gets the positive color and the top triangle, so
            // zero is drawn as negative.
            if (happinessChange > 0)
            {
                MarkerRow.SetToken(i, ColorLibrary.Positive.ToColor(), MainManager.ResourceManager.GetImage("toptrianglemarker"));
            }
            else
            {
                MarkerRow.SetToken(i, ColorLibrary.Negative.ToColor(), MainManager.ResourceManager.GetImage("bottomtrianglemarker"));
            }
        }
    }

    void SetModifierRow(IList<Feeling> feelings)
    {
        List<IImage> imageList = new List<IImage>();
        List<float> valueList = new List<float>();
        foreach (Feeling feeling in feelings)
        {
            for (int i = 0; i < feeling.ModifierList.Count; i++)
            {
                IFeelingModifier modifier = feeling.ModifierList[i];
                if (modifier.Image != null)
                {
                    // Modifiers whose images share both ID and Color merge into one token with an
                    // accumulated value. Modifiers with no image are skipped, and a feeling with
                    // several modifiers adds a token for each of them.
                    bool combined = false;
                    for (int j = 0; j < imageList.Count; j++)
                    {
                        if (imageList[j].ID == modifier.Image.ID && imageList[j].Color == modifier.Image.Color)
                        {
                            valueList[j] += Mathf.Abs(-1f * feeling.Intensity);
                            combined = true;
                            break;
                        }
                    }
                    if (!combined)
                    {
                        imageList.Add(modifier.Image);
                        valueList.Add(-1f * Mathf.Abs(feeling.Intensity));
                    }
                }
            }
        }

        // Both lists are passed together, so the image order follows the sort on the values.
        Sorting.QuickSort(valueList, imageList);

        ModifierRow.PrepTokens(imageList.Count);
        for (int i = 0; i < imageList.Count; i++)
        {
            // The IImage is passed as is, so its own color is kept.
            ModifierRow.SetToken(i, imageList[i]);
        }
    }
}
