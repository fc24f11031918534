// Stand-in for Unity (UnityEngine.Component, UnityEngine.Behaviour): what is attached to a GameObject.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // In this stub, destroying a Transform destroys its whole GameObject. Unity refuses to
            // do this, logs an error and leaves the object in place.
            if (this is Transform) { owner?.DestroyNow(); return; }
            OnRemoved();
            owner?.components.Remove(this);
            destroyed = true;
        }

        /// <summary>Called when the component is added to an active object or its object becomes active.</summary>
        internal virtual void OnAttached() { }

        /// <summary>Called when the component leaves: OnDisable and OnDestroy for behaviours.</summary>
        internal virtual void OnRemoved() { }
    }

    public partial class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (owner != null && owner.activeInHierarchy) Lifecycle.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled => enabledField && owner != null && owner.activeInHierarchy;
    }
}
