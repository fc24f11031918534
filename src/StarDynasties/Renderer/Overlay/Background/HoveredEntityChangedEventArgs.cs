/*
 * Pooled payload for a change of hovered entity. The static Get draws an instance through the base
 * pooling helper and overwrites all four properties, and the OnRelease override clears the entity
 * views.
 */
using Telmetra.StarDynasties.Engine.Views.Messages;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views.Views;

class HoveredEntityChangedEventArgs : DisposablePooledObject
{
	public EntityView PrevEntity {
		get;
		private set;
	}

	public HoveredEntityContext PrevContext {
		get;
		private set;
	}

	public EntityView NextEntity {
		get;
		private set;
	}

	public HoveredEntityContext NextContext {
		get;
		private set;
	}

	public static HoveredEntityChangedEventArgs Get (
		EntityView prevEntity, HoveredEntityContext prevContext,
		EntityView nextEntity, HoveredEntityContext nextContext)
	{
		HoveredEntityChangedEventArgs t = Get<HoveredEntityChangedEventArgs> (() => new HoveredEntityChangedEventArgs (), 128);
		t.PrevEntity = prevEntity;
		t.PrevContext = prevContext;
		t.NextEntity = nextEntity;
		t.NextContext = nextContext;
		return t;
	}

	/// <summary>
	/// The two contexts are left in place, and the next Get overwrites them.
	/// </summary>
	protected override void OnRelease ()
	{
		PrevEntity = null;
		NextEntity = null;
	}
}
