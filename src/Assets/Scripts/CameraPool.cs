using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;

/// <summary>
/// Lends cameras that render parts of the map into textures (star system cards), and keeps the flag texture of
/// each star system until the next game.
/// </summary>
internal class CameraPool : ExtendedBehaviour
{
    private const int FlagSize = 64;

    private readonly Stack<Camera> FreeCameras = new Stack<Camera>();
    private readonly Dictionary<StarSystemView, RenderTexture> Flags = new Dictionary<StarSystemView, RenderTexture>();

    public Camera Get()
    {
        // Released cameras are reused before new ones are made. The pool never shrinks: released
        // cameras stay as inactive children of this object.
        Camera camera = FreeCameras.Count > 0 ? FreeCameras.Pop() : CreateCamera();
        camera.gameObject.SetActive(true);
        return camera;
    }

    public void Release(Camera camera)
    {
        // The target texture is cleared so a camera waiting in the pool keeps no render texture
        // attached.
        camera.targetTexture = null;
        camera.gameObject.SetActive(false);
        FreeCameras.Push(camera);
    }

    /// <summary>Clears the camera to the colour of a star system's background, or to nothing for a transparent render.</summary>
    public void SetCameraBackground(GameManager gameManager, Camera camera, ViewExtensions.StarBackground background, bool transparent)
    {
        // Transparent renders clear to zero alpha, so only what the camera draws is visible in the
        // texture.
        camera.backgroundColor = transparent ? new Color(0f, 0f, 0f, 0f) : BackgroundColor(background);
    }

    /// <summary>The texture that shows the star system's flag, made once per game.</summary>
    public RenderTexture GetFlag(GameManager gameManager, StarSystemView starSystem)
    {
        // There is one texture per StarSystemView key, and it is reused until ClearFlags runs.
        if (!Flags.TryGetValue(starSystem, out RenderTexture flag))
        {
            // 64x64 with a 16-bit depth buffer.
            flag = new RenderTexture(FlagSize, FlagSize, 16) { name = "Flag (" + starSystem.GetName() + ")" };
            Flags[starSystem] = flag;
        }
        return flag;
    }

    public void ClearFlags()
    {
        foreach (RenderTexture flag in Flags.Values)
        {
            // This frees each texture's GPU resources. The dictionary is then emptied, so the next
            // GetFlag call makes a new texture.
            flag.Release();
        }
        Flags.Clear();
    }

    private Camera CreateCamera()
    {
        GameObject cameraObject = new GameObject("Pooled Camera", typeof(Camera));
        cameraObject.SetParent(gameObject);
        Camera camera = cameraObject.GetComponent<Camera>();
        // A solid-colour clear is what makes the backgroundColor from SetCameraBackground fill the
        // texture.
        camera.clearFlags = CameraClearFlags.SolidColor;
        return camera;
    }

    private static Color BackgroundColor(ViewExtensions.StarBackground background)
    {
        switch (background)
        {
            case ViewExtensions.StarBackground.Nebula: return new Color(0.08f, 0.04f, 0.12f);
            case ViewExtensions.StarBackground.Cluster: return new Color(0.04f, 0.08f, 0.14f);
            default: return Color.black;
        }
    }
}
