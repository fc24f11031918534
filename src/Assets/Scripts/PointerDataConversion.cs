/// <summary>
/// Converts pointer events between Unity's PointerEventData and the engine's PointerData in either
/// direction, copying only the button and the click count.
/// </summary>
public static class PointerDataConversion {
  public static Telmetra.StarDynasties.Engine.UI.PointerData ToPointerData(this UnityEngine.EventSystems.PointerEventData e) {
    Telmetra.StarDynasties.Engine.UI.PointerData data = new Telmetra.StarDynasties.Engine.UI.PointerData();
    // Only left, middle and right are mapped; any other value leaves data.Button at its
    // PointerData default.
    if (e.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left) {
      data.Button = Telmetra.StarDynasties.Engine.UI.MouseButton.Left;
    } else if (e.button == UnityEngine.EventSystems.PointerEventData.InputButton.Middle) {
      data.Button = Telmetra.StarDynasties.Engine.UI.MouseButton.Middle;
    } else if (e.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right) {
      data.Button = Telmetra.StarDynasties.Engine.UI.MouseButton.Right;
    }
    data.ClickCount = e.clickCount;
    return data;
  }
  public static UnityEngine.EventSystems.PointerEventData ToPointerEventData(this Telmetra.StarDynasties.Engine.UI.PointerData e) {
    // Built without an EventSystem; position, delta and the other fields stay at their defaults,
    // so only button and clickCount carry information.
    UnityEngine.EventSystems.PointerEventData data = new UnityEngine.EventSystems.PointerEventData(null);
    // A MouseButton other than these three leaves button at its constructor default.
    if (e.Button == Telmetra.StarDynasties.Engine.UI.MouseButton.Left) {
      data.button = UnityEngine.EventSystems.PointerEventData.InputButton.Left;
    } else if (e.Button == Telmetra.StarDynasties.Engine.UI.MouseButton.Middle) {
      data.button = UnityEngine.EventSystems.PointerEventData.InputButton.Middle;
    } else if (e.Button == Telmetra.StarDynasties.Engine.UI.MouseButton.Right) {
      data.button = UnityEngine.EventSystems.PointerEventData.InputButton.Right;
    }
    data.clickCount = e.ClickCount;
    return data;
  }
}
