namespace Telmetra.StarDynasties.UnityClient.UI.ViewManagement
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Telmetra.StarDynasties.Engine;
    using Telmetra.StarDynasties.Engine.Commands;
    using Telmetra.StarDynasties.Engine.Commands.DataStructures;
    using Telmetra.StarDynasties.Engine.Facade;
    using Telmetra.StarDynasties.Engine.Views.Views;

    internal class MapInputHandler : ExtendedBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Significant when handling mobile taps to clear 
        /// selection. Represents the maximum # of pixels
        /// that the finger can move between press and release
        /// and still constitute a tap in order to clear the
        /// selected entity
        /// </summary>
        public float MouseMoveDistanceTolerance;

        private GameManager GameManager;
        #region Unity Lifecycle Methods

        private void Awake()
        {
            this.GameManager = FindObjectOfType<GameManager>();
        }

        #endregion

        #region Input Handlers

        public void OnPointerClick(PointerEventData eventData)
        {
            // Eat taps if we're dragging
            if (Vector2.Distance(eventData.position, eventData.pressPosition) < MouseMoveDistanceTolerance)
            {
				MainManager.AudioManager.PlayEffectSeperately ("ButtonClick");
                this.GameManager.EntityViewManager.ClearFocused(eventData.button == PointerEventData.InputButton.Left);
            }
        }

        #endregion 
    }
}
