/*
 * Applies a list of suggested info entries by acting on the first entry only. It focuses that
 * entry's entity in the left panel and, when the left panel supports sub tabs, opens the first
 * info type in the entry's sequence. Problems are logged as warnings instead of thrown.
 * InitializeSuggestedInfoDispatcher must run first to cache the entity view manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Views.Views;
using log4net;

internal class SuggestedInfoDispatcher : ExtendedBehaviour {

    private GameManager GameManager;
    private EntityViewManager EntityViewManager;

    public void InitializeSuggestedInfoDispatcher(GameManager gameManager) {

        GameManager = gameManager;
        EntityViewManager = GameManager.EntityViewManager;
    }

    public void Dispatch(List<SuggestedInfoView> suggestedInfoList) {

        // An empty list does nothing.
        if (suggestedInfoList.Count > 0) {

            // Show the first defined entity in the left panel.
            if (EntityViewManager.LeftEntity != suggestedInfoList[0].EntityView) {
                // Focus is requested only when the entity is not already the left entity.
                EntityViewManager.Focus(suggestedInfoList[0].EntityView, true);
            }
            // Checked after focusing, so a null left panel means focusing left no panel to open a
            // sub panel in.
            if (GameManager.PanelManager.LeftPanelController == null) {
                Log.Warn("Could not focus on entity defined in Suggested Info (" + suggestedInfoList[0].EntityView + ")");
            }
            else {

                // Show the first defined info panel in left panel.
                var infoType = suggestedInfoList[0].InfoSequence.FirstOrDefault();
                // An entry with an empty info sequence leaves the left panel on whatever sub panel
                // it already shows.
                if (infoType != null) {
                    var subTabbablePanel = GameManager.PanelManager.LeftPanelController as ISubTabbableEntityPanel;
                    if (subTabbablePanel == null) {
                        Log.Warn("Expecting left panel of type ISubTabbableEntityPanel (actually " + GameManager.PanelManager.LeftPanelController.GetType().Name + ")");
                    }
                    else {
                        subTabbablePanel.SetSubPanel(infoType);
                    }
                }
            }
        }
    }

    private void OpenSubPanel(EntityView entityView, Type subPanelType) {

        // Determine whether to open the sub panel in the left or the right.
        ExtendedBehaviour panelController;
        // The sub panel opens on the left when the entity is the left entity, and on the right for
        // any other entity.
        if (EntityViewManager.LeftEntity == entityView) {
            panelController = GameManager.PanelManager.LeftPanelController;
        }
        else {
            panelController = GameManager.PanelManager.RightPanelController;
        }

        GameManager.EntityViewManager.ShowSubPanel(entityView, panelController, subPanelType);
    }

    private static ILog Log = LogManager.GetLogger(typeof(SuggestedInfoDispatcher));
}
