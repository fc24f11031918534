/*
 * Collects the images of the feeling modifiers into one row of tokens that fills this object.
 * Images with the same ID and Color merge into one token, and the row is ordered by the summed
 * values. InitializeModifierRowController must run before Set, since it sizes the row and readies
 * the tooltip controller. Set also installs a tooltip that builds a RevisedFeelingLayerControl
 * from the same feelings.
 */
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Simulation;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using System.Collections.Generic;
using UnityEngine;

class ModifierRowController : ExtendedBehaviour
{
    TooltipController TooltipController;

    GameManager GameManager;
    TokenRow TraitRow;

    void Awake()
    {
        this.name = "Happiness Indicator";

        this.TooltipController = this.gameObject.AddComponent<TooltipController>();

        TraitRow = UIFactory.CreateWithComponent<TokenRow>(this.gameObject);
    }

    public void InitializeModifierRowController(GameManager gameManager, Vector2 size, TokenRow.AlignmentType alignment, float spacing)
    {
        this.GameManager = gameManager;
        this.TooltipController.InitializeTooltipController(GameManager);

        // Tokens are square at the row's full height, and the row stretches across this object.
        TraitRow.InitializeTokenRow(size, size.y, alignment);
        UIFactory.SetCustomStretch(this.TraitRow.gameObject, 0, 0, 1, 1);
    }

    public void Set(float happinessChange, IList<Feeling> feelings)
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
                    bool combined = false;
                    for (int j = 0; j < imageList.Count; j++)
                    {
                        // Merging compares both ID and Color, but drawing below uses only the ID.
                        // Two images with the same ID and different colors therefore stay separate
                        // tokens that look the same.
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

        // The image order follows the sorted values.
        Sorting.QuickSort(valueList, imageList);

        TraitRow.PrepTokens(imageList.Count);
        for (int i = 0; i < imageList.Count; i++)
        {
            // The image is reloaded by ID through ResourceManager and tinted white, so the image's
            // own color is not shown.
            TraitRow.SetToken(i, Color.white, MainManager.ResourceManager.GetImage(imageList[i].ID));
        }

        // The factory captures the feelings list, and each time it runs it builds a fresh popup
        // with no parent.
        TooltipController.SetTooltip(gameObject, () =>
        {
            var extendedBehavior = UIFactory.CreateWithComponent<RevisedFeelingLayerControl>(null);
            extendedBehavior.InitializeRevisedFeelingLayerControl(GameManager, extendedBehavior, true);
            extendedBehavior.Show(new Vector2(0, 0), feelings);

            return extendedBehavior;
        });
    }
}
