/*
 * Arranges GraphController charts, one per progress stat index except Happiness, with one large
 * chart and smaller ones beside it. UpdateContents checks whether there is enough history to
 * chart; if not, it hides the graphs and shows a hint. Update keeps graph visibility in step with
 * that choice and redraws visible graphs every frame. UpdateContents(Vector2) places the charts.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;

// ReSharper disable RedundantNameQualifier
// ReSharper disable once CheckNamespace

internal class ProgressGraphsController : ExtendedBehaviour
{
  #region Constants

  private static readonly Vector2 Spacing = new Vector2(4, 4);

  private const int NumRow = 2;
  private const int NumCol = 3;

  private const int FirstNumRows = 2;
  private const int FirstNumCols = 2;
  
  #endregion

  #region Instance fields

  private GameManager GameManager;
  private TextRenderer NotEnoughDataMessageRenderer;
  private bool ShowCharts;

  private System.Collections.Generic.List<GraphController> GraphList = new System.Collections.Generic.List<GraphController>();

  #endregion

  #region Constructors and destructors

  #endregion

  #region Methods

  private void Awake()
  {
    for (var i = 0; i < Enum.GetValues(typeof(ProgressStatType)).Length; i++)
    {
      // No graph is created for the index equal to Happiness's value.
      if (i == (int) ProgressStatType.Happiness)
      {
        continue;
      }
      this.GraphList.Add(this.gameObject.CreateWithComponent<GraphController>());
    }

    this.NotEnoughDataMessageRenderer = TextRenderer.CreateWithinContainer(this.gameObject, new UnityEngine.Color(0, 0, 0, 0.75f));
    this.NotEnoughDataMessageRenderer.ContainerObject.SetCustomStretch(0, 0, 1, 1);
  }

  public void InitializeProgressGraphsController(GameManager gameManager)
  {
    this.GameManager = gameManager;
    for (var i = 0; i < this.GraphList.Count; i++)
    {
      // Graph i gets the stat type whose integer value is i.
      this.GraphList[i].InitializeGraphController(gameManager, (ProgressStatType) i);
    }

    this.NotEnoughDataMessageRenderer.InitializeTextRenderer(gameManager, TextType.Hint, TextAlignmentOptions.Center, LazyText.Get(@"Play more turns to see charts of your progress over time"));
  }

  private void Update()
  {
    for (var i = 0; i < this.GraphList.Count; i++)
    {
      // Deactivating a graph runs its OnDisable, which hides its lines on the shared Vectrosity
      // canvas.
      this.GraphList[i].gameObject.SetActive(this.ShowCharts);
      if (!this.ShowCharts) continue;
      this.GraphList[i].UpdateContents();
    }
  }

  public void UpdateContents()
  {
    this.ShowCharts = false;

    if (this.GameManager != null)
    {
      using (var list = this.GameManager.Game.GalaxyView.GetStats(ProgressStatType.Score))
      {
        // The Score history decides for all charts; at least two entries are needed to draw a
        // line.
        this.ShowCharts = list.Count >= 2;
      }
    }

    // Applies the new visibility at once instead of waiting for the next frame.
    this.Update();

    this.NotEnoughDataMessageRenderer.ContainerObject.SetActive(!this.ShowCharts);
  }

  public void UpdateContents(Vector2 size)
  {
    // Layout the ui elements in a grid
    //
    // (2x2)(1x1)(1x1)(1x1)
    // ----X(1x1)(1x1)(1x1)
    //

    var y = (size.y - 1 * Spacing.y) / FirstNumRows; // spacing between rows is 4

    // Example: a size of 520 x 204 gives y = (204 - 4) / 2 = 100 and x = (520 - 16) / 5 = 100.8,
    // so the main chart is 205.6 x 204.
    var x = (size.x - ((FirstNumCols + 1) + 1) * Spacing.x) / (FirstNumCols + NumCol); // Spacing between all cols are 4

    // Main one
    var newRect0 = new Rect(0, 0, x * FirstNumCols + Spacing.x * 1, y * FirstNumRows + Spacing.y * 1); 
    this.GraphList[0].gameObject.SetPositionInFixedParent(newRect0);
    this.GraphList[0].UpdateContents(newRect0);

    // The rest
    for (var i = 1; i < this.GraphList.Count; i++)
    {
      // The other graphs fill columns 2 to 4, first in the row with the larger y and then the
      // next. In the example above, graph 1 lands at column 2, row 1, at (209.6, 104).
      var row = FirstNumRows - 1 - (i - 1) / NumCol;
      var col = (i - 1) % NumCol + FirstNumCols;

      Rect newRect = new Rect(col * (x + Spacing.x), row * (y + Spacing.y), x, y);
      this.GraphList[i].gameObject.SetPositionInFixedParent(newRect);
      this.GraphList[i].UpdateContents(newRect);
    }
  }

  #endregion
}
