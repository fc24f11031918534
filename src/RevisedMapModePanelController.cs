/*
 * Builds a compact grid of map-mode icon buttons, four rows high with as many columns as needed,
 * filled column by column. InitializeRevisedMapModePanelController creates the buttons, sizes the
 * panel and selects the first mode. Clicks switch the mode only while the game is static, and they
 * also advance a tutorial counter. The selected button is marked by its back colour.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Map;
using UnityEngine;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.UI;

// ReSharper disable RedundantNameQualifier
// ReSharper disable once CheckNamespace

internal class RevisedMapModePanelController : ExtendedBehaviour
{
  #region Constants

  private static readonly ILog Log = LogManager.GetLogger(typeof(MapModePanelController));

  private static readonly Vector2 IconSize = new Vector2(23.5f, 23.5f);

  /// <summary>
  /// Four icons of 23.5 plus three 2-pixel gaps come to exactly 100.
  /// </summary>
  private const float Height = 100;
  private const int NumRows = 4;
  private const float Spacing = 2;

  #endregion

  #region Instance fields

  private GameManager GameManager;

  private List<MapModeMarker> MapModeMarkerList = new System.Collections.Generic.List<MapModeMarker>();

  private MapModeMarker CurrentlySelectedMarker;

  private TooltipController TooltipController;

  #endregion

  #region Constructors and destructors

  #endregion

  #region Properties

  /// <summary>
  /// Set during initialization; it is zero before then.
  /// </summary>
  public Vector2 Size { get; private set; }

  #endregion

  #region Methods

  private void Awake()
  {
    this.name = "Map Mode Panel (Uninitialized)";
    
    this.TooltipController = this.gameObject.AddComponent<TooltipController>();
  }

  public void InitializeRevisedMapModePanelController(GameManager gameManager)
  {
    this.GameManager = gameManager;

    this.TooltipController.InitializeTooltipController(this.GameManager);

    IList<MapModeView> l = gameManager.Game.MapModes.ToList();

    // Rounds up: 10 modes give 2 + 1 = 3 columns, so the width is 3 * 23.5 + 2 * 2 = 74.5.
    var numCols = l.Count / NumRows + (l.Count % NumRows == 0 ? 0 : 1);

    // Size panel

    this.Size = new Vector2(numCols * IconSize.x + (numCols - 1) * Spacing, Height);
    this.gameObject.SetSize(this.Size);

    for (var ii = 0; ii < l.Count; ii++)
    {
      var i = ii % NumRows;
      var j = ii / NumRows;

      var marker = new MapModeMarker();
      this.MapModeMarkerList.Add(marker);

      this.MapModeMarkerList[ii].MapMode = l[ii];

      var button = this.gameObject.CreateWithComponent<IconStyledButtonController>();
      // Filled column by column. For example, mode 5 has i = 1 and j = 1 and is placed at (25.5,
      // 51); row 0 gets the largest y.
      button.gameObject.SetPositionInFixedParent(new Rect(j * (IconSize.x + Spacing), (NumRows - i - 1) * (IconSize.y + Spacing), IconSize.x, IconSize.y));
      this.TooltipController.SetTooltipText(button.gameObject, l[ii].Icon.SubText);
      button.Icon.sprite = MainManager.ResourceManager.GetImage(l[ii].Icon.Image.ID);

      button.Clicked += this.MapModeButton_Clicked;

      this.MapModeMarkerList[ii].Button = button;
    }

    this.CurrentlySelectedMarker = this.MapModeMarkerList[0];
    // At least one map mode is needed here. The first mode is assigned without calling UpdateMap.
    this.GameManager.MapManager.MapMode = l[0];
    this.CurrentlySelectedMarker.Button.BackColor = ColorLibrary.Seperator.ToColor().SetAlpha(0.5f);

    this.name = "Map Mode Panel";
  }

  public void SwitchToDefaultMapMode()
  {
    this.SwitchToMapMode(this.MapModeMarkerList[0]);
  }

  private void MapModeButton_Clicked(object sender, PointerEventData eventData)
  {
    // Clicks are ignored unless the game reports IsStatic.
    if (!this.GameManager.Game.IsStatic)
    {
      return;
    }

    var button = (IconStyledButtonController)sender;
    var which = this.MapModeMarkerList.First(m => m.Button == button);
    this.SwitchToMapMode(which);

    // Every accepted click bumps this counter, including one that re-selects the current mode.
    this.GameManager.Game.TutorialStateManager.Increment(TutorialCounter.RevisedTut_SwitchToExpansionMapMode);
  }

  private void SwitchToMapMode(MapModeMarker marker)
  {
    Log.Info("Switching to map mode - " + marker.MapMode.Icon.Text + " (was " + this.CurrentlySelectedMarker.MapMode.Icon.Text + ")");
    // Resetting the old marker first means that choosing the current mode again leaves it
    // highlighted.
    this.CurrentlySelectedMarker.Button.BackColor = new Color(0, 0, 0, 0.5f);
    this.CurrentlySelectedMarker = marker;
    this.CurrentlySelectedMarker.Button.BackColor = ColorLibrary.Seperator.ToColor().SetAlpha(0.5f);

    // Update everything with respect to map change

    this.GameManager.MapManager.MapMode = this.CurrentlySelectedMarker.MapMode;
    this.GameManager.MapManager.UpdateMap();
  }

  #endregion

  #region Serialization helper classes

  /// <summary>
  /// Pairs a map mode with its button so that a click can be traced back to its mode.
  /// </summary>
  private class MapModeMarker
  {
    #region Instance fields

    public MapModeView MapMode;
    public IconStyledButtonController Button;
    #endregion

    #region Constructors and destructors

    #endregion
  }

  #endregion

}
