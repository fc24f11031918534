using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Options;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
class UIScaleManager : ExtendedBehaviour
{
    public delegate void UIScaleChanged(float scaleMultiplier);

    public event UIScaleChanged ScaleChanged;

    public float MaxScaleMultiplier { get; private set; }

    public float ScaleMultiplier { get; private set; }
    public float ScaledScreenWidth { get { return Screen.width / ScaleMultiplier; } }
    public float ScaledScreenHeight { get { return Screen.height / ScaleMultiplier; } }

    private int ScreenWidthLastFrame, ScreenHeightLastFrame;

    private void Awake()
    {
        UpdateValues();
    }

    public void Set(float scaleMultiplier)
    {
        scaleMultiplier = Math.Max(1f, Math.Min(MaxScaleMultiplier, scaleMultiplier));
        ScaleMultiplier = scaleMultiplier;
        Settings.UI_Scale = ScaleMultiplier; // Save changes on Set() (user changing UI scale multiplier)
        Debug.Log("UI Scale Multiplier Changed to " + ScaleMultiplier);
        ScaleChanged?.Invoke(ScaleMultiplier);
    }

    #region Scaling functions

    public Vector2 Scale(Vector2 screenPos)
    {
        return screenPos / ScaleMultiplier;
    }
    public Vector2 Unscale(Vector2 scaledScreenPos)
    {
        return scaledScreenPos * ScaleMultiplier;
    }

    public void ResetToDefault()
    {
        if (ScaleMultiplier != GetDefaultScaleMultiplier())
        {
            Set((int)MaxScaleMultiplier);
        }
    }
    #endregion

    private void UpdateValues()
    {
        float MaxScaleMultiplierCalculation = (float)Math.Min(Screen.width / 1366f, Screen.height / 768f);

        MaxScaleMultiplier = 1f;
        for (float UIS = 1f; UIS < MaxScaleMultiplierCalculation; UIS += 0.25f)
        {
            MaxScaleMultiplier = UIS;
        }
        Debug.Log($"Max UI Scale = {MaxScaleMultiplier}");

        if (!Settings.IsUIScaleDefaultSet)
        {
            ScaleMultiplier = Settings.UI_Scale = GetDefaultScaleMultiplier(); // Set UIS. If the isSet is false - executes first time ONLY (first time game ever runs)
            Debug.Log($"Set First Time UI Scale Multiplier = {ScaleMultiplier}");
            Settings.IsUIScaleDefaultSet = true;
        }
        else
        {
            ScaleMultiplier = Math.Min(MaxScaleMultiplier, Settings.UI_Scale); // Get UIS. Applies to every time the game runs
            Debug.Log($"UI Scale Multiplier = {ScaleMultiplier}");
        }
    }

    private float GetDefaultScaleMultiplier()
    {
        return (int)MaxScaleMultiplier; // Need to return this as a float so that the numeric value which is then saved out doesn't lose decimals, BUT we need to cast it as an int so that lower resolutions aren't scaled as high as possible (which is obviously bad)
    }
}
