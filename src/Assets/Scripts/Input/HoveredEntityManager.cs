/*
 * Tracks which entity view the UI treats as hovered, together with a context value, and notifies
 * subscribed handlers whenever that pair changes. SetHoveredEntity applies a new hover at once and
 * cancels any pending clear. ClearHoveredEntity only records a request, which Update carries out
 * after a short delay, so moving straight from one entity to another does not pass through an
 * empty state. Both paths act only while GameManager.Game.IsStatic is true, and
 * InitializeHoveredEntityManager must run before SetHoveredEntity, which reads GameManager without
 * a null check.
 */
namespace Telmetra.StarDynasties.UnityClient.UI.ViewManagement
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Telmetra.StarDynasties.Engine;
    using Telmetra.StarDynasties.Engine.Commands;
    using Telmetra.StarDynasties.Engine.Commands.DataStructures;
    using Telmetra.StarDynasties.Engine.Factories;
    using Telmetra.StarDynasties.Engine.Facade;
    using Telmetra.StarDynasties.Engine.Memory.Pooling;
    using Telmetra.StarDynasties.Engine.Views;
    using Telmetra.StarDynasties.Engine.Views.Views;
    using Telmetra.StarDynasties.Engine.Utility;

    internal class HoveredEntityManager : ExtendedBehaviour
    {
        /// <summary>
        /// Seconds a clear request must wait: with a request at Time.time 10.0, the clear happens
        /// on the first frame after 10.2.
        /// </summary>
        private const float ClearDelayTime = 0.2f;
        public EntityView HoveredEntity { get; private set; }
        public HoveredEntityContext HoveredContext { get; private set; }
        private static readonly ILog Log = LogManager.GetLogger(typeof(HoveredEntityManager));        
        private GameManager GameManager;
        private List<IHoveredEntityChangedHandler> HandlerList = new List<IHoveredEntityChangedHandler>();
        private bool IsPendingClear;
        private float ClearTime;
        /// <summary>
        /// Sender of the last applied hover; ClearHoveredEntity ignores requests from any other
        /// non-null sender.
        /// </summary>
        private object LastSender;
        #region Unity Lifecycle Methods

        /// <summary>
        /// Update is called once per frame
        /// 
        /// This is used to handle deferred hovered entity 
        /// changes.
        /// </summary>
        void Update()
        {
            if (IsPendingClear && ClearTime + ClearDelayTime < Time.time && GameManager != null && GameManager.Game.IsStatic)
            {
				try 
				{
                	ChangeHoveredEntity(null, HoveredEntityContext.Text);
					// Reset only after a successful change, so if the exception below is thrown
					// the clear stays pending and is retried on the next frame.
					this.IsPendingClear = false;
				}
				catch (LockedSimulationDataException e)
				{
					Log.Warn("Caught LockedSimulationDataException while clearning hovered entity at " +
						e.StackTrace);
				}
            }
        }

        #endregion

        #region Control Methods

        public void InitializeHoveredEntityManager(GameManager gameManager)
        {
            this.GameManager = gameManager;
        }

        public void Subscribe(IHoveredEntityChangedHandler handler)
        {
            // Duplicates are ignored, so a handler is notified once per change even if it
            // subscribes repeatedly.
            if (!HandlerList.Contains(handler))
            {
                HandlerList.Add(handler);
            }
        }

        public void Unsubscribe(IHoveredEntityChangedHandler handler)
        {
            HandlerList.Remove(handler);
        }

        public void SetHoveredEntity(object sender, EntityView hoveredEntity, HoveredEntityContext context)
        {
            if (GameManager.Game.IsStatic)
            {
                LastSender = sender;
                ChangeHoveredEntity(hoveredEntity, context);
                this.IsPendingClear = false;
            }
        }

        /// <summary>
		/// Clears the hovered entity so long as nothing else has set the hovered entity since.
        /// </summary>
        public void ClearHoveredEntity(object sender = null)
        {
			if (sender == null || sender == LastSender)
			{
				this.ClearTime = Time.time;
				this.IsPendingClear = true;
				if (Log.IsDebugEnabled)
				{
					Log.Debug("Requested UI Hovered entity clear");
				}
			}
        }

        #endregion

        #region Private Methods

        private void ChangeHoveredEntity(EntityView hoveredEntity, HoveredEntityContext context)
        {
            // Handlers fire only when the entity or the context actually differs; the args carry
            // both the old and the new pair.
            if (hoveredEntity != HoveredEntity || context != HoveredContext)
            {
                // The args come from Get and are disposed when the using block ends, so handlers
                // should not keep them past their call.
                using (var args = HoveredEntityChangedEventArgs.Get(this.HoveredEntity, this.HoveredContext, hoveredEntity, context))
                {
                    HoveredEntity = hoveredEntity;
                    HoveredContext = context;
                    if (Log.IsDebugEnabled)
                        Log.Debug("UI Hovered entity changed to " + (hoveredEntity == null ? "NULL" : hoveredEntity.ToString()) +
                            " (context = " + context + ")");

                    for (int i = 0; i < HandlerList.Count; i++)
                    {
                        HandlerList[i].HoveredEntityChanged(args);
                    }
                }
            }
        }

        #endregion
    }
}
