/*
 * Base class for clickable UI elements. It adds a transparent Image as the hit area and turns
 * pointer callbacks into Clicked, PointerEntered and PointerExited events. While the button is
 * disabled, hover tracking goes on but none of the events are raised. Subclasses react to enabling
 * and disabling through the OnButtonEnabled and OnButtonDisabled hooks and to the pointer
 * overrides.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class RevisedButtonControllerBase : ExtendedBehaviour,
        IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {

    private bool _IsButtonEnabled;

    public bool IsButtonEnabled {

        get { return _IsButtonEnabled; }
        // Runs the matching hook on every assignment, including when the value does not change.
        set {

            _IsButtonEnabled = value;
            if ( value ) {
                OnButtonEnabled();
            } else {
                OnButtonDisabled();
            }
        }
    }

    protected Image Image { get; private set; }
    protected bool IsHovered { get; private set; }
    protected bool IsPressed { get; private set; }


    public Color BackColor {
        get { return Image.color; }
        set { Image.color = value; }
    }

    public event PointerEventHandler Clicked;
    public event PointerEventHandler PointerEntered;
    public event PointerEventHandler PointerExited;

    protected virtual void Awake() {

        // For debugging only
        name = "Button";

        // Rect Transform contains the button region
        if (gameObject.GetComponent<RectTransform>() == null) {
            gameObject.AddComponent<RectTransform>();
        }
        // The image is fully transparent by default; it serves as the raycast target for pointer
        // events. Subclasses recolour it through BackColor.
        Image = gameObject.AddComponent<Image>().SetConcise(new Color(0, 0, 0, 0));

        // Sets the field directly, so neither hook runs during Awake.
        _IsButtonEnabled = true;
    }

    protected virtual void OnDisable() {
        // Clears the hover state when the object is disabled, and raises PointerExited with null
        // event data if the button is enabled.
        OnPointerExit(null);
    }

    protected virtual void OnDestroy() {

        Clicked = null;
        PointerEntered = null;
        PointerExited = null;
    }

    public virtual void OnPointerEnter(PointerEventData eventData) {

        // The hover flag is updated even while disabled, so the state stays correct when the
        // button is enabled again.
        IsHovered = true;

        if (IsButtonEnabled && PointerEntered != null) {
            PointerEntered(this, eventData);
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData) {

        IsHovered = false;

        if (IsButtonEnabled && PointerExited != null) {
            PointerExited(this, eventData);
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData) {
    }

    public virtual void OnPointerUp(PointerEventData eventData) {
    }

    /// <summary>
    /// Only left-button clicks on an enabled button play the click sound and raise Clicked. Other
    /// buttons and disabled states do nothing.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) {

        // Left mouse button event?
        if (IsButtonEnabled && eventData.button == PointerEventData.InputButton.Left) {

            MainManager.AudioManager.PlayEffectSeperately("ButtonClick");

            if (Clicked != null)
                Clicked(this, eventData);
        }
    }

    protected virtual void OnButtonEnabled() { }
    protected virtual void OnButtonDisabled() { }
}
