/*
 * Shows a half-transparent full-screen overlay with IMGUI buttons for driving a ProfilingGame by
 * hand. Start creates the game once, Tick advances it, GC Collect forces a collection and Back to
 * Menu hides the overlay. Each action goes through ProfilerLog. It writes the message and a memory
 * snapshot to the Unity console and also to LogText, which OnGUI draws in a box below the buttons.
 */
using System;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace Assets.Scripts.Profiling
{
    internal class SimulationProfilerBlocking : ExtendedBehaviour
    {
        /// <summary>
        /// Null until Start is pressed. Hiding the overlay keeps it, so coming back resumes the
        /// same game.
        /// </summary>
        private ProfilingGame Game;
        /// <summary>
        /// Text shown in the log box, trimmed to the last 40 lines by ProfilerLog.
        /// </summary>
        private string LogText;
        private GUIStyle LogStyle;

        public void InitializeSimulationProfilerBlocking(MainMenuController mainMenuController)
        {
            gameObject.AddComponent<RectTransform>();
            UIFactory.SetCustomStretch(gameObject, 0, 0, 1, 1);

            // Stretched over the whole overlay so that pointer events aimed at UI behind it land
            // on this image instead.
            Image clickBlocker = UIFactory.CreateWithComponent<Image>("Click Blocker", gameObject);
            UIFactory.SetCustomStretch(clickBlocker.gameObject, 0, 0, 1, 1);
            clickBlocker.SetConcise(new Color(0, 0, 0, 0.5f));
        }

        private void OnGUI()
        {
            // Built lazily here because GUI.skin can only be read from inside OnGUI.
            if (LogStyle == null)
            {
                LogStyle = new GUIStyle(GUI.skin.box);
                LogStyle.alignment = TextAnchor.UpperLeft;
                LogStyle.wordWrap = true;
            }

            if (GUI.Button(new Rect(10, 10, 100, 25), "Start"))
            {
                StartGame();
            }

            // The Tick button is drawn only after Start has created a game.
            if (Game != null && GUI.Button(new Rect(10, 40, 100, 25), "Tick"))
            {
                TickGame();
            }

            if (GUI.Button(new Rect(10, 70, 100, 25), "Back to Menu"))
            {
                gameObject.SetActive(false);
            }

            if (GUI.Button(new Rect(10, 100, 100, 25), "GC Collect"))
            {
                GCCollect();
            }

            GUI.Box(new Rect(10, 130, 1580, 760), LogText, LogStyle);
        }
        
        private void StartGame()
        {
            if (Game == null)
            {
                ProfilerLog("Creating new game");
                Game = new ProfilingGame();
                ProfilerLog("Created new game");
            }
        }

        private void TickGame()
        {
            if (Game != null)
            {
                ProfilerLog("Ticking Game");
                Game.Tick();
                ProfilerLog("Ticked Game");
            }
        }

        private void GCCollect()
        {
            ProfilerLog("Triggering GC Collect");
            GC.Collect();
            ProfilerLog("Finished GC Collect");
        }

        private void ProfilerLog(string message)
        {
            // LogText starts null, and string concatenation treats null as empty, so the first
            // call just stores the message.
            LogText += message + Environment.NewLine;
            Debug.Log(message);
            string memoryUsageSnapshot = "Memory Usage Snapshot > MonoHeapSize=" + Profiler.GetMonoHeapSizeLong().ToString("N0") +
                                         "; MonoUsedSize=" + Profiler.GetMonoUsedSizeLong().ToString("N0") +
                                         "; TotalAllocatedMemory=" + Profiler.GetTotalAllocatedMemoryLong().ToString("N0") +
                                         "; TotalReservedMemory=" + Profiler.GetTotalReservedMemoryLong().ToString("N0") +
                                         "; TotalUnusedReservedMemory=" + Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0") +
                                         Environment.NewLine;

            LogText += memoryUsageSnapshot;
            Debug.Log(memoryUsageSnapshot);

            //Cut off a line each time we get to 40
            int index = -1;
            int newLines = 0;
            // Counts line breaks. Each call adds two, one after the message and one after the
            // memory snapshot.
            while ((index = LogText.IndexOf(Environment.NewLine, index + 1)) != -1)
            {
                newLines++;
            }

            // Drops lines from the front until 40 remain. For example, 42 breaks after a call
            // removes the oldest message and its snapshot.
            while (newLines > 40)
            {
                LogText = LogText.Substring(LogText.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
                newLines--;
            }
        }
    }
}
