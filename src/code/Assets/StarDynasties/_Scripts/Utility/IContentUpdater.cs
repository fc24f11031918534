/// <summary>Something the GameManager updates after every game tick.</summary>
internal interface IContentUpdater
{
    void UpdateContents();
}
