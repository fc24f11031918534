/// <summary>What a row of the update log shows.</summary>
internal enum UpdateLogRowType
{
    Update,
    NoMatches
}
