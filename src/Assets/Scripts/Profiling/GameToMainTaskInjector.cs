using Telmetra.StarDynasties.Engine;
using System.Threading;
using UnityEngine;
using UnityEngine.Profiling;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Profiling
{
	/// <summary>
	/// Allows background processes to execute an action in the Unity main thread.
	/// </summary>
	internal class GameToMainTaskInjector : ExtendedBehaviour
	{
		private object InitializeLock = new object();

		private Game Game;
		private Thread MainThread;
		private Dictionary<string, CustomSampler> SamplerMap = new Dictionary<string,CustomSampler>();

		[Tooltip("In the editor, will pause the game after this many tasks have been handled by the main thread.  Set to 0 to ignore.")]
		public int NumTasksBeforePause;

		private int NumRootTasksHandled = 0;
		private volatile Action Action;
		private string SamplerName;

		private void Awake()
		{
			MainThread = Thread.CurrentThread;
		}

		public void InitializeGameBackgroundTaskInjector(Game game)
		{
			lock (InitializeLock)
			{
				// Between simulation restarts, the Game reference remains valid.
				if (Game != null)
				{
					Game.Profiling.RunTaskInMainThreadRequested -= Game_RunTaskInMainThreadRequested;
				}
				Game = game;
				Game.Profiling.RunTaskInMainThreadRequested += Game_RunTaskInMainThreadRequested;
			}
		}

		private void OnDestroy()
		{
			if (Game != null)
			{
				Game.Profiling.RunTaskInMainThreadRequested -= Game_RunTaskInMainThreadRequested;
			}
		}

		private void Update()
		{
			if (Action != null)
			{
				ExecuteAndSample(Action, SamplerName);
				Action = null;
				NumRootTasksHandled++;
				if (NumRootTasksHandled == NumTasksBeforePause)
				{
					Debug.Break();
					NumRootTasksHandled = 0; // For use in unpausing and reviewing what happened between the breakpoints.
				}
			}
		}

		/// <summary>
		/// Subscribe with this method to the corresponding event on Game.
		/// </summary>
		private void Game_RunTaskInMainThreadRequested(Action action, string name)
		{
			// If we're already in the middle of something, handling another request and blocking might cause a race condition, as
			// there could be another nested invocation on the stack of this call, so just execute it directly.
			if (Action != null)
			{
				ExecuteAndSample(action, name);
				return;
			}

			if (Thread.CurrentThread == MainThread)
			{
				// Just execute the task, as we're already in the main thread...
				ExecuteAndSample(action, name);
				return;
			}

			// We are going to block until the main thread can set up the delegate call for us...
			Action = action;
			SamplerName = name;
			while (Action == action)
			{
				Thread.Sleep(1);
			}
		}

		private void ExecuteAndSample(Action action, string samplerName)
		{
			CustomSampler sampler = null;
			if (!samplerName.IsNullOrEmpty())
			{
				sampler = GetSampler(samplerName);
			}

			if (sampler != null)
			{
				sampler.Begin();
			}
			try
			{
				action();
			}
			finally
			{
				if (sampler != null)
				{
					sampler.End();
				}
			}
		}

		private CustomSampler GetSampler(string name)
		{
			CustomSampler sampler;
			// A request made while another is pending runs on its own thread, so the map is shared between threads.
			lock (SamplerMap)
			{
				if (!SamplerMap.TryGetValue(name, out sampler))
				{
					sampler = CustomSampler.Create(name);
					SamplerMap[name] = sampler;
				}
			}

			return sampler;
		}
	}
}
