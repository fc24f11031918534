using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;

/// <summary>What holds the update boxes, as a box sees it.</summary>
internal interface IUpdateBoxContainer
{
    void Unbubble(VisibleUpdate update, DecisionView decision);
}
