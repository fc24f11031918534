using UnityEngine;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine.UI;
using UnityEngine.Profiling;
using System;

namespace Assets.Scripts.Profiling
{
	/// <summary>
	/// While of dubious value when written during development, this class serves to run the simulation in as controlled
	/// a way as possible.  The idea is to not allocate any RAM ourselves between gameticks, as per
	/// https://unity3d.com/learn/tutorials/temas/performance-optimization/optimizing-garbage-collection-unity , and to
	/// measure that outcome using the Profiler.
	/// </summary>
	internal class SimulationProfilerAsync : ExtendedBehaviour
	{
		private Game Game;
		private ActionQueue ActionQueue;
		private GameToMainTaskInjector BackgroundTaskInjector;

		private int CurrentGameTick;
		private string LogText;
		private GUIStyle LogStyle;

		public void InitializeSimulationProfilerAsync(MainMenuController mainMenuController)
		{
			ActionQueue = gameObject.GetAddComponent<ActionQueue>();
			BackgroundTaskInjector = gameObject.GetAddComponent<GameToMainTaskInjector>();

			gameObject.AddComponent<RectTransform>();
			gameObject.SetCustomStretch(0, 0, 1, 1);

			// A half-transparent black image stretched over the whole object, drawn under the
			// OnGUI controls.
			var clickBlocker = UIFactory.CreateWithComponent<Image>("Click Blocker", gameObject);
			clickBlocker.gameObject.SetCustomStretch(0, 0, 1, 1);
			clickBlocker.SetConcise(new Color(0, 0, 0, 0.5f));
		}

		private void OnGUI()
		{
			// GUI.skin can only be read inside OnGUI, so the style is built here on the first
			// call.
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
			if (GUI.Button(new Rect(10, 40, 100, 25), "Stop"))
			{
				StopGame();
			}
			if (GUI.Button(new Rect(10, 70, 100, 25), "Back to Menu"))
			{
				StopGame();
				gameObject.SetActive(false);
			}
			if (GUI.Button(new Rect(10, 100, 100, 25), "GC Collect"))
			{
				GCCollect();
			}

			GUI.Box(new Rect(10, 130, 1580, 760), LogText, LogStyle);
		}

		/// <summary>
		/// Initialized a new game and starts it.
		/// </summary>
		private void StartGame()
		{
			// Only one game at a time. Game is assigned in GameCreated, not here, so it stays null
			// until the loader raises that event.
			if (Game == null)
			{
				ProfilerLog("Creating new game");

				var loader = new GameLoader();
				loader.GameCreated += GameCreated;
				// An age of 0 years is passed to the loader as the galaxy age.
				loader.CreateGame(new GameConfig() { AgeOfGalaxyInYears = 0 });
			}
		}

		private void StopGame()
		{
			if (Game != null)
			{
				ProfilerLog("Game stopped");

				// Stop comes before the reference is dropped, so Start can then create a fresh
				// game.
				Game.Stop();
				Game = null;
			}
		}

		/// <summary>
		/// Requests a GC Collect be peformed in the main thread as soon as possible
		/// </summary>
		private void GCCollect()
		{
			ProfilerLog("Triggering GC Collect");

			// The collection is only queued here; it runs whenever the ActionQueue processes it.
			ActionQueue.Add(() => GC.Collect());

			ProfilerLog("Finished GC Collect");
		}

		private void GameCreated(object sender, GameCreatedEventArgs e)
		{
			Game = e.Game;

			// Connect background tasks to the main thread...
			BackgroundTaskInjector.InitializeGameBackgroundTaskInjector(Game);

			Game.GameTickStarting += GameTickStarting;

			ProfilerLog("Game created, starting");
			Game.Start();
		}

		private void GameTickStarting(object sender, GameTickStartingEventArgs e)
		{
			CurrentGameTick = e.Tick;
			ProfilerLog("Game Tick Starting (" + CurrentGameTick + ")");
		}

		/// <summary>
		/// All logging performed by this class occurs in the main thread. No race conditions here.
		/// </summary>
		private void ProfilerLog(string message)
		{
			// LogText is only read or changed inside queued actions, never directly from the
			// caller's thread.
			ActionQueue.Add(() =>
			{
				LogText += message + Environment.NewLine;
				Debug.Log(message);

				// Display memory snapshot.
				var snapshot = "Memory Usage Snapshot > MonoHeapSize=" + Profiler.GetMonoHeapSizeLong().ToString("N0") +
					"; MonoUsedSize=" + Profiler.GetMonoUsedSizeLong().ToString("N0") + "; TotalAllocatedMemory=" +
					Profiler.GetTotalAllocatedMemoryLong().ToString("N0") + "; TotalReservedMemory=" +
					Profiler.GetTotalReservedMemoryLong().ToString("N0") + "; TotalUnusedReservedMemory=" +
					Profiler.GetTotalUnusedReservedMemoryLong().ToString("N0") + Environment.NewLine;

				LogText += snapshot;
				Debug.Log(snapshot);

				// Counts the line breaks, then drops lines from the front until at most 40 remain.
				// Each message adds two lines, the text and the memory snapshot.
				var i = -1;
				var numNewLines = 0;
				while ((i = LogText.IndexOf(Environment.NewLine, i + 1)) != -1)
				{
					numNewLines++;
				}
				for (; numNewLines > 40; numNewLines--)
				{
					LogText = LogText.Substring(LogText.IndexOf(Environment.NewLine) + 1);
				}
			});
		}
	}
}
