/// <summary>Marks an update box that works out the sizes of its own fragments.</summary>
internal interface IUpdateBoxFragmentSizeCalculator
{
}
