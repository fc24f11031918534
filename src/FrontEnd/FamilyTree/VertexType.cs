namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// What a vertex of the family tree layout stands for: a character, a couple that children hang from,
	/// or a dummy that carries an edge across a layer.
	/// </summary>
	enum VertexType
	{
		Dummy,
		Character,
		Human = Character,
		Coupling
	}
}
