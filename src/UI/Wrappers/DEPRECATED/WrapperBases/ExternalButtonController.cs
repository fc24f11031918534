/*
 * Wraps a TextStyledButtonController behind the external button interface, setting its text, its
 * enabled state and its click forwarding. Clicked is redeclared as a plain event, so clicks come
 * from the inner button rather than from the base class's pointer-handler mapping. ShowEnabled can
 * be called from any thread.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;

internal class ExternalButtonController : ControlController<IButtonSubController>, IButtonController
{
    private TextStyledButtonController Button;

    public ExternalButtonController()
    {
    }

    /// <summary>
    /// Overrides the base accessor-based event, so subscribing here does not attach a
    /// PointerClickHandler.
    /// </summary>
    public override event EventHandler<PointerData> Clicked;

    private void Awake()
    {
        Button = gameObject.AddComponent<TextStyledButtonController>();
        Button.Clicked += Button_Clicked;
    }

    public void InitializeExternalButtonController(GameManager gameManager, IButtonSubController subController, UnityEngine.Rect targetRect)
    {
        InitializeControlController(gameManager, subController, targetRect);
    }

    public void Set(string text)
    {
        Button.Text = text;
    }

    public void Set(LazyText text)
    {
        Button.LazyText = text;
    }

    public void ShowEnabled(bool enabled)
    {
        // Off the front-end thread, the change is queued on MainManager.ActionQueue instead of
        // touching the button directly.
        if (System.Threading.Thread.CurrentThread == MainManager.FrontEndThread)
        {
            Button.IsButtonEnabled = enabled;
        }
        else
        {
            MainManager.ActionQueue.Add(() =>
            {
                Button.IsButtonEnabled = enabled;
            });
        }
    }

    private void Button_Clicked(object sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Clicked != null)
        {
            // Forwards the inner button's sender unchanged and converts the Unity event data to
            // PointerData.
            Clicked(sender, eventData.ToPointerData());
        }
    }
}
