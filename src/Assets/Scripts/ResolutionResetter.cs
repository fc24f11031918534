/*
 * Checks at startup that the game runs at 1280 x 720 or more and, if it does not, tries to fix
 * that before raising ResolutionSetSuccessful and destroying its own GameObject. Update moves a
 * state machine on by one step each frame. The fullscreen checks run as coroutines that hold the
 * machine in Waiting for three frames after changing the screen mode, so the change can apply, and
 * then hand control back. OnGUI draws a blocking message in the WindowTooSmall and Failure states,
 * and a windowed game only moves to fullscreen after the player presses OK.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResolutionResetter : MonoBehaviour
{
    private const int MinWidth = 1280;
    private const int MinHeight = 720;
    /// <summary>
    /// Area threshold used to rank candidate resolutions: 1280 * 720 = 921600 pixels.
    /// </summary>
    private const int MinRes = 1280 * 720;

    public event Action ResolutionSetSuccessful;

    /// <summary>
    /// Shared by Update, both coroutines and OnGUI; Waiting holds it still while a coroutine is
    /// pending, so Update does nothing until the coroutine writes the next state.
    /// </summary>
    private State CurrentState;

    void Awake()
    {
        CurrentState = State.Start;
    }

    private void Update()
    {
        switch (CurrentState)
        {
            // Waiting, Failure and WindowTooSmall do nothing here, because a coroutine or an OnGUI
            // button moves the state on.
            case State.Waiting:
                break;
            case State.Failure:
                break;
            case State.Start:
                if (Screen.fullScreen)
                {
                    CurrentState = State.InitialFullscreenCheck;
                }
                else
                {
                    CurrentState = State.InitialWindowedCheck;
                }
                break;
            case State.InitialWindowedCheck:
                if (Screen.width < MinWidth || Screen.height < MinHeight)
                {
                    CurrentState = State.WindowTooSmall;
                }
                else
                {
                    CurrentState = State.ContinuingToGame;
                }
                break;
            case State.WindowTooSmall:
                break;
            // The coroutine runs synchronously up to its first yield, so it has already replaced
            // this state with Waiting or ContinuingToGame before Update returns, and it is
            // therefore started only once.
            case State.InitialFullscreenCheck:
                StartCoroutine(InitialFullScreenCheck());
                break;
            case State.FinalFullscreenCheck:
                // Tests the display's current resolution rather than the window size that the
                // windowed check reads.
                if (Screen.currentResolution.width < MinWidth || Screen.currentResolution.height < MinHeight)
                {
                    CurrentState = State.Failure;
                }
                else
                {
                    CurrentState = State.ContinuingToGame;
                }
                break;
            // Raised at most once, since the component is destroyed right after, so listeners must
            // subscribe before this frame.
            case State.ContinuingToGame:
                // ReSharper disable once PossibleNullReferenceException
                if (ResolutionSetSuccessful != null) ResolutionSetSuccessful();
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// Started by the OK button; on success it goes back to InitialFullscreenCheck so the size is
    /// checked and raised if needed, and otherwise the player sees the Failure screen.
    /// </summary>
    private IEnumerator SwitchToFullScreen()
    {
        Screen.fullScreen = true;

        CurrentState = State.Waiting;
        // Three frames give the mode change time to apply before Screen.fullScreen is read back.
        yield return null;
        yield return null;
        yield return null;

        if (Screen.fullScreen)
        {
            CurrentState = State.InitialFullscreenCheck;
        }
        else
        {
            CurrentState = State.Failure;
        }
    }

    private IEnumerator InitialFullScreenCheck()
    {
        if (Screen.width < MinWidth || Screen.height < MinHeight)
        {
            // Falls back to 1280 x 720 when no listed resolution is large enough in both
            // dimensions.
            int width = MinWidth;
            int height = MinHeight;
            int resDelta = int.MaxValue;
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].width >= MinWidth && Screen.resolutions[i].height >= MinHeight)
                {
                    int res = Screen.resolutions[i].width * Screen.resolutions[i].height;
                    // Keeps the smallest qualifying area: given 1366x768 (delta 127488) and
                    // 1920x1080 (delta 1152000), it picks 1366x768.
                    if (res - MinRes < resDelta)
                    {
                        resDelta = res - MinRes;
                        width = Screen.resolutions[i].width;
                        height = Screen.resolutions[i].height;
                    }
                }
            }
            Screen.SetResolution(width, height, true);

            CurrentState = State.Waiting;
            yield return null;
            yield return null;
            yield return null;

            // Rechecked after the wait because the requested resolution may not have been applied.
            CurrentState = State.FinalFullscreenCheck;
        }
        else
        {
            CurrentState = State.ContinuingToGame;
        }
    }

    void OnGUI()
    {
        if (CurrentState == State.Failure)
        {
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "Error");
            GUI.Label(new Rect(0, 50, Screen.width, Screen.height - 100),
                "Star Dynasties requires a minimum resolution of " + MinWidth + " x " + MinHeight);

            if (GUI.Button(new Rect(Screen.width / 2 - 50, Screen.height - 50, 100, 50), "Exit"))
            {
                Application.Quit();
            }
        }
        else if (CurrentState == State.WindowTooSmall)
        {
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "Sorry");
            GUI.Label(new Rect(0, 50, Screen.width, Screen.height - 100),
                "Star Dynasties requires a minimum resolution of " + MinWidth + " x " + MinHeight + Environment.NewLine +
                Environment.NewLine +
                "The game will now try to run in fullscreen mode");

            if (GUI.Button(new Rect(Screen.width / 2 - 50, Screen.height - 50, 100, 50), "OK"))
            {
                // SwitchToFullScreen sets Waiting before its first yield, so this button is not
                // drawn on the next GUI pass.
                StartCoroutine(SwitchToFullScreen());
            }
        }
    }

    private enum State
    {
        Start,
        Waiting,
        InitialWindowedCheck,
        InitialFullscreenCheck,
        WindowTooSmall,
        FinalFullscreenCheck,
        Failure,
        ContinuingToGame,
    }
}
