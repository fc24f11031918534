/*
 * Input module that stores its instance in Awake so static calls can read its pointer data, such
 * as which objects the pointer currently hovers.
 */
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.EventSystems;

public class ExtendedStandaloneInputModule : StandaloneInputModule {
    private static ExtendedStandaloneInputModule _instance = null;

    public static PointerEventData GetPointerEventData(int pointerId = -1) {
        PointerEventData pointerData;
        // With create true, an unknown pointer id gets a new entry instead of null.
        _instance.GetPointerData(pointerId, out pointerData, true /* create */);
        return pointerData;
    }

    public static bool IsPointerOverGameObject(GameObject gameObject, int pointerID = -1) {
        PointerEventData pointerData = GetPointerEventData(pointerID);
        return pointerData.hovered.Contains(gameObject);
    }

    protected override void Awake() {
        base.Awake();
        _instance = this;
    }
}
