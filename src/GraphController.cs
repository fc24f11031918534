/*
 * Draws one progress statistic as a line chart on a translucent panel with a title and a hover
 * tooltip. Awake builds the background, title renderer, draw area and Vectrosity lines.
 * InitializeGraphController must follow it, since it links the game manager and takes the title,
 * tooltip, vertical range and line colour from Map. The owner calls UpdateContents(Rect) to lay
 * out the title strip and draw area, and UpdateContents() to redraw five grey guide lines plus the
 * stat history, scaled into the draw area's world corners.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

// ReSharper disable RedundantNameQualifier
// ReSharper disable once CheckNamespace

internal class GraphController : GalaxyUpdateLinkedBehaviour
{
  #region Constants

  private const float TitleHeight = 24;

  private const int GraphCanvasSortOrder = 32;

  private const int NumMarker = 5;

  #endregion

  #region Instance fields 

  private TextRenderer TitleRenderer;
  private GameObject DrawArea;

  private ProgressStatType StatType;
  private LazyText Title;
  private LazyText Tooltip;
  /// <summary>
  /// These start at the range from Map and are widened in UpdateContents to cover every value seen.
  /// They are never narrowed, so the vertical scale only shrinks as the history grows.
  /// </summary>
  private float MinY;
  private float MaxY;
  private UnityEngine.Color Color;

  /// <summary>
  /// Horizontal guide lines, one per NumMarker, drawn at 1/6 to 5/6 of the draw area height.
  /// </summary>
  private List<VectorLine> MarkerList = new System.Collections.Generic.List<VectorLine>();
  private VectorLine GraphLine;

  #endregion

  #region Constructors

  #endregion

  #region Methods

  /// <summary>
  /// Each case sets a title, tooltip, starting vertical range and colour. A stat type with no case
  /// gets nothing appended to its text, a 0 to 0 range and white. Both LazyText values are new
  /// objects that the caller must dispose, as OnDestroy does.
  /// </summary>
  private static void Map(ProgressStatType statType, out LazyText title, out LazyText tooltip, out float minY, out float maxY, out UnityEngine.Color color)
  {
    title = LazyText.Get();
    tooltip = LazyText.Get();
    minY = maxY = 0;
    color = UnityEngine.Color.white;

    switch (statType)
    {
      case ProgressStatType.Score:
        title.Append("Score");
        tooltip.Append("An overall measure of how well you and your house are doing");
        minY = 0;
        maxY = 2000;
        color = ColorLibrary.Positive.ToColor();
        break;
      case ProgressStatType.Power:
        title.Append("Power");
        tooltip.Append("How much power you have available for military adventures or defense");
        minY = 0;
        maxY = 1000;
        color = ColorLibrary.Negative.ToColor();
        break;
      case ProgressStatType.Bloodline:
        title.Append("Bloodline");
        tooltip.Append("A measure of how many important people are related to you, and how many good marriages have been forged");
        minY = 0;
        maxY = 200;
        color = ColorLibrary.Red3.ToColor();
        break;
      case ProgressStatType.Income:
        title.Append("Income");
        tooltip.Append("A chart of your gross income over time");
        minY = 0;
        maxY = 25;
        color = ColorLibrary.Yellow.ToColor();
        break;
      case ProgressStatType.Stability:
        title.Append("Stability");
        tooltip.Append("The security of your political position");
        minY = -50;
        maxY = 50;
        color = ColorLibrary.Yellow2.ToColor();
        break;
      case ProgressStatType.Territory:
        title.Append("Territory");
        tooltip.Append("The number of systems under your control");
        minY = 0;
        maxY = 50;
        color = ColorLibrary.Purple.ToColor();
        break;
      case ProgressStatType.Happiness:
        title.Append("Happiness");
        tooltip.Append("A chart of your happiness over time");
        minY = -100;
        maxY = 100;
        color = ColorLibrary.Positive.ToColor();
        break;
    }

  }
  private void Awake()
  {
    var image = this.gameObject.AddComponent<Image>();
    image.SetConcise(new UnityEngine.Color(0, 0, 0, 0.5f));
    
    this.TitleRenderer = TextRenderer.CreateWithinContainer(this.gameObject);
    this.DrawArea = UIFactory.CreateEmpty(this.gameObject);

    // Markers

    for (var i = 0; i < NumMarker; i++)
    {
      this.MarkerList.Add(new VectorLine("Marker", new System.Collections.Generic.List<UnityEngine.Vector2>(), 1.0f));
      this.MarkerList[i].color = new UnityEngine.Color(0.25f, 0.25f, 0.25f, 1);
    }

    // Graph line

    this.GraphLine = new VectorLine("Graph", new System.Collections.Generic.List<UnityEngine.Vector2>(), 2.0f);
    this.GraphLine.lineType = Vectrosity.LineType.Continuous;
  }

  public void InitializeGraphController(GameManager gameManager, ProgressStatType statType)
  {
    this.InitializeGalaxyUpdateLinkedBehaviour(gameManager);

    this.StatType = statType;
    // This overwrites MinY and MaxY, so calling it again resets any widening done by earlier
    // draws.
    Map(statType, out this.Title, out this.Tooltip, out this.MinY, out this.MaxY, out this.Color);
    
    this.TitleRenderer.InitializeTextRenderer(this.GameManager, TextType.SectionHeader, TextAlignmentOptions.Center, this.Title, TextLinkMode.TooltipOnly, null, this.Tooltip);

    this.GraphLine.color = this.Color;
  }

  private void OnDisable()
  {
    // The lines live on Vectrosity's shared canvas, not under this object, so disabling this
    // object alone does not hide them. UpdateContents turns them back on.
    for (var i = 0; i < this.MarkerList.Count; i++)
    {
      this.MarkerList[i].active = false;
    }
    this.GraphLine.active = false;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    this.Title.Dispose();
    this.Tooltip.Dispose();

    VectorLine.Destroy(this.MarkerList);
    VectorLine.Destroy(ref this.GraphLine);
  }

  public override void UpdateContents()
  {
    base.UpdateContents();
    // Drawing is skipped while hidden, so inactive graphs put no lines on the shared canvas.
    if (!this.gameObject.activeInHierarchy)
    {
      return;
    }

    // Get 4 corners

    Vector3[] a = new Vector3[4];
    // Unity returns the corners in the order bottom-left, top-left, top-right, bottom-right, so
    // indices 0 and 2 are opposite corners in world space.
    this.DrawArea.GetComponent<RectTransform>().GetWorldCorners(a);
    Vector2 lowerLeft = a[0];
    Vector2 topRight = a[2];
    var width = topRight.x - lowerLeft.x;
    var height = topRight.y - lowerLeft.y;

    // This sets the order on the canvas shared by every VectorLine, so it affects all lines, not
    // only this graph's.
    VectorLine.canvas.sortingOrder = GraphCanvasSortOrder;

    // Markers

    for (var numMarker = 1; numMarker < NumMarker + 1; numMarker++)
    {
      var thisMarker = this.MarkerList[numMarker - 1];
      thisMarker.active = true;
      thisMarker.points2.Clear();
      // Guide line n sits at n/6 of the height. For example, a height of 120 puts the five lines
      // at 20, 40, 60, 80 and 100 above the bottom edge.
      thisMarker.points2.Add(new UnityEngine.Vector2(lowerLeft.x, lowerLeft.y + numMarker * (height / 6)));
      thisMarker.points2.Add(new UnityEngine.Vector2(lowerLeft.x + width, lowerLeft.y + numMarker * (height / 6)));
      thisMarker.Draw();
    }

    // Data line

    using (var list = this.GameManager.Game.GalaxyView.GetStats(this.StatType))
    {
      // A line needs two points, and the spacing below divides by Count - 1. With fewer entries
      // the data line is left as it was.
      if (list.Count >= 2)
      {
        // Points span the full width. For example, a width of 300 with 4 entries gives x at 0,
        // 100, 200 and 300 from the left edge.
        var spacing = (topRight.x - lowerLeft.x) / (list.Count - 1);

        // Calculate our current min and max

        for (int i = 0; i < list.Count; i++)
        {
          this.MinY = Math.Min(this.MinY, list[i]);
          this.MaxY = Math.Max(this.MaxY, list[i]);
        }
        
        // Despite its name, this is the vertical scale. Example: the Stability range -50 to 50 in
        // an area 120 high gives a scale of 1.2 and an offset of 60, so a value of 0 lands 60
        // above the bottom and -50 sits on the bottom edge.
        var Xscale = (topRight.y - lowerLeft.y) / (this.MaxY - this.MinY);
        var Xoffset = Xscale * -this.MinY;

        this.GraphLine.points2.Clear();
        for (var i = 0; i < list.Count; i++)
        {
          this.GraphLine.points2.Add(new UnityEngine.Vector2(i * spacing + lowerLeft.x,
                                                             list[i] * Xscale + Xoffset + lowerLeft.y));
        }

        this.GraphLine.active = true;
        this.GraphLine.Draw();
      }
    }
  }

  public void UpdateContents(Rect rect)
  {
    // The draw area gets the full width at the rect's origin. The title strip sits directly beyond
    // it along y.
    var xCanvas = new Rect(0, 0, rect.width, rect.height - TitleHeight);
    this.DrawArea.SetPositionInFixedParent(xCanvas);

    var titleContainerPos = new Rect(0, xCanvas.yMax, rect.width, TitleHeight);
    this.TitleRenderer.ContainerObject.SetPositionInFixedParent(titleContainerPos);

    // The layout can be applied before InitializeGraphController has linked a game manager;
    // drawing waits until one is linked.
    if (this.GameManager != null)
    {
      this.UpdateContents();
    }
  }

  #endregion
}
