using Telmetra.StarDynasties.Engine;
using UnityEngine;

/// <summary>
/// Base class for the logic of several GUI elements
/// </summary>
internal class PooledGalaxyUpdateLinkedBehaviour : PooledBehaviour, IContentUpdater
{
	public bool AllowInactiveUpdate
	{
		get;
		private set;
	}

	protected GameManager GameManager
	{
		get;
		private set;
	}

	public void InitializePooledGalaxyUpdateLinkedBehaviour(GameManager gameManager, bool allowInactiveUpdate = false)
	{
		AllowInactiveUpdate = allowInactiveUpdate;
		UnsubscribeFromGalaxyUpdate();
		GameManager = gameManager;
		SubscribeToGalaxyUpdate();
	}

	/// <summary>
	/// This method is called when the underlying UnityEngine object is destroyed.
	/// </summary>
	public override void OnDestroy()
	{
		UnsubscribeFromGalaxyUpdate();
		GameManager = null;

		base.OnDestroy();
	}

	#region IPoolingAware members

	public override void OnPoolGet()
	{
	}

	public override void OnPoolRelease()
	{
		UnsubscribeFromGalaxyUpdate();
		GameManager = null;
	}

	#endregion IPoolingAware members

	#region IContentUpdater members

	/// <summary>
	/// This method is called immediately after every Game tick, as long as this object is
	/// currently active.
	/// </summary>
	public virtual void UpdateContents()
	{
	}

	#endregion IContentUpdater members

	/// <summary>
	/// Subscribes this instance to galaxy updates if a GameManager is set.
	/// </summary>
	protected void SubscribeToGalaxyUpdate()
	{
		if (GameManager != null)
		{
			GameManager.SubscribeToGalaxyUpdated(this);
		}
	}

	/// <summary>
	/// Unsubscribes this instance from galaxy updates if a GameManager is set.
	/// </summary>
	protected void UnsubscribeFromGalaxyUpdate()
	{
		if (GameManager != null)
		{
			GameManager.UnsubscribeFromGalaxyUpdated(this);
		}
	}
}
