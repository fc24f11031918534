using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;
using Telmetra.StarDynasties.Engine.Memory.Collections;

/// <summary>
/// An extension of the object pool method for combining PooledBehaviours together in an object pool
/// as long as they are of the same type.
/// </summary>
internal class PooledBehaviourByTypePool : ObjectPool<Type, PooledBehaviour>
{
	private Dictionary<Type, Func<object>> InitializerDictionary = new Dictionary<Type, Func<object>>();

	// This stack is only valid for the duration of one Get operation.
	private Stack<GameObject> ParentStack = new Stack<GameObject>();

	protected override PooledBehaviour CreateObject(Type key)
	{
		PooledBehaviour pooledBehaviour;

		Func<object> initializer;
		if (InitializerDictionary.TryGetValue(key, out initializer))
		{
			pooledBehaviour = (PooledBehaviour)initializer();
		}
		else
		{
			pooledBehaviour = (PooledBehaviour)new GameObject(key.Name).AddComponent(key);
		}

		return pooledBehaviour;
	}

	protected override void ObjectCreatedOrReused(PooledBehaviour obj)
	{
		obj.gameObject.SetParent(ParentStack.Pop());
		obj.gameObject.SetActive(true);
	}

	protected override void ObjectReleased(PooledBehaviour obj)
	{
		obj.gameObject.SetActive(false);
		obj.gameObject.SetParent(gameObject);
	}

	public void RegisterCustomInitializer<T>(Func<T> customInitializer)
	{
		InitializerDictionary[typeof(T)] = () => customInitializer();
	}

	public T Get<T>(GameObject parent = null) where T : PooledBehaviour
	{
		ParentStack.Push(parent);

		return Get(typeof(T)) as T;
	}
}
