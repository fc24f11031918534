/// <summary>Told by the HoveredEntityManager when the hovered entity changes.</summary>
internal interface IHoveredEntityChangedHandler
{
    void HoveredEntityChanged(HoveredEntityChangedEventArgs args);
}
