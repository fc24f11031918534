#pragma warning disable 618

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

internal class ExternalCharacterCardController : ControlController<ICharacterCardSubController>, ICharacterCardController
{
    private RevisedCharacterCardController CharacterCard;

    public ExternalCharacterCardController()
    {

    }

    public override UIRect Rect
    {
        get
        {
            return base.Rect;
        }

        set
        {
            base.Rect = value;
            // The card is positioned by explicit rect rather than stretch anchors, so it must be
            // resized by hand whenever the wrapper's size changes.
            CharacterCard.gameObject.SetPositionInFixedParent(new UnityEngine.Rect(0.0f, 0.0f, value.Width, value.Height));
        }
    }

    private void Awake()
    {
        name = "Character Card Wrapper (Uninitialized)";
        CharacterCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
    }

    public void InitializeExternalCharacterCardController(GameManager gameManager, ICharacterCardSubController subController, UnityEngine.Rect rect)
    {
        InitializeControlController(gameManager, subController, rect);

        // For example, a 200 × 80 target rect yields a card at (0, 0, 200, 80) inside the wrapper.
        CharacterCard.gameObject.SetPositionInFixedParent(new UnityEngine.Rect(0.0f, 0.0f, rect.width, rect.height));

        // Passes GameManager after InitializeControlController has set it.
        CharacterCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
        name = "Character Card Wrapper (Initialized)";
    }

    public void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime)
    {
        CharacterCard.Set(character, contrastCharacter, atTime);

        // A null character is accepted and only changes the name.
        if (character is null)
        {
            name = "Character Card Wrapper";
        }
        else
        {
            name = $"Character Card ({character})";
        }
    }

    public override void Release()
    {
        base.Release();
    }
}
