/*
 * Shows a faction's name label and emblem over the map, placed at the centroid of the faction's
 * connected core systems and faded by camera distance. InitializeFactionDecoratorController must
 * run first: it stores MapManager and Faction, then calls UpdateContents. UpdateContents sets the
 * text, sizes and colours, computes FactionCentroid, and hides the object when the faction is not
 * visible or owns no systems. Update runs each frame to set the alpha from the camera's z and to
 * project FactionCentroid into screen space.
 */
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

internal class FactionDecoratorController : MapUpdateLinkedBehaviour
{
    [Header("References")]
    [Tooltip("Reference to the game object containing the text component for the faction name")]
    public GameObject FactionNameLabelGameObject;
    [Tooltip("Reference to the game object to be injected with the faction emblem")]
    public GameObject FactionEmblemGameObject;

    [Header("Parameters")]
    [Tooltip("Distance from camera when the decorator will start to fade out")]
    public float FadeOutDistance;
    [Tooltip("The distance over which the label will fade in/out")]
    public float FadeInOutOverDistance;
    [Tooltip("Distance from camera when the decorater will start to fade out if the faction is a vassal")]
    public float FadeOutDistanceVassal;

    public FactionView Faction { get; private set; }
    private GalaxyView Galaxy { get { return GameManager.Game.GalaxyView; } }
    private CanvasGroup CanvasGroup { get { return gameObject.GetComponent<CanvasGroup>(); } }
    private TextMeshProUGUI TextMesh { get { return FactionNameLabelGameObject.GetComponent<TextMeshProUGUI>(); } }

    private MapManager MapManager;

    private Vector3 FactionCentroid;
    private bool IsVassalFaction;

    public FactionDecoratorController InitializeFactionDecoratorController(GameManager gameManager, MapManager mapManager, FactionView faction) {
        InitializeMapUpdateLinkedBehaviour(gameManager, true);
        MapManager = mapManager;
        Faction = faction;
        UpdateContents();
        return this;
    }

    private void Update()
    {
        // The Abs calls make the sign of the inspector values irrelevant. With FadeOutDistance 100
        // and FadeInOutOverDistance 50, camera z of -150 maps to alpha 1, -125 to 0.5 and -100 to
        // 0.
        var alpha = ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, -1f * System.Math.Abs(FadeOutDistance) - System.Math.Abs(FadeInOutOverDistance), -1f * System.Math.Abs(FadeOutDistance), 1f, 0f);
        if (IsVassalFaction)
        {
            // For vassals the second map runs the other way (0 to 1), and taking the minimum of
            // the two limits the label to the range of z where both allow it.
            alpha = System.Math.Min(alpha, ExtraMath.LinearMapClamp(MapManager.Camera.transform.position.z, -1f * System.Math.Abs(FadeOutDistanceVassal) - System.Math.Abs(FadeInOutOverDistance), -1f * System.Math.Abs(FadeOutDistanceVassal), 0f, 1f));
        }
        // The CanvasGroup property calls GetComponent on every access.
        CanvasGroup.alpha = alpha;

        ((RectTransform)transform).anchoredPosition = RectTransformUtility.WorldToScreenPoint(MapManager.Camera, FactionCentroid) / MainManager.UIScaleManager.ScaleMultiplier;
    }
    public override void UpdateContents()
    {
        // A dead faction logs an error and returns, leaving the previous contents and active state
        // as they were.
        if (Faction.IsDead) {
            Debug.LogError("Shouldn't happen");
            return;
        }

        IsVassalFaction = Faction.IsVassalFaction;
        // ShowNonVisible overrides the faction's own visibility.
        var factionVisible = Faction.IsVisible || MapManager.ShowNonVisible;
        if (factionVisible)
        {
            // Populate labels
            name = Faction.GetName(true) + " Decorator";
            TextMesh.text = Faction.GetName(MapManager.ShowNonVisible);
            TextMesh.color = Faction.Flag.GetPrimaryColor(0.75f).Brighten(0.5f);
            TextMesh.alignment = TextAlignmentOptions.Center;

            // Font size and emblem scale come in three tiers: vassal 14 and 0.7, plain faction 20
            // and 1, master 26 and 1.3. A master faction shows its league's name instead of its
            // own.
            if (Faction.IsVassalFaction)
            {
                TextMesh.fontSize = 14f;
                FactionEmblemGameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
            else if (Faction.IsMasterFaction)
            {
                TextMesh.text = Faction.League.Name;
                TextMesh.fontSize = 26f;
                FactionEmblemGameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            }
            else
            {
                TextMesh.fontSize = 20f;
                FactionEmblemGameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            TextMesh.alignment = TextAlignmentOptions.Center;

            // Populate map
            var anchorSystem = Faction.CapitalSystem ?? Faction.Systems.FirstOrDefault();
            if (anchorSystem != null)
            {
                // FactionCentroid is a field kept between calls, so it must be reset before
                // summing.
                FactionCentroid = Vector3.zero;

                var factionSystemSet = new HashSet<StarSystemView> { anchorSystem };
                // The set always holds at least the anchor, so dividing by its Count never divides
                // by zero. Only systems connected to the anchor are counted, so outlying holdings
                // don't pull the label away.
                PopulateCoreClump(anchorSystem, factionSystemSet);

                foreach (var factionSystem in factionSystemSet)
                {
                    FactionCentroid += factionSystem.GetPosition();
                }
                FactionCentroid /= factionSystemSet.Count;
            }
            gameObject.SetActive(anchorSystem != null);

            if (anchorSystem != null)
            {
                FactionEmblemGameObject.GetComponent<UnityEngine.UI.Image>().sprite = Faction.GetEmblem();
                FactionEmblemGameObject.GetComponent<UnityEngine.UI.Image>().color = Faction.Flag.GetPrimaryColor(0.75f).Brighten(0.5f);
            }

            TextMesh.alignment = TextAlignmentOptions.Center;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void PopulateCoreClump(StarSystemView currSystem, HashSet<StarSystemView> clumpSystems)
    {
        // The result is cast to PooledList and disposed by the using block. The cast throws if a
        // different list type is returned.
        using (var nearbySystems = (PooledList<StarSystemView>)currSystem.AppendNearbySystems(null))
        {
            for (var i = 0; i < nearbySystems.Count; i++)
            {
                // HashSet.Add returns false for a system already in the clump. That stops revisits
                // and endless recursion, while recursion depth still grows with the size of the
                // clump.
                if (nearbySystems[i].FactionEvenIfEmpty == Faction && clumpSystems.Add(nearbySystems[i]))
                {
                    PopulateCoreClump(nearbySystems[i], clumpSystems);
                }
            }
        }
    }
}
