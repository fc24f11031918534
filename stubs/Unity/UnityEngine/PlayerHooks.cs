// Stand-in for Unity: hooks by which the UI components (UnityEngine.UI, TMPro) tell the player loop what
// they show and take typed text. `screen` prints and `click TEXT` finds objects by IShownText.ShownText;
// `type TEXT` goes to the ITextInput on EventSystem.current.currentSelectedGameObject, else to the first
// active one whose isFocused is true.
namespace UnityEngine
{
    /// <summary>Implemented by a component that shows text (Text, TMP_Text, InputField).</summary>
    public interface IShownText
    {
        string ShownText { get; }
    }

    /// <summary>Implemented by a component that takes typed text when focused (InputField, TMP_InputField).</summary>
    public interface ITextInput
    {
        bool isFocused { get; }
        void TypeText(string text);
    }
}
