using UnityEngine;

/// <summary>Turns its object to face the main camera every frame, as the map's sprites should.</summary>
internal class Billboard : MonoBehaviour
{
    private void LateUpdate()
    {
        transform.rotation = MainManager.MainCamera.transform.rotation;
    }
}
