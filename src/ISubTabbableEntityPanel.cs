using System;

/// <summary>An entity panel whose sub-panels are chosen by tabs.</summary>
internal interface ISubTabbableEntityPanel
{
    string LastSelectedTab { get; }
    void SetSubPanel(Type subPanelType);
}
