/*
 * Pools external sub-panel controllers, keyed by a pair of panel factory and size.
 * InitializeEntitySubPanelByFactoryPool must supply the GameManager before any object is created.
 * A new panel is built without a parent and set up from its key. On each hand-out the panel is
 * activated and reset. On release it is hidden and parked under the pool's own GameObject.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using System;

internal struct ValueTuple<U, V>
{
    public U Item1;
    public V Item2;

    public ValueTuple(U item1, V item2)
    {
        Item1 = item1;
        Item2 = item2;
    }

    /// <summary>
    /// Lets callers write a (factory, size) tuple literal as the key.
    /// </summary>
    public static implicit operator ValueTuple<U, V>((U, V) tuple) => new ValueTuple<U, V>(tuple.Item1, tuple.Item2);

    /// <summary>
    /// Hashes on the factory alone, so keys that differ only in size fall into the same bucket and
    /// are told apart by field equality.
    /// </summary>
    public override int GetHashCode()
    {
        return Item1.GetHashCode();
    }
}

class EntitySubPanelByFactoryPool : ObjectPool<ValueTuple<EntitySubPanelFactory, UISize>, ExternalSubPanelController>
{
    private GameManager GameManager;

    public EntitySubPanelByFactoryPool()
    {

    }

    public void InitializeEntitySubPanelByFactoryPool(GameManager gameManager)
    {
        GameManager = gameManager;
    }

    protected override ExternalSubPanelController CreateObject(ValueTuple<EntitySubPanelFactory, UISize> key)
    {
        var subPanel = UIFactory.CreateWithComponent<ExternalSubPanelController>(null);

        subPanel.InitializeExternalSubPanelController(GameManager, key.Item1, key.Item2);

        return subPanel;
    }

    protected override void ObjectCreatedOrReused(ExternalSubPanelController obj)
    {
        obj.gameObject.SetActive(true);

        obj.Reset(GameManager);
    }

    protected override void ObjectReleased(ExternalSubPanelController obj)
    {
        obj.gameObject.SetActive(false);
        // Reparenting keeps idle panels out of the hierarchy of whatever panel last used them.
        obj.gameObject.SetParent(gameObject);
    }
}
