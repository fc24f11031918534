/*
 * Adapts an EntityCardController child to the external entity card interface, with CS0618 obsolete
 * warnings silenced. The card is stretched to fill the wrapper, so it follows the wrapper's size
 * without a Rect override. Set forwards the entity and time to the card and renames the wrapper.
 */
#pragma warning disable 618

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class ExternalEntityCardController : ControlController<IEntityCardSubController>, IEntityCardController
{
    private EntityCardController Card;

    public ExternalEntityCardController()
    {
    }

    private void Awake()
    {
        name = "Entity Card Wrapper";
        Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
        // Anchors from 0 to 1 on both axes make the card fill its parent.
        Card.gameObject.SetCustomStretch(0.0f, 0.0f, 1.0f, 1.0f);
    }

    public void InitializeExternalEntityCardController(GameManager gameManager, IEntityCardSubController subController, UnityEngine.Rect rect)
    {
        InitializeControlController(gameManager, subController, rect);

        Card.InitializeEntityCardController(GameManager, true, true);
    }

    public void Set(EntityView entity, CharacterView contrastCharacter, WorldTime atTime)
    {
        // contrastCharacter is accepted but not passed on to the card.
        Card.Set(entity, atTime);

        if (entity is null)
        {
            name = "Entity Card Wrapper";
        }
        else
        {
            name = $"Entity Card Wrapper ({entity.GetName(false)})";
        }
    }
}
