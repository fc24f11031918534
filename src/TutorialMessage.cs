/*
 * Base type for a tutorial step. It holds the step's Name, trigger, chain link, placement and
 * button action, and builds title and body text from keys formed as Name plus ".Title" or ".Body".
 * Subclasses override the virtual hooks and fill PopulateTextDictionary with the values that text
 * may use.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;

internal class TutorialMessage
{
	private readonly string Name;

	protected readonly GameManager GameManager;

	/// <summary>
	/// Key building is cached per name; for example, the name "Intro" maps to "Intro.Title".
	/// </summary>
	private static readonly CachedStringOperation GetTitleKey = new CachedStringOperation((string n) => n + ".Title");

	private static readonly CachedStringOperation GetBodyKey = new CachedStringOperation((string n) => n + ".Body");

	public enum ButtonActions
	{
		Next,
		None,
		Close,
		OK
	}

	public enum CornerAlignment
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Centre
	}

	public TutorialEvent? EventTrigger { get; protected set; }

	public Type ChainedFromMessageType { get; protected set; }

	public CornerAlignment Alignment { get; protected set; }

	public UnityEngine.Vector2 Position { get; protected set; }

	public ButtonActions ButtonAction { get; protected set; }

	public TutorialMessage(GameManager gameManager, string name)
	{
		GameManager = gameManager;
		Name = name;
		// By default a message is centred and shows a Next button.
		Alignment = CornerAlignment.Centre;
		ButtonAction = ButtonActions.Next;
	}

	public virtual void OnShow()
	{
	}
	
	public virtual void OnClose()
	{
	}

	public virtual void OnTutorialEvent(TutorialEvent tutEvent)
	{
	}

	protected virtual void PopulateTextDictionary(IDictionary<string, object> textDict)
	{
	}

	public LazyText AppendTitle(LazyText text)
	{
		// The dictionary is filled afresh on each call and goes back to the pool when the using
		// block ends. The same LazyText is returned after the append, so calls can be chained.
		using (PooledDictionary<string, object> pooledDictionary = PooledDictionary<string, object>.Get())
		{
			PopulateTextDictionary(pooledDictionary);
			GameManager.Game.AppendText(GetTitleKey.Map(Name), (Dictionary<string, object>)pooledDictionary, text);
			return text;
		}
	}

	public LazyText AppendBody(LazyText text)
	{
		using (PooledDictionary<string, object> pooledDictionary = PooledDictionary<string, object>.Get())
		{
			PopulateTextDictionary(pooledDictionary);
			GameManager.Game.AppendText(GetBodyKey.Map(Name), (Dictionary<string, object>)pooledDictionary, text);
			return text;
		}
	}
}
