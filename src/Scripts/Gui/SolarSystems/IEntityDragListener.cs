using Telmetra.StarDynasties.Engine.Views.Views;

/// <summary>An object told by the EntityDraggingController when a dragged entity enters, leaves or is dropped on it.</summary>
internal interface IEntityDragListener
{
    void OnEntityHoverEnter(EntityView entity);
    void OnEntityHoverExit(EntityView entity);
    void OnEntityDropped(EntityView entity);
}
