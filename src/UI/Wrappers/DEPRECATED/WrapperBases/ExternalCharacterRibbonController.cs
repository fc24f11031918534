/*
 * Wraps a RevisedCharacterRibbonController child inside a ControlController and forwards ribbon
 * configuration, character and text calls to it. Awake creates the child and
 * InitializeExternalCharacterRibbonController then sizes and initializes it, so that call must
 * come before the ribbon is configured or given a character. The child always fills the wrapper
 * because every rect change is copied onto it. The game object name changes through Awake,
 * initialization and SetCharacter.
 */
#pragma warning disable 618

using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ExternalCharacterRibbonController : ControlController<ICharacterRibbonSubController>, ICharacterRibbonController
{
    private RevisedCharacterRibbonController CharacterRibbon;

    public ExternalCharacterRibbonController()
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
            // Places the child at the wrapper's origin with the wrapper's size. For example, a
            // 300×40 rect gives the child (0, 0, 300, 40), whatever the wrapper's own position.
            CharacterRibbon.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, value.Width, value.Height));
        }
    }

    private void Awake()
    {
        name = "Character Ribbon Wrapper (Uninitialized)";
        CharacterRibbon = UIFactory.CreateWithComponent<RevisedCharacterRibbonController>(gameObject);
    }

    public void InitializeExternalCharacterRibbonController(GameManager gameManager, ICharacterRibbonSubController subController, Rect rect)
    {
        InitializeControlController(gameManager, subController, rect);

        CharacterRibbon.gameObject.SetPositionInFixedParent(new Rect(0.0f, 0.0f, rect.width, rect.height));

        // Reads the inherited GameManager property, not the gameManager argument, so it depends on
        // the call above having run first.
        CharacterRibbon.InitializeRevisedCharacterRibbonController(GameManager);
        name = "Character Ribbon Wrapper (Initialized)";
    }

    public void ConfigureRibbon(params CharacterRibbonSection[] sections)
    {
        CharacterRibbon.ConfigureRibbon(sections);
    }

    public void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime)
    {
        CharacterRibbon.SetCharacter(character, contrastCharacter, atTime);

        if (character is null)
        {
            name = "Character Ribbon Wrapper";
        }
        else
        {
            // Uses the character's string form in the name.
            name = $"Character Ribbon ({character})";
        }
    }

    public void SetText(LazyText text)
    {
        CharacterRibbon.SetText(text);
    }

    public override void Release()
    {
        base.Release();
    }
}
