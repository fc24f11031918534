/*
 * Lays out an entity's states as a row of icons sorted by group, each drawn over a dark shadow.
 * UpdateContents counts the gaps between neighbours. CalculateSpacing turns those counts into
 * state and group spacings that fit the bar width. Icons are then created as needed and
 * positioned, and any unused ones are hidden. Set stores the entity and an optional time, then
 * rebuilds.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.States;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Represents states of an entity as icons separated by whitespace
// if they exceed the expected width, then they are compressed
internal class EntityStateBarControl : GalaxyUpdateLinkedBehaviour {
	// Constructor

	private EntityView EntityView;
	private WorldTime AtTime;

	private Vector2 Size;
	private float StateSpacing;
	private float GroupSpacing;
	
	private List<EntityStateIcon> IconList = new List<EntityStateIcon>();
	private List<IEntityState> StateList = new List<IEntityState>();

	private TooltipController TooltipController;


	// Set up

	private void Awake() {
		name = "Entity State Bar";
		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeEntityStateBarControl(GameManager gameManager, Vector2 size, float stateSpacing, float groupSpacing) {
		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);
		Size = size;
		StateSpacing = stateSpacing;
		GroupSpacing = groupSpacing;
		TooltipController.InitializeTooltipController(gameManager);
	}

	public void Set(EntityView entityView, WorldTime atTime = null) {
		EntityView = entityView;
		AtTime = atTime;
		UpdateContents();
	}


	// Methods

	public override void UpdateContents() {
		base.UpdateContents();

		StateList.Clear();
		
		if (EntityView.IsVisible) {
			StateList.AddRange(EntityView.GetStates(AtTime).OrderBy(s => s.Group));
		}

		if (StateList.Count > 0) {
            // state starts at 1 and counts neighbours that share a group, while group counts group
            // changes; groups A,A,B,B give state 3 and group 1.
            int state = 1;
            int group = 0;
            for (int i = 1; i < StateList.Count; i++) {
				if (StateList[i].Group != StateList[i - 1].Group) {
					group++;
				} else {
					state++;
				}
			}

			CalculateSpacing(state, group, out float stateSpacing, out float groupSpacing);
			// Two icons per state, a shadow and a face; the list only grows and is never trimmed.
			while (IconList.Count <= StateList.Count * 2) {
				IconList.Add(UIFactory.CreateWithComponent<EntityStateIcon>(gameObject));
				IconList[IconList.Count - 1].InitializeEntityStateIcon(this);
			}
			float x = 0f;
			for (int i = 0; i < StateList.Count; i++) {
				// State i uses indices 2d and 2d+1 counted from the end, so the first state's pair
				// sits last in the list, and each shadow is at the index just before its face.
				int d = StateList.Count - i - 1;
				IconList[d * 2].gameObject.SetActive(true);
				IconList[d * 2 + 1].gameObject.SetActive(true);
				if (i > 0) {
					if (StateList[i - 1].Group != StateList[i].Group) {
						x += groupSpacing;
					} else {
						x += stateSpacing;
					}
				}
				// The shadow sits one unit right of its face; both are squares with sides equal to
				// the bar height.
				UIFactory.SetPositionInFixedParent(IconList[d * 2].gameObject, new Rect(x + 1, 0, Size.y, Size.y));
				UIFactory.SetPositionInFixedParent(IconList[d * 2 + 1].gameObject, new Rect(x, 0, Size.y, Size.y));

				IconList[d * 2].SetEntityState(StateList[i], true);
				IconList[d * 2 + 1].SetEntityState(StateList[i], false);
			}
		}

		// cleanup
		for (int i = StateList.Count * 2; i < IconList.Count; i++) {
			IconList[i].gameObject.SetActive(false);
		}
	}

	private void CalculateSpacing(int numState, int numGroup, out float stateSpacing, out float groupSpacing) {
		float totalDefaultWidth = StateSpacing * numState + GroupSpacing * numGroup;
		// Example with bar size (100, 10), StateSpacing 12, GroupSpacing 20, state 5, group 1: the
		// default width of 80 fits, so state gaps stay 12 and group gaps absorb the slack, (100 -
		// 60) / 1 = 40. With no groups, the divisor is forced to 1.
		if (totalDefaultWidth <= Size.x) {
			stateSpacing = StateSpacing;
			groupSpacing = (Size.x - numState * StateSpacing) / (numGroup == 0 ? 1 : numGroup);
		} else {
            // Otherwise both gaps shrink in the ratio StateSpacing : GroupSpacing, so that the
            // state and group gaps fill Size.x - Size.y and leave room for the last icon. Width 50
            // with the same input gives 40 / 5.67 ≈ 7.06 and 40 / 3.4 ≈ 11.76, and 4 × 7.06 +
            // 11.76 = 40.
            stateSpacing = (Size.x - Size.y) / ((numState - 1) + numGroup * GroupSpacing / StateSpacing);
			groupSpacing = (Size.x - Size.y) / (numGroup + ((numState - 1) * StateSpacing / GroupSpacing));
		}
	}


    //
    // Nested classes
    //

    private class EntityStateIcon : ExtendedBehaviour, IPointerClickHandler {

		private EntityStateBarControl BarControl;
		private Image Image;

		private IEntityState EntityState;

		private void Awake() {
			name = "Entity State";
			Image = gameObject.AddComponent<Image>();
		}

		public void InitializeEntityStateIcon(EntityStateBarControl barControl) {
			BarControl = barControl;
		}

		public void OnPointerClick(PointerEventData eventData) {
			// Clicks on an icon whose state has no context object do nothing.
			if (EntityState != null && EntityState.ContextObject != null) {
				BarControl.GameManager.EntityViewManager.HandleClick(EntityState.ContextObject, eventData);
			}
		}

		public void SetEntityState(IEntityState entityState, bool isShadow) {
			EntityState = entityState;
			if (Image != null) {
				Image.SetConcise(entityState.Image);
				if (isShadow) {
					Image.color = new Color(0, 0, 0, 0.75f);
				}
				BarControl.TooltipController.SetTooltipText(gameObject, entityState.SubText);
			}
		}
	}
}
