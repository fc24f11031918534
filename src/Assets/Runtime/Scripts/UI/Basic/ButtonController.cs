/*
 * Runs a Unity UI button that builds its own background image, centered label and transparent hit
 * area in Awake, then fades the background between four visual states. The pointer handlers record
 * whether the pointer is over the button and call TransitionState. TransitionState records a
 * target state and start time, and Update lerps the image color toward that target each frame for
 * TransitionTime seconds. SetStatus turns the button on or off. While it is off, pointer presses
 * and hovers cause no state changes and the entered, exited and clicked events are not raised. The
 * color and image setters use ButtonImage, so they need Awake to have run first.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    internal class ButtonController : ExtendedBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public const float _StandardButtonHeight = 32f;

        public Color ColorNormal { get; private set; }
        public Color ColorHighlighted { get; private set; }
        public Color ColorPressed { get; private set; }
        public Color ColorDisabled { get; private set; }

        /// <summary>
        /// CurrentState is the state a fade starts from and TargetState is the state it ends at.
        /// The two are equal whenever no fade is running.
        /// </summary>
        private ButtonState CurrentState;
        private ButtonState TargetState;
        private float TransitionStartTime;
        /// <summary>
        /// Length of a color fade in seconds. Update divides by it, so it must stay positive.
        /// </summary>
        private float TransitionTime = 0.1f;
        /// <summary>
        /// Tracked apart from IsEnabled so that re-enabling the button, or releasing the mouse, can
        /// choose Highlighted over Normal.
        /// </summary>
        private bool IsMouseOverButton;
        private bool IsEnabled;

        private Image ButtonImage;
        private Text ButtonText;
        private GameObject Contents;

        private TooltipController TooltipController;
        private LazyText Tooltip;

        public event ClickedEventHandler Clicked;
        public event PointerEnteredHandler PointerEntered;
        public event PointerEnteredHandler PointerExited;

        public delegate void ClickedEventHandler(object sender, PointerEventData eventData);
        public delegate void PointerEnteredHandler(object sender, PointerEventData eventData);
        public delegate void PointerExitedHandler(object sender, PointerEventData eventData);

        private void Awake()
        {
            name = "Button";

            // Ensures the object has a RectTransform, so the children stretched below have a rect
            // to fill.
            if(gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            ColorNormal = UIFactory._ButtonColorNormal;
            ColorHighlighted = UIFactory._ButtonColorHighlighted;
            ColorPressed = UIFactory._ButtonColorPressed;
            ColorDisabled = UIFactory._ButtonColorDisabled;

            ButtonImage = gameObject.AddComponent<Image>();
            ButtonImage.SetConcise(UIFactory._ButtonColorNormal, UIFactory._ButtonSprite, null, Image.Type.Sliced);

            // The label is a child stretched over the whole button. ReplaceContents may later
            // destroy it, which is why later code null-checks ButtonText.
            ButtonText = UIFactory.CreateWithComponent<Text>(gameObject);
            ButtonText.SetConcise(null, UIFactory._StandardFont, 14, TextAnchor.MiddleCenter, HorizontalWrapMode.Wrap, VerticalWrapMode.Truncate);
            UIFactory.SetCustomStretch(ButtonText.gameObject, 0, 0, 1, 1);

            // A fully transparent Image over the whole button gives it a raycast target. Pointer
            // events on that child bubble up to this component's handlers.
            GameObject TargetForMouseActions = UIFactory.CreateEmpty("Clickable Area", gameObject);
            TargetForMouseActions.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            UIFactory.SetCustomStretch(TargetForMouseActions, 0, 0, 1, 1);

            IsEnabled = true;
            // The button starts with no fade running.
            CurrentState = TargetState = ButtonState.Normal;
        }

        private void Update()
        {
            if (CurrentState != TargetState)
            {
                Color oldColor = MapStateToColor(CurrentState);
                Color newColor = MapStateToColor(TargetState);

                // Example: with TransitionTime 0.1, a frame 0.05 s after TransitionStartTime gives
                // 0.5, so the color is halfway. Color.Lerp clamps values above 1 to the target
                // color, and the fade then ends by copying TargetState.
                float transition = (Time.time - TransitionStartTime) / TransitionTime;
                ButtonImage.color = Color.Lerp(oldColor, newColor, transition);

                if (transition >= 1f)
                {
                    CurrentState = TargetState;
                }
            }

            // The label follows CurrentState, not TargetState, so the text turns grey only after a
            // fade into Disabled has finished. It is reapplied every frame.
            if (CurrentState == ButtonState.Disabled)
            {
                if (ButtonText != null)
                {
                    ButtonText.color = new Color(0.75f, 0.75f, 0.75f);
                }
            }
            else if (ButtonText != null)
            {
                ButtonText.color = Color.white;
            }
        }

        private void OnDisable()
        {
            // Deactivation is treated like the pointer leaving, with null event data. This clears
            // the hover flag, fades to Normal if enabled, raises PointerExited with null and hides
            // the tooltip.
            OnPointerExit(null);
        }

        private void OnDestroy()
        {
        }

        public void SetStatus(bool isEnabled)
        {
            IsEnabled = isEnabled;

            if (IsEnabled)
            {
                // On re-enabling, the button returns to Highlighted if the pointer is still over
                // it.
                TransitionState(IsMouseOverButton ? ButtonState.Highlighted : ButtonState.Normal);
            }
            else
            {
                TransitionState(ButtonState.Disabled);
            }
        }

        public void ClearImage()
        {
            ButtonImage.sprite = null;
        }

        public void SetImage(Sprite sprite)
        {
            ButtonImage.sprite = sprite;
            // Applies the current state's color at once. During a fade this shows the fade's start
            // color until Update resumes the lerp.
            ButtonImage.color = MapStateToColor(CurrentState);
        }

        public void SetImage(IImage image)
        {
            SetImage(MainManager.ResourceManager.GetImage(image.ID));
            Color imageColor = image.Color.ToColor();
            // Derives the other tints from the image's color: highlighted is 1.2×, pressed 0.9×
            // and disabled 0.6× the normal color. For example, a channel of 0.5 becomes 0.6, 0.45
            // and 0.3. Multiplying a Color scales alpha too.
            SetColors(imageColor, imageColor * 1.2f, imageColor * 0.9f, imageColor * 0.6f);
        }

        public void SetColors(Color normal, Color highlighted, Color pressed, Color disabled)
        {
            ColorNormal = normal;
            ColorHighlighted = highlighted;
            ColorPressed = pressed;
            ColorDisabled = disabled;

            // Recolors at once only when no fade is running. Mid-fade, Update picks up the new
            // colors on the next frame.
            if(CurrentState == TargetState)
            {
                ButtonImage.color = MapStateToColor(TargetState);
            }
        }

        public void SetText(string text)
        {
            if(ButtonText != null)
            {
                ButtonText.text = text;
            }
        }

        /// <summary>
        /// The first call destroys the default label. Later calls destroy the contents supplied
        /// previously. The new object is reparented and stretched to fill the button.
        /// </summary>
        public void ReplaceContents(GameObject contents)
        {
            if(ButtonText != null)
            {
                GameObject.Destroy(ButtonText.gameObject);
                ButtonText = null;
            }
            else
            {
                GameObject.Destroy(Contents);
            }

            Contents = contents;
            Contents.SetParent(gameObject);
            UIFactory.SetCustomStretch(Contents, 0, 0, 1, 1);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            IsMouseOverButton = true;

            // A disabled button still records hovering and shows its tooltip, but it neither
            // highlights nor raises PointerEntered.
            if (IsEnabled)
            {
                TransitionState(ButtonState.Highlighted);

                if (PointerEntered != null)
                {
                    PointerEntered.Invoke(this, eventData);
                }
            }

            if(TooltipController != null)
            {
                TooltipController.Show(Tooltip, false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            IsMouseOverButton = false;

            if (IsEnabled)
            {
                TransitionState(ButtonState.Normal);

                if (PointerExited != null)
                {
                    PointerExited.Invoke(this, eventData);
                }
            }

            if (TooltipController != null)
            {
                TooltipController.Hide();
            }
        }

        public void SetTooltip(TooltipController tooltipController, LazyText tooltip = null)
        {
            TooltipController = tooltipController;
            Tooltip = tooltip;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Only the left mouse button puts the button into Pressed.
            if (IsEnabled && eventData.button == PointerEventData.InputButton.Left)
            {
                TransitionState(ButtonState.Pressed);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (IsEnabled && eventData.button == PointerEventData.InputButton.Left)
            {
                // Releasing after dragging off the button returns it to Normal instead of
                // Highlighted.
                TransitionState(IsMouseOverButton ? ButtonState.Highlighted : ButtonState.Normal);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The click sound plays only when Clicked has at least one subscriber.
            if (IsEnabled && Clicked != null && eventData.button == PointerEventData.InputButton.Left)
            {
                MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
                Clicked.Invoke(this, eventData);
            }
        }

        public void ClearEventSubscribers()
        {
            Clicked = null;
            PointerEntered = null;
            PointerExited = null;
        }

        private void TransitionState(ButtonState targetState)
        {
            // Any fade in progress is cut short: the image jumps to the old target's color, which
            // becomes the start of the new fade. For example, pressing during a Normal→Highlighted
            // fade snaps to ColorHighlighted, then fades to ColorPressed.
            CurrentState = TargetState;
            ButtonImage.color = MapStateToColor(CurrentState);
            TargetState = targetState;
            TransitionStartTime = Time.time;
        }

        private Color MapStateToColor(ButtonState state)
        {
            switch (state)
            {
                case ButtonState.Normal:
                    return ColorNormal;
                case ButtonState.Highlighted:
                    return ColorHighlighted;
                case ButtonState.Pressed:
                    return ColorPressed;
                case ButtonState.Disabled:
                    return ColorDisabled;
                default:
                    // Grey is returned for any value outside the four declared states.
                    return new Color(0.5f, 0.5f, 0.5f);
            }
        }

        private enum ButtonState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }
    }
