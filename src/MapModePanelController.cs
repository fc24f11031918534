/*
 * Builds a panel of map-mode buttons in a grid five columns wide, one icon button per map mode,
 * under a "Map Modes" label with tooltips. InitializeMapModePanelController runs once after Awake:
 * it sizes and places the panel, creates the buttons and selects the first mode. A button click or
 * SwitchToDefaultMapMode moves the white border to that mode, sets the mode on the map manager and
 * calls UpdateMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Map;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.UI;

// ReSharper disable RedundantNameQualifier
// ReSharper disable once CheckNamespace

internal class MapModePanelController : ExtendedBehaviour
{
  #region Constants

  /// <summary>
  /// Places the panel 16 pixels past the right edge of the top-left panel.
  /// </summary>
  public static readonly Vector2 PosFromTopLeft = new Vector2(TopLeftPanelController.PanelSize.x + 16, 0);

  private static readonly ILog Log = LogManager.GetLogger(typeof(MapModePanelController));

  private const int NumCols = 5;

  /// <summary>
  /// The label row height comes from the button font's minimum pixel height, so it follows the font
  /// settings.
  /// </summary>
  private static readonly float LabelHeight = TextRenderer.FontConfigMap[TextType.Button].MinimumPixelHeight;

  private static readonly Vector2 IconSize = new Vector2(24, 24);

  private const float Margin = 4;

  private const float Spacing = 2;

  #endregion

  #region Instance fields

  private GameManager GameManager;

  /// <summary>
  /// Guards initialization so it runs once; repeat calls return before touching anything.
  /// </summary>
  private bool IsInitialized;

  private List<MapModeMarker> MapModeMarkerList = new System.Collections.Generic.List<MapModeMarker>();

  private MapModeMarker CurrentlySelectedMarker;

  private TooltipController TooltipController;

  private TextRenderer Label;
  
  #endregion

  #region Constructors and destructors

  #endregion

  #region Methods

  private void Awake()
  {
    // The suffix is dropped at the end of InitializeMapModePanelController.
    this.name = "Map Mode Panel (Uninitialized)";

    UIFactory.AddGeneralBackground(this.gameObject);

    this.Label = TextRenderer.CreateWithinContainer(this.gameObject);

    this.TooltipController = this.gameObject.AddComponent<TooltipController>();
  }

  public void InitializeMapModePanelController(GameManager gameManager)
  {
    if (this.IsInitialized) return;
    this.GameManager = gameManager;

    this.TooltipController.InitializeTooltipController(this.GameManager);

    this.Label.InitializeTextRenderer(this.GameManager, TextType.Button, TextAlignmentOptions.Center, LazyText.Get("Map Modes"), TextLinkMode.Inactive);
    this.TooltipController.SetTooltipText(this.Label.ContainerObject, LazyText.Get("You can toggle between different versions of the map that present visualizations of information about the galaxy.  Mouse-over each map-mode to get more details about it."));

    IList<MapModeView> l = gameManager.Game.MapModes.ToList();

    // Rounds up: 7 modes give 7/5 = 1 plus min(1, 2) = 1, so 2 rows, while 10 modes give exactly 2
    // rows.
    var numRows = l.Count / NumCols + Math.Min(1, l.Count % NumCols);

    // Size panel

    this.gameObject.SetSize(new Vector2(NumCols * IconSize.x + Margin * 2, numRows * IconSize.y + LabelHeight + Margin * 2 + Spacing));
    if (Settings.UIType == Settings.UITypeSetting.Prototype)
    {
      this.gameObject.SetPositionFromTopLeft(416.0f, PosFromTopLeft.y);
    }
    else
    {
      this.gameObject.SetPositionFromTopLeft(PosFromTopLeft.x, PosFromTopLeft.y);
    }

    // Label

    this.Label.ContainerObject.SetPositionInFixedParent(new Rect(Margin, numRows * IconSize.y + Margin + Spacing, NumCols * IconSize.x, LabelHeight));

    for (var i = 0; i < l.Count; i++)
    {
      var marker = new MapModeMarker();
      this.MapModeMarkerList.Add(marker);

      this.MapModeMarkerList[i].MapMode = l[i];

      var button = this.gameObject.CreateWithComponent<ButtonController>();
      // Modes fill each row left to right, and the first row gets the largest y, next to the
      // label. Example with 7 modes and 2 rows: index 6 is column 1, row 0, placed at (28, 4).
      button.gameObject.SetPositionInFixedParent(new Rect(i % NumCols * IconSize.x + Margin, (numRows - i / NumCols - 1) * IconSize.y + Margin, IconSize.x, IconSize.y));
      this.TooltipController.SetTooltipText(button.gameObject, l[i].Icon.SubText);
      button.SetImage(MainManager.ResourceManager.GetImage(l[i].Icon.Image.ID));
      button.SetColors(new Color(0.8f, 0.8f, 0.8f), Color.white, new Color(0.8f, 0.8f, 0.8f), new Color(0.8f, 0.8f, 0.8f));

      button.Clicked += this.MapModeButton_Clicked;

      this.MapModeMarkerList[i].Button = button;
      
      this.MapModeMarkerList[i].BorderObject = UIFactory.CreateEmpty(button.gameObject);
      this.MapModeMarkerList[i].BorderObject.SetCustomStretch(0, 0, 1, 1);
      // The border covers the whole button and is shown only on the selected marker.
      this.MapModeMarkerList[i].BorderObject.AddBorder(false, Color.white);
      this.MapModeMarkerList[i].BorderObject.SetActive(false);
    }

    // At least one map mode is needed here. The first mode is assigned without calling UpdateMap,
    // unlike SwitchToMapMode.
    this.CurrentlySelectedMarker = this.MapModeMarkerList[0];
    this.CurrentlySelectedMarker.BorderObject.SetActive(true);
    this.GameManager.MapManager.MapMode = l[0];

    this.name = "Map Mode Panel";

    this.IsInitialized = true;
  }

  public void SwitchToDefaultMapMode()
  {
    this.SwitchToMapMode(this.MapModeMarkerList[0]);
  }

  private void MapModeButton_Clicked(object sender, PointerEventData eventData)
  {
    var button = (ButtonController)sender;
    // Matches the sender against the stored buttons; First throws if the sender is not one of
    // them.
    var which = this.MapModeMarkerList.First(m => m.Button == button);
    this.SwitchToMapMode(which);
  }

  private void SwitchToMapMode(MapModeMarker marker)
  {
    Log.Info("Switching to map mode - " + marker.MapMode.Icon.Text + " (was " + this.CurrentlySelectedMarker.MapMode.Icon.Text + ")");
    // The old border is hidden before the new one is shown, so re-selecting the current mode keeps
    // its border on.
    this.CurrentlySelectedMarker.BorderObject.SetActive(false);
    marker.BorderObject.SetActive(true);
    this.CurrentlySelectedMarker = marker;

    // Update everything with respect to map change

    this.GameManager.MapManager.MapMode = this.CurrentlySelectedMarker.MapMode;
    this.GameManager.MapManager.UpdateMap();
  }

  #endregion

  #region Serialization helper classes

  /// <summary>
  /// Ties one map mode to its button and to the border that marks it as selected.
  /// </summary>
  private class MapModeMarker
  {
    #region Instance fields
    
    public MapModeView MapMode;
    public ButtonController Button;
    public GameObject BorderObject;

    #endregion

    #region Constructors and destructors

    #endregion
  }

  #endregion

}
