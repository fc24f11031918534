/*
 * Base component that registers with GameManager for galaxy-updated notifications, which call
 * UpdateContents, while the object is active, and also while it is inactive if that was requested.
 * Nothing is registered until Initialize supplies a manager. After that, OnEnable, OnDisable and
 * OnDestroy keep the registration in step with the object's state. The IsSubscribed flag makes
 * repeated subscribe or unsubscribe calls do nothing.
 */
using Telmetra.StarDynasties.Engine;
using UnityEngine;

internal class GalaxyUpdateLinkedBehaviour : ExtendedBehaviour, IContentUpdater {
    private bool IsSubscribed = false;
    public bool AllowInactiveUpdate { get; private set; }
    protected GameManager GameManager { get; private set; }

    public void InitializeGalaxyUpdateLinkedBehaviour(GameManager gameManager, bool allowInactiveUpdate = false) {
        AllowInactiveUpdate = allowInactiveUpdate;

        // Removes any registration held with a previous manager before switching to the new one.
        UnsubscribeFromGalaxyUpdate();

        GameManager = gameManager;

        // OnEnable may already have run while there was no manager, so subscribe here.
        if (gameObject.activeInHierarchy || AllowInactiveUpdate)
            SubscribeToGalaxyUpdate();
    }

    private void OnEnable() {
        SubscribeToGalaxyUpdate();
    }

    private void OnDisable() {
        if (!AllowInactiveUpdate)
            UnsubscribeFromGalaxyUpdate();
    }

    protected virtual void OnDestroy() {
        UnsubscribeFromGalaxyUpdate();
        GameManager = null;
    }

    public virtual void UpdateContents() {
    }

    protected void SubscribeToGalaxyUpdate() {
        if (GameManager != null && IsSubscribed == false) {
            GameManager.SubscribeToGalaxyUpdated(this);
            IsSubscribed = true;
        }
    }

    protected void UnsubscribeFromGalaxyUpdate() {
        if (GameManager != null && IsSubscribed == true) {
            GameManager.UnsubscribeFromGalaxyUpdated(this);
            IsSubscribed = false;
        }
    }
}
