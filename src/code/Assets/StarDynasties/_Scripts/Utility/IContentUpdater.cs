/// <summary>Something the GameManager updates after every game tick (while active, unless it allows inactive updates).</summary>
internal interface IContentUpdater
{
    bool AllowInactiveUpdate { get; }
    void UpdateContents();
}
