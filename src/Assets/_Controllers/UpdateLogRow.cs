/*
 * One list-row record: its type, update, faction and up/down connection flags.
 */
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Views;

internal class UpdateLogRow {
    public UpdateLogRowType RowType;
    public VisibleUpdate Update;
    public FactionView Faction;
    public bool ConnectsUp;
    public bool ConnectsDown;
}
