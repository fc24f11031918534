using log4net;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inherit from this to create an object pool that will vend instances of a particular
/// type of object.
/// </summary>
/// <typeparam name="TObject">The object type managed by the pool.</typeparam>
internal abstract class ObjectPool<TObject> : ObjectPool<object, TObject>
	where TObject : class
{
	// Dummy key object.  Since all TObjects are treated the same, the key is not
	// important so any object (one for this instance) will do.
	private object KeyObject = new object();

	protected abstract TObject CreateObject();

	protected override TObject CreateObject(object key)
	{
		return CreateObject();
	}

	public TObject Get()
	{
		return Get(KeyObject);
	}
}

/// <summary>
/// This is the ObjectPool implementation.
/// </summary>
/// <typeparam name="TKey">The type of the key that pools objects are stored with.</typeparam>
/// <typeparam name="TObject">The object type managed by the pool.</typeparam>
internal abstract class ObjectPool<TKey, TObject> : ExtendedBehaviour, IObjectPool
	where TObject : class
{
	private static readonly ILog Log = LogManager.GetLogger(typeof(ObjectPool<TKey, TObject>));

	private class Pool
	{
		public Stack<TObject> Available = new Stack<TObject>();
		public HashSet<TObject> Used = new HashSet<TObject>();
	}

	private Dictionary<TKey, Pool> PoolDictionary = new Dictionary<TKey, Pool>();

	// No good way to serialize this currently
	private Dictionary<TObject, Pool> ObjectPoolMap = new Dictionary<TObject, Pool>();

	private int NumAvailableItems = 0;

	public bool IsDestroyed
	{
		get;
		private set;
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		IsDestroyed = true;
	}

	/// <summary>
	/// This method is for derived classes both so that they can create instances in
	/// the way that they need to (fully qualified, versus requiring an empty
	/// constructor or factory method), and so that the base class can control the
	/// process of increasing the number of instances the object pool vends.
	/// </summary>
	/// <returns>A new TObject instance.</returns>
	protected abstract TObject CreateObject(TKey key);

	protected virtual void ObjectCreatedOrReused(TObject obj)
	{
	}

	protected virtual void ObjectReleased(TObject obj)
	{
	}

	/// <summary>
	/// Creates a new instance of TObject with the given key
	/// </summary>
	/// <param name="key">The key to pool the resultant object with</param>
	public TObject Get(TKey key)
	{
		var pool = GetPool(key, true);
		TObject pooledObject;
		IPoolingAware poolingAware = null;

		if (pool.Available.Count == 0)
		{
			// Create a new object...
			pooledObject = CreateObject(key);
			pool.Used.Add(pooledObject);
			ObjectPoolMap[pooledObject] = pool;

			poolingAware = pooledObject as IPoolingAware;
			if (poolingAware != null)
			{
				poolingAware.CreatedByPool(this);
			}
		}
		else
		{
			// Re-use an object in the pool...
			pooledObject = pool.Available.Pop();
			pool.Used.Add(pooledObject);
			NumAvailableItems--;
			poolingAware = pooledObject as IPoolingAware;
		}
	
		ObjectCreatedOrReused(pooledObject);

		if (poolingAware != null)
		{
			poolingAware.OnPoolGet();
		}

		return pooledObject;
	}

	public void Release(TObject pooledObject)
	{
		if (pooledObject != null)
		{
			Pool pool;
			ObjectPoolMap.TryGetValue(pooledObject, out pool);

			if (pool == null || !pool.Used.Remove(pooledObject))
			{
				LoggingHelper.ErrorPause(Log, "Tried to release {" + pooledObject + "} back to the pool when it isn't registered as currently used", this);
			}
			else
			{
				pool.Available.Push(pooledObject);
				NumAvailableItems++;
				ObjectReleased(pooledObject);

				var poolingAware = pooledObject as IPoolingAware;
				if (poolingAware != null)
				{
					poolingAware.OnPoolRelease();
				}
			}
		}
	}

	public bool IsUsedPooledObject(IPoolingAware poolingAwareObject)
	{
		TObject pooledObject = poolingAwareObject as TObject;
		Pool pool;

		if (pooledObject != null && ObjectPoolMap.TryGetValue(pooledObject, out pool))
		{
			return pool.Used.Contains(pooledObject);
		}

		return false;
	}

	private Pool GetPool(TKey key, bool createIfNone)
	{
		Pool pool;

		if (!PoolDictionary.TryGetValue(key, out pool) && createIfNone)
		{
			pool = new Pool();
			PoolDictionary.Add(key, pool);
		}

		return pool;
	}
}
