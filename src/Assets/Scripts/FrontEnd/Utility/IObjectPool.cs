/// <summary>A pool as its pooled objects see it.</summary>
internal interface IObjectPool
{
    bool IsDestroyed { get; }
    bool IsUsedPooledObject(IPoolingAware poolingAwareObject);
}
