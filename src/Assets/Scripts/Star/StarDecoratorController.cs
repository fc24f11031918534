/*
 * Keeps a screen-space label under one star: the system name, a row of map-mode symbols, an
 * optional map-mode text line, and a background panel sized to hold them. UpdateContents, called
 * from InitializeStarDecoratorController, picks the label font size and colour, rebuilds the
 * symbol list, reuses or creates symbol objects and fetches the map-mode text. Update then runs
 * every frame. It fades the label by camera distance, places it below the star using the
 * StarController's current radius, and resizes the panel. Symbol clicks and hovers are matched
 * back to their Symbol by index in the pooled object list.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class StarDecoratorController : MapUpdateLinkedBehaviour
{
    [Header("References")]
    [Tooltip("Reference to the game object containing the text component for the star name")]
    public GameObject StarNameLabelGameObject;

    [Tooltip("Reference to the game object containing the background panel of the star decorator")]
    public GameObject BackgroundPanelGameObject;

    [Tooltip("Reference to the game object that will be populated with the symbol collection for this star")]
    public GameObject SymbolCollectionGameObject;

    [Tooltip("Reference to the prefab that will be instantiated for each symbol for this star")]
    public GameObject SymbolPrefab;

    [Header("Parameters")]
    [Tooltip("Distance from camera when the decorator for non-colonized stars will start to fade in")]
    public float FadeInDistanceNonColonized;

    [Tooltip("Distance from camera when the decorator for colonized stars will start to fade in")]
    public float FadeInDistanceColonized;

    [Tooltip("The distance over which the label will fade in/out")]
    public float FadeInOutOverDistance;

    [Tooltip("Number of pixels by which the label of a star will be offset from the base of the star")]
    public float StarLabelOffsetInPixels;

    [Tooltip("Label font size for non-colonized stars")]
    public float EmptyStarLabelFontSize;

    [Tooltip("Label font size for colonized stars")]
    public float ColonizedStarLabelFontSize;

    [Tooltip("Flag size for colonized stars")]
    public float ColonizedFlagSize;

    [Tooltip("Label font size for stars that are the capital systems of their faction (or independent systems)")]
    public float CapitalStarLabelFontSize;

    [Tooltip("Flag size for stars that are the capital systems of their faction (or independent systems)")]
    public float CapitalFlagSize;

    /// <summary>
    /// Added on each side of the name text, so the panel is at least the text width plus twice this
    /// value.
    /// </summary>
    [Tooltip("The number of pixels by which the background panel will be larger than the label in every direction")]
    public float BackgroundPanelPaddingPixels;

    private bool IsInitialized = false;

    private MapManager MapManager;

    private StarController StarController;

    /// <summary>
    /// Pool of symbol objects that grows as needed and never shrinks. Entries past the current
    /// symbol count stay inactive for reuse, so index i matches SymbolList[i] only below
    /// SymbolList.Count.
    /// </summary>
    private List<GameObject> SymbolGOList = new List<GameObject>();

    /// <summary>
    /// SymbolList and MapModeText are assigned only in UpdateContents when the star is visible.
    /// Update reads both, so it depends on that call having run before the object's first active
    /// frame.
    /// </summary>
    private List<Symbol> SymbolList;

    private LazyText MapModeText;

    private StarSystemView StarSystem;

    /// <summary>
    /// Set in UpdateContents and read by the per-frame fade, so a change in colonization shows only
    /// after the next UpdateContents.
    /// </summary>
    private bool StarSystemIsColonized;

    private CanvasGroup CanvasGroup
    {
        get
        {
            return gameObject.GetComponent<CanvasGroup>();
        }
    }

    private TextMeshProUGUI TextMesh
    {
        get
        {
            return StarNameLabelGameObject.GetComponent<TextMeshProUGUI>();
        }
    }

    private TextRenderer MapModeTextRenderer;

    private void Awake()
    {
        // Creates the 150 by 48 map-mode text renderer hidden; UpdateContents positions and shows
        // it only when there is map-mode text.
        MapModeTextRenderer = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
        MapModeTextRenderer.gameObject.SetActive(false);
        UIFactory.SetSize(MapModeTextRenderer.gameObject, new Vector2(150, 48));
    }

    /// <summary>
    /// Must run before the decorator's first frame. It names the label object after the system and
    /// fills in the name text, which UpdateContents never changes.
    /// </summary>
    public void InitializeStarDecoratorController(GameManager gameManager, MapManager mapManager, StarSystemView starSystem, StarController starController)
    {
        InitializeMapUpdateLinkedBehaviour(gameManager);
        IsInitialized = true;
        MapManager = mapManager;
        StarSystem = starSystem;
        StarController = starController;
        this.StarNameLabelGameObject.name = StarSystem.GetName(true) + " Label";
        TextMesh.text = StarSystem.GetName(true);
        MapModeTextRenderer.InitializeTextRenderer(GameManager, TextType.MapModeText, TextAlignmentOptions.Top);
        UpdateContents();
    }

    private void Update()
    {
        // Update fade of text
        bool hasMapModeText = !MapModeText.IsEmpty;
        // Map-mode text overrides distance fading: the label stays fully opaque and clickable.
        if (hasMapModeText)
        {
            CanvasGroup.alpha = 1;
            CanvasGroup.blocksRaycasts = true;
        }
        else
        {
            // The camera's z position is mapped onto alpha 0 to 1 across a band from -|fade-in
            // distance| to that value plus |FadeInOutOverDistance|. For a fade-in distance of 100
            // and a span of 20, the band runs from -100 to -80. Colonized and empty stars use
            // separate distances.
            if (!StarSystemIsColonized)
            {
                CanvasGroup.alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z,
                                                            -1 * Math.Abs(FadeInDistanceNonColonized),
                                                            -1 * Math.Abs(FadeInDistanceNonColonized) + Math.Abs(FadeInOutOverDistance),
                                                            0, 1);
            }
            else
            {
                CanvasGroup.alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z,
                                                            -1 * Math.Abs(FadeInDistanceColonized),
                                                            -1 * Math.Abs(FadeInDistanceColonized) + Math.Abs(FadeInOutOverDistance),
                                                            0, 1);
            }
            // A fully transparent label stops blocking raycasts, so it does not catch clicks meant
            // for the map beneath it.
            if (CanvasGroup.alpha == 0)
            {
                CanvasGroup.blocksRaycasts = false;
            }
            else
            {
                CanvasGroup.blocksRaycasts = true;
            }
        }

        // Update position
        GetComponent<RectTransform>().anchoredPosition = RectTransformUtility.WorldToScreenPoint(MapManager.Camera, StarSystem.GetPosition() + new Vector3(0f, -StarController.Radius, 0f)) / MainManager.UIScaleManager.ScaleMultiplier
                                                        - new Vector2(0, StarNameLabelGameObject.GetComponent<RectTransform>().rect.height / 2 + StarLabelOffsetInPixels);
        
        // Update size of background panel
        float backgroundWidth = (TextMesh.bounds.extents.x + BackgroundPanelPaddingPixels) * 2;
        // Width starts as the text width plus padding on both sides, since extents are half sizes;
        // height starts at the label height.
        float backgroundHeight = StarNameLabelGameObject.GetComponent<RectTransform>().rect.height;
        // The symbol row is as wide as the symbol count times one prefab width, for example 4
        // symbols of 32 pixels need 128, and the panel takes whichever width is larger.
        if (SymbolList.Count > 0)
        {
            backgroundWidth = Math.Max(
                backgroundWidth,
                SymbolList.Count * SymbolPrefab.GetComponent<RectTransform>().rect.width);
            backgroundHeight += SymbolCollectionGameObject.GetComponent<RectTransform>().rect.height;
        }
        if (hasMapModeText)
        {
            backgroundWidth = Math.Max(backgroundWidth,
                (MapModeTextRenderer.bounds.extents.x + BackgroundPanelPaddingPixels) * 2);
            // The map-mode text adds its full height plus a 12 pixel gap.
            backgroundHeight += MapModeTextRenderer.bounds.extents.y * 2 + 12;
        }
        BackgroundPanelGameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, backgroundWidth);
        BackgroundPanelGameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, backgroundHeight);
    }

    public override void UpdateContents()
    {
        StarSystemIsColonized = StarSystem.IsColonized;
        bool isVisible = StarSystem.IsVisible || MapManager.ShowNonVisible;
        gameObject.SetActive(isVisible);
        if (isVisible)
        {
            BackgroundPanelGameObject.SetActive(true);
            TextMesh.alignment = TextAlignmentOptions.Center;
            // Label size and colour go by rank. A capital with a visible faction uses the capital
            // size and the brightened flag colour. Other colonized systems show grey when their
            // faction is missing or hidden. Empty systems show white unless FactionEvenIfEmpty is
            // visible.
            if (StarSystem.IsCapitalSystem && StarSystem.Faction.IsVisible)
            {
                TextMesh.fontSize = this.CapitalStarLabelFontSize;
                TextMesh.color = StarSystem.Faction.Flag.GetPrimaryColor().Brighten(0.5f);
            }
            else if (StarSystem.IsColonized)
            {
                TextMesh.fontSize = this.ColonizedStarLabelFontSize;
                TextMesh.color = StarSystem.Faction == null || !StarSystem.Faction.IsVisible ? new Color(0.5f, 0.5f, 0.5f) : StarSystem.Faction.Flag.GetPrimaryColor().Brighten(0.5f);
            }
            else
            {
                TextMesh.fontSize = this.EmptyStarLabelFontSize;
                TextMesh.color = StarSystem.FactionEvenIfEmpty == null || !StarSystem.FactionEvenIfEmpty.IsVisible ? Color.white : this.StarSystem.FactionEvenIfEmpty.Flag.GetPrimaryColor().Brighten(0.5f);
            }
            
            // Update symbols
            SymbolList = new List<Symbol>();
            // Each icon the current map mode returns for this system and
            // EntityViewManager.LeftEntity becomes a Symbol snapshot of its sprite, text, colour,
            // optional tooltip and click target.
            foreach (ITextElement element in GameManager.MapManager.MapMode.GetIcons(StarSystem, GameManager.EntityViewManager.LeftEntity))
            {
                SymbolList.Add(new Symbol(MainManager.ResourceManager.GetImage(element.Image.ID), element.Text, element.Image.Color.ToColor(), element.SubText == null ? null : element.SubText.ToString(), element.ContextObject));
            }

            for (int i = 0; i < SymbolList.Count; i++)
            {
                GameObject symbolGO;
                if (SymbolGOList.Count <= i)
                {
                    // Objects created beyond the pool get a tooltip and pointer handlers only
                    // once. The handlers pass the sender back so Clicked and PointerEntered look
                    // up its current index, which keeps them valid after the list is rebuilt.
                    symbolGO = Instantiate(SymbolPrefab);
                    symbolGO.transform.SetParent(SymbolCollectionGameObject.transform);
                    symbolGO.transform.localScale = new Vector3(1f, 1f, 1f);
                    var tooltipController = symbolGO.AddComponent<TooltipController>();
                    tooltipController.InitializeTooltipController(GameManager);
                    symbolGO.AddComponent<PointerEnterHandler>().PointerEntered += (o, e) => PointerEntered((GameObject)o);
                    symbolGO.AddComponent<PointerClickHandler>().PointerClicked += (o, e) => Clicked((GameObject)o, e);
                    symbolGO.AddComponent<PointerExitHandler>().PointerExited += (o, e) => tooltipController.Hide();
                    SymbolGOList.Add(symbolGO);
                }
                else
                {
                    symbolGO = SymbolGOList[i];
                    symbolGO.SetActive(true);
                }
                symbolGO.name = SymbolList[i].GameObjectName;
                symbolGO.GetComponent<Image>().sprite = SymbolList[i].Sprite;
                symbolGO.GetComponent<Image>().color = SymbolList[i].Color;
                // Symbols are centred under the label at x = (i - n/2 + 0.5) × width, so three
                // 32-pixel symbols sit at -32, 0 and 32. The y value puts the row directly below
                // the name label.
                symbolGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                    (i - SymbolList.Count / 2f + 0.5f) * symbolGO.GetComponent<RectTransform>().rect.width,
                    -symbolGO.GetComponent<RectTransform>().rect.height / 2
                        - StarNameLabelGameObject.GetComponent<RectTransform>().rect.height / 2);
            }

            // Surplus pooled symbols are hidden rather than destroyed.
            for (int i = SymbolList.Count; i < SymbolGOList.Count; i++)
            {
                SymbolGOList[i].SetActive(false);
            }

            // Update MapMode text
            MapModeText = MapManager.MapMode.GetText(StarSystem, GameManager.EntityViewManager.LeftEntity);
            if (MapModeText.IsEmpty)
            {
                MapModeTextRenderer.gameObject.SetActive(false);
            }
            else
            {
                // The map-mode text sits 40 pixels below the top when the symbol row is present
                // and 16 pixels below it otherwise.
                if (SymbolList.Count > 0)
                {
                    UIFactory.SetPositionFromTopMiddle(MapModeTextRenderer.gameObject, 0, -40);
                }
                else
                {
                    UIFactory.SetPositionFromTopMiddle(MapModeTextRenderer.gameObject, 0, -16);
                }
                MapModeTextRenderer.gameObject.SetActive(true);
                MapModeTextRenderer.SetText(MapModeText);
            }
        }
        else
        {
            BackgroundPanelGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the clicked object to its index in the pool; the count check skips pooled objects that
    /// have no current Symbol.
    /// </summary>
    void Clicked(GameObject symbolGO, PointerEventData e)
    {
        for (int i = 0; i < SymbolGOList.Count; i++)
        {
            if (SymbolGOList[i] == symbolGO)
            {
                if (SymbolList.Count > i)
                {
                    GameManager.EntityViewManager.HandleClick(SymbolList[i].ContextObject, e);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows a tooltip only for symbols with non-empty tooltip text; the exit handler added at
    /// creation hides it.
    /// </summary>
    void PointerEntered(GameObject symbolGO)
    {
        for (int i = 0; i < SymbolGOList.Count; i++)
        {
            if (SymbolGOList[i] == symbolGO && SymbolList.Count > i && !String.IsNullOrEmpty(SymbolList[i].TooltipText))
            {
                var tooltipController = symbolGO.GetComponent<TooltipController>();
                tooltipController.Show(SymbolList[i].TooltipText);
                break;
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of one map-mode icon, rebuilt on every visible UpdateContents.
    /// </summary>
    private class Symbol
    {
        public readonly Sprite Sprite;
        public readonly string GameObjectName;
        public readonly Color Color;
        public readonly string TooltipText;
        public readonly object ContextObject;
        public Symbol(Sprite sprite, string gameObjectName, Color color, string tooltipText, object contextObject)
        {
            Sprite = sprite;
            GameObjectName = gameObjectName;
            Color = color;
            TooltipText = tooltipText;
            ContextObject = contextObject;
        }
    }
}
