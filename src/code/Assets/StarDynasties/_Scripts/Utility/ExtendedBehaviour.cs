/*
 * Base MonoBehaviour with a debug label made of the object name and full type name, the parent
 * GameObject (null at the hierarchy root), and a child lookup helper.
 */
using UnityEngine;

internal class ExtendedBehaviour : MonoBehaviour {
    public string NameAndType {
        get { return "{" + gameObject.name + "}:" + GetType().FullName; }
    }

    public GameObject parentGameObject {
        get {
            Transform trans = gameObject.transform.parent;
            if (trans != null)
                return trans.gameObject;
            return null;
        }
    }

    protected T GetComponentInTree<T>(string childName) {
        return gameObject.GetComponentInTree<T>(childName);
    }
}
