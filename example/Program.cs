// The start: does Unity's part. It builds the objects of the main scene that MainManager looks up, runs in the
// player's folder (text data, the guided scenario, saves) and runs the player loop on the commands typed in.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    public static void Main()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        BuildMainScene();
        Player.Run(Console.In);
    }

    /// <summary>The main scene: camera, event system, the user-report form and reporter, and MainManager.</summary>
    public static void BuildMainScene()
    {
        GameObject.Instantiate(Resources.Load<GameObject>("Camera")).name = "Camera";
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        new GameObject("UserReportForm", typeof(Canvas)).GetComponent<Canvas>().enabled = false;
        new GameObject("UserReporting", typeof(UserReportingScript));
        new GameObject("Main Manager", Type.GetType("MainManager, Assembly-CSharp"));
    }
}
