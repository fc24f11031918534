using Telmetra.StarDynasties.Engine.Views;

/// <summary>A panel showing an update or decision, as its choice list and description see it.</summary>
internal interface IUpdatePanelController
{
    void Choice_Selected(DecisionView.ChoiceView choiceView);
    void Choice_MousedOver(DecisionView.ChoiceView choiceView);
    void OkButton_Clicked();
    void DetailsButton_Clicked();
}
