using UnityEngine;

/// <summary>What a ListViewController asks of the one who fills it: how many rows, of what type and size, and their cells.</summary>
internal interface IListViewController
{
    int GetNumItems();
    string GetCellType(int index);
    Vector2 GetCellSize();
    ExtendedBehaviour CreateCell(string cellType);
    void UpdateCell(int index, ExtendedBehaviour cell);
    void DestroyCell(ExtendedBehaviour cell);
}
