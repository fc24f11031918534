    /*
     * Pooled arguments for a click on an entity view, carrying the entity, the pointer data and a
     * flag handlers can set to request cancellation.
     */
    using UnityEngine.EventSystems;
    using Telmetra.StarDynasties.Engine.Memory;
    using Telmetra.StarDynasties.Engine.Views.Views;

    internal class EntityClickedEventArgs : DisposablePooledObject
    {
        private EntityClickedEventArgs() { }

        public static EntityClickedEventArgs Get(EntityView entity, PointerEventData pointerEventData)
        {
            // Reused instances come back from the pool, so CancelRequested is reset here, and
            // OnRelease drops the two references.
            var result = Get<EntityClickedEventArgs>(() => new EntityClickedEventArgs(), 128);
            result.Entity = entity;
            result.PointerEventData = pointerEventData;
            result.CancelRequested = false;
            return result;
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            Entity = null;
            PointerEventData = null;
        }

        public EntityView Entity { get; private set; }
        public PointerEventData PointerEventData { get; private set; }
        public bool CancelRequested;
    }
