using System.Diagnostics;
using log4net;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Observation;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Geometry;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;

/// <summary>
/// Tracks which character the UI contrasts against. A visible hovered character comes first, then
/// the quickbar's character, then the player character.
/// </summary>
internal class ContrastedCharacterManager : GalaxyUpdateLinkedBehaviour, IHoveredEntityChangedHandler
{
	//++ Logging.

	private static readonly ILog Log = LogManager.GetLogger(typeof(ContrastedCharacterManager));

	//++ Properties.

	public CharacterView ContrastCharacter { get; private set; }
	/// <summary>
	/// True only while a hovered character is the contrast. A hover then overrides any per-control
	/// contrast request.
	/// </summary>
	public bool OverridesLocalContrast { get; private set; }

	//++ Events.

	public event DisposableEventHandler<ContrastedCharacterChangedEventArgs> ContrastedCharacterChanged;

	//++ Fields.

	private bool IsContrastingPC;

	//++ Methods.

	public void InitializeContrastedCharacterManager(GameManager gameManager)
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!
		// [GALAXY-THREAD-AWARE] Only runs when the galaxy context is changed!

		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

		// Default to contrasting the player character.
		IsContrastingPC = true;
		OverridesLocalContrast = false;
		ContrastCharacter = GameManager.Game.GalaxyView.PlayerCharacter;

		// Register for event notifications.
		GameManager.HoveredEntityManager.Subscribe(this);
		GameManager.Quickbar.ContrastedCharacterChanged += Quickbar_ContrastedCharacterChanged;
	}

	protected override void OnDestroy()
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!

		if (GameManager != null)
		{
			// GameManager is null when the initializer never ran, and then there is nothing to
			// unsubscribe.
			GameManager.Quickbar.ContrastedCharacterChanged -= Quickbar_ContrastedCharacterChanged;
		}

		base.OnDestroy();
	}

	public override void UpdateContents()
	{
		base.UpdateContents();

		// If the contrast character is the player character, then we need to check if the player changed
		// character as our update gets called ever time the galaxy is altered.
		if (IsContrastingPC && ContrastCharacter != GameManager.Game.GalaxyView.PlayerCharacter)
		{
			UpdateContrastCharacter();
		}
	}

	public void HoveredEntityChanged(HoveredEntityChangedEventArgs args)
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!

		UpdateContrastCharacter();
	}

	private void Quickbar_ContrastedCharacterChanged(CharacterView character)
	{
		UpdateContrastCharacter();
	}

	/// <summary>
	/// Returns null when the contrast character is the local character itself, so a character is
	/// never contrasted against itself.
	/// </summary>
	public CharacterView DetermineLocalContrast(CharacterView localCharacter, CharacterView localContrastRequest = null)
	{
		// Without a local request, or when OverridesLocalContrast is true, we use the contrast character
		// (or null when it is the local character itself); otherwise the local request is used.

		if (localContrastRequest == null || OverridesLocalContrast)
		{
			if (localCharacter == ContrastCharacter)
				return null;
			else
				return ContrastCharacter;
		}
		else
		{
			return localContrastRequest;
		}
	}

	private void UpdateContrastCharacter()
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!

		// Make sure things are initialized.
		if (GameManager == null || GameManager.Game == null)
			LoggingHelper.ErrorPause(Log, "GameManager or GameManager.Game is NULL");

		Log.Debug("GameManager.Game = " + GameManager.Game.ID);

		// Determine what we should contrast with.
		bool newOverridesLocalContrast;
		CharacterView newContrastCharacter = GameManager.HoveredEntityManager.HoveredEntity as CharacterView;
		// A hovered but invisible character is treated as no hover, so the quickbar or the player
		// character is used instead.
		if (newContrastCharacter != null && !newContrastCharacter.IsVisible)
			newContrastCharacter = null;
		if (newContrastCharacter != null)
		{
			// Contrast against the hovered over character.
			IsContrastingPC = false;
			newOverridesLocalContrast = true;
		}
		else if (GameManager.Quickbar.ContrastedCharacter != null)
		{
			// Contrast against the quickbar character.
			newContrastCharacter = GameManager.Quickbar.ContrastedCharacter;
			IsContrastingPC = false;
			newOverridesLocalContrast = false;
		}
		else
		{
			// Default: Contrast against the player character.
			newContrastCharacter = GameManager.Game.GalaxyView.PlayerCharacter;
			IsContrastingPC = true;
			newOverridesLocalContrast = false;
		}

		// If we have a new contrast character, then update and trigger the event.
		if (newContrastCharacter != ContrastCharacter || newOverridesLocalContrast != OverridesLocalContrast)
		{
			ContrastCharacter = newContrastCharacter;
			OverridesLocalContrast = newOverridesLocalContrast;
			OnContrastedCharacterChanged(ContrastCharacter, OverridesLocalContrast);
		}
	}

	private void OnContrastedCharacterChanged(CharacterView contrastCharacter, bool overridesLocalContent)
	{
		// [MAIN THREAD-BOUND] Only runs in the main thread!
		// [UNITY THREAD-BOUND] Only runs in the Unity thread!

		if (ContrastedCharacterChanged != null)
		{
			// The args are disposed as soon as the handlers return. Handlers must read them during
			// the call and not keep them.
			using (var eventArgs = ContrastedCharacterChangedEventArgs.Get(ContrastCharacter, this.OverridesLocalContrast))
			{
				this.ContrastedCharacterChanged(this, eventArgs);
			}
		}
	}
}
