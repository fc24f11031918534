/*
 * Draws one star lane between two star system views as a Vectrosity line, and shows it only when
 * either end is visible or the map manager shows non-visible systems. Initialization stores the
 * managers and both ends, then draws at once; each later UpdateContents call recolors and redraws
 * the line. The line stops short of each system by twice that system's star radius. Its three
 * colors reflect faction ownership and which ends are visible, fading out toward an unseen end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Views;
using Vectrosity;

internal class StarLaneController : MapUpdateLinkedBehaviour
{
    [Header("References")]
    [Tooltip("Texture to use for line drawing")]
    public Texture2D Texture;

    [Header("Parameters")]
    [Tooltip("Width of drawn star lane line")]
    public float Width;

    [Tooltip("The alpha value to apply to the lines")]
    public float Alpha;

    [Tooltip("Color of star lanes that are not linked to a faction")]
    public Color NonFactionColor;
    
    private MapManager MapManager;

    private StarSystemView StartSystem;

    private StarSystemView EndSystem;

    private VectorLine VectorLine;

    /// <summary>
    /// Reused on every update and refilled with exactly three colors.
    /// </summary>
    private List<Color32> ColorList = new List<Color32>(10);

    public void InitializeStarLaneController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem, StarSystemView otherStarSystem)
    {
        this.InitializeMapUpdateLinkedBehaviour(gameManager);
        this.MapManager = mapManager;
        this.StartSystem = starSystem;
        this.EndSystem = otherStarSystem;
        UpdateContents();
    }


    public override void UpdateContents()
    {
        if (this.StartSystem.IsVisible || this.EndSystem.IsVisible || MapManager.ShowNonVisible)
        {
            this.gameObject.SetActive(true);

            // Each end is moved toward the other by the skip distance so the line does not cover
            // the star; with a skip of 1, the line starts 1 unit from the system's position.
            Vector3 start = Vector3.MoveTowards(this.StartSystem.GetPosition(), this.EndSystem.GetPosition(), this.GetDistanceSkip(this.StartSystem));
            Vector3 end = Vector3.MoveTowards(this.EndSystem.GetPosition(), this.StartSystem.GetPosition(), this.GetDistanceSkip(this.EndSystem));
            // Points are set only when the line is first created; later calls reuse it and only
            // recolor and redraw it.
            if (this.VectorLine == null)
            {
                // Six points make three segments, matching the three colors: a zero-length one at
                // start, then start to midpoint, then midpoint to end.
                this.VectorLine = new VectorLine(
                    "Star Lane (" + this.StartSystem.GetName(true) + " - " + this.EndSystem.GetName(true) + ")",
                    new List<Vector3> { start, start, start, Vector3.Lerp(start, end, 0.5f), Vector3.Lerp(start, end, 0.5f), end },
                    this.Texture,
                    Width);
            }
            this.GenerateColorList(this.ColorList);
            this.VectorLine.SetColors(this.ColorList);
            this.VectorLine.smoothColor = true;
            this.VectorLine.Draw3D();
            // Parenting the line under this object, keeping its world position, lets SetActive on
            // this object hide or show it.
            this.VectorLine.rectTransform.SetParent(this.gameObject.transform, true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void GenerateColorList(List<Color32> colorList)
    {
        FactionView startFaction = this.StartSystem.FactionEvenIfEmpty;
        FactionView endFaction = this.EndSystem.FactionEvenIfEmpty;
        Color32 color1 = NonFactionColor;
        Color32 color2 = NonFactionColor;
        Color32 color3 = NonFactionColor;
        // With both ends shown, a shared faction colors the whole lane. Otherwise each visible
        // faction colors only its own end, and the middle stays NonFactionColor.
        if ((this.StartSystem.IsVisible && this.EndSystem.IsVisible) || MapManager.ShowNonVisible)
        {
            if (startFaction != null && startFaction.IsVisible)
            {
                if (startFaction == endFaction)
                {
                    color3 = color2 = color1 = (Color32)(startFaction.Flag.GetPrimaryColor(this.Alpha));
                }
                else
                {
                    // Multiplying a Color by Alpha scales all four channels, so this color darkens
                    // as well as fades.
                    color1 = (Color32)(startFaction.Flag.GetPrimaryColor() * this.Alpha);
                    if (endFaction != null)
                    {
                        color3 = (Color32)(endFaction.Flag.GetPrimaryColor() * this.Alpha);
                    }
                }
            }
            else if (endFaction != null && endFaction.IsVisible)
            {
                color3 = (Color32)(endFaction.Flag.GetPrimaryColor() * this.Alpha);
            }
        }
        else if (this.StartSystem.IsVisible)
        {
            if (startFaction != null && startFaction.IsVisible)
            {
                color1 = (Color32)(startFaction.Flag.GetPrimaryColor() * this.Alpha);
            }
            color2 = (Color32)(this.NonFactionColor * 0.5f);
            color3 = (Color32)(this.NonFactionColor * 0f);
        }
        else if (this.EndSystem.IsVisible)
        {
            color1 = (Color32)(this.NonFactionColor * 0f);
            color2 = (Color32)(this.NonFactionColor * 0.5f);
            if (endFaction != null && endFaction.IsVisible)
            {
                color3 = (Color32)(endFaction.Flag.GetPrimaryColor() * this.Alpha);
            }
        }
        // Cleared and refilled in place, so the same list object is passed to SetColors each time.
        colorList.Clear();
        colorList.Add(color1);
        colorList.Add(color2);
        colorList.Add(color3);
    }

    /// <summary>
    /// The skip is twice the radius for the star's category. A capital is checked before colonized,
    /// so a colonized capital uses CapitalStarRadius.
    /// </summary>
    private float GetDistanceSkip(StarSystemView starSystem)
    {
        if (starSystem.IsCapitalSystem)
        {
            return MapManager.CapitalStarRadius * 2;
        }
        else if (starSystem.IsColonized)
        {
            return MapManager.ColonizedStarRadius * 2;
        }
        return MapManager.EmptyStarRadius * 2;
    }
}
