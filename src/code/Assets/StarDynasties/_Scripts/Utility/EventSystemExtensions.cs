using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class EventSystemExtensions {

    /// <summary>
    /// Determine if the mouse location is currently hitting any UI element
    /// </summary>
    /// <returns></returns>
    public static bool IsPointerOverAnyElement(this GameObject canvas) {
        //Reference your top level canvas
        GraphicRaycaster gr = canvas.GetComponent<GraphicRaycaster>();
        if (gr == null)
            throw new Exception("Game Object does not have an attached graphics raycaster");

        //Create the PointerEventData with null for the EventSystem
        PointerEventData ped = new PointerEventData(null);
        //Set required parameters, in this case, mouse position
        ped.position = Input.mousePosition;
        //Create list to receive all results
        var results = new System.Collections.Generic.List<RaycastResult>();
        //Raycast it
        gr.Raycast(ped, results);
        return results.Count > 0;
    }

}
