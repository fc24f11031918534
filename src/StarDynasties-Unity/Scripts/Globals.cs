/*
 * Holds prefabs, sprites, colours, a font and sizes as public fields on one MonoBehaviour, set in
 * the Unity inspector and grouped under Header sections. Its only logic is
 * UIPrimaryColorWithAlpha, which combines UIPrimaryColor with UIAlpha through SetAlpha from
 * GeneralExtensions.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
    [Header("Prefabs")]
    [Tooltip("The prefab to show a character card")]
    public GameObject CharacterCardPrefab;
    [Tooltip("The prefab to show a character tooltip")]
    public GameObject CharacterTooltipPrefab;
    [Tooltip("The prefab to show a character detail panel")]
    public GameObject CharacterPanelPrefab;
    [Tooltip("The prefab to show a feeling group in the character detail panel")]
    public GameObject FeelingGroupPrefab;

    [Tooltip("The prefab to show a star tooltip")]
    public GameObject StarTooltipPrefab;
    [Tooltip("The prefab to show a star detail panel")]
    public GameObject StarPanelPrefab;

    [Tooltip("The prefab to show a house tooltip")]
    public GameObject HouseTooltipPrefab;
    [Tooltip("The prefab to show the house detail panel")]
    public GameObject HousePanelPrefab;

    [Tooltip("The prefab to show a faction tooltip")]
    public GameObject FactionTooltipPrefab;
    [Tooltip("The prefab to show the faction detail panel")]
    public GameObject FactionPanelPrefab;

    [Tooltip("The prefab for the update panel")]
    public GameObject UpdatePanelPrefab;

    [Header("UI")]
    [Tooltip("The background to use for general UI panels")]
    public Sprite UIPanelBackground;
    [Tooltip("The background to use for UI entity tooltip panels")]
    public Sprite UIEntityTooltipBackground;
    [Tooltip("The background to use for UI buttons")]
    public Sprite UIButtonBackground;
    [Tooltip("The primary color for the game UI")]
    public Color UIPrimaryColor;
    /// <summary>
    /// UIAlpha is read by UIPrimaryColorWithAlpha and is not clamped there.
    /// </summary>
    [Tooltip("The alpha value for the UI controls")]
    public float UIAlpha;
    [Tooltip("Color for normal text")]
    public Color UINormalTextColor;
    [Tooltip("Color for header text")]
    public Color UIHeaderTextColor;
    [Tooltip("Font for small text")]
    public TMPro.TMP_FontAsset SmallTextFont;
    [Tooltip("Font size for small text")]
    public float FontSize;

    /// <summary>
    /// Computed on every read from the current field values, so inspector edits take effect at
    /// once. UIPrimaryColor's own alpha is replaced; for example, (0.2, 0.4, 0.6, 1) with UIAlpha
    /// 0.8 gives (0.2, 0.4, 0.6, 0.8).
    /// </summary>
    public Color UIPrimaryColorWithAlpha { get { return UIPrimaryColor.SetAlpha(UIAlpha); } }

    /// <summary>
    /// These two colours appear under the Text header in the inspector and, unlike the fields
    /// above, have no Tooltip attribute.
    /// </summary>
    [Header("Text")]
    public Color TextColorNormal;
    public Color TextColorEmbCharacter;
}
