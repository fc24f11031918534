/// <summary>An object told by its pool when it is created, taken from the pool and given back.</summary>
internal interface IPoolingAware
{
    void CreatedByPool(IObjectPool pool);
    void OnPoolGet();
    void OnPoolRelease();
}
