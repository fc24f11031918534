using log4net;
using Telmetra.StarDynasties.FrontEnd.Logging;
using UnityEngine;

/// <summary>
/// Base class for an object whose instances should be pooled, and whose lifetime should be
/// controlled by a root object, say, a particular star system or a screen.
/// </summary>
internal class PooledBehaviour : ExtendedBehaviour, IPoolingAware
{
	private static readonly ILog Log = LogManager.GetLogger(typeof(PooledBehaviour));

	private IObjectPool Pool;

	public void CreatedByPool(IObjectPool pool)
	{
		// If the Pool is already valid, or the pool parameter didn't really create this
		// instance...
		if (Pool != null || !pool.IsUsedPooledObject(this))
		{
			LoggingHelper.ErrorPause(Log, "This method is called by the pool when creating the pooled object.  Please do not call it manually.", this);
		}
		else
		{
			Pool = pool;
		}
	}
	public virtual void OnPoolGet()
	{
	}
	public virtual void OnPoolRelease()
	{
	}

	/// <summary>
	/// This should never be called on a pooled object while it is still managed by the pool.
	/// </summary>
    public virtual void OnDestroy()
	{
		if (Pool != null && !Pool.IsDestroyed)
		{
            LoggingHelper.ErrorPause(Log, NameAndType + " is being destroyed instead of being returned to the object pool", this);
		}
	}
}
