/*
 * Base component that holds a GameManager for subclasses and an overridable UpdateContents. It
 * registers for no notifications itself and drops the reference on destroy.
 */
using Telmetra.StarDynasties.Engine;
using UnityEngine;

internal class MapUpdateLinkedBehaviour : ExtendedBehaviour {
    protected GameManager GameManager { get; private set; }

    public void InitializeMapUpdateLinkedBehaviour(GameManager gameManager, bool allowInactiveUpdate = false) {
        GameManager = gameManager;
    }

    protected virtual void OnDestroy() {
        GameManager = null;
    }

    public virtual void UpdateContents() {
    }
}
