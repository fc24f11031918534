/// <summary>Where the hovered entity is being hovered.</summary>
internal enum HoveredEntityContext
{
    Text,
    Portrait
}
