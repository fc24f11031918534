// Stand-in for Unity: hooks by which the UI components (UnityEngine.UI, TMPro) tell the player loop what
// they show and take typed text. `screen` prints and `click TEXT` finds objects by IShownText.ShownText, and
// points at a text's words where IShownWords draws them;
// `type TEXT` goes to the ITextInput on EventSystem.current.currentSelectedGameObject, else to the first
// active one whose isFocused is true.
namespace UnityEngine
{
    /// <summary>Implemented by a component that shows text (Text, TMP_Text, InputField).</summary>
    public interface IShownText
    {
        string ShownText { get; }
    }

    /// <summary>Implemented by a text that knows where it draws its words (TMP_Text): the world point in the middle of the
    /// words (all its text if null), the first time it shows them after the words after (if given); null if it does not.</summary>
    internal interface IShownWords
    {
        Vector3? PointOf(string words, string after);
    }

    /// <summary>Implemented by a component that takes typed text when focused (InputField, TMP_InputField).</summary>
    public interface ITextInput
    {
        bool isFocused { get; }
        void TypeText(string text);
    }
}
