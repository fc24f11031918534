/*
 * Pooled event data that carries the newly contrasted character and whether it overrides local
 * contrast. Get takes an instance through the pool and fills both values; OnRelease drops the
 * character reference when the instance goes back.
 */
using Memory.PoolGeneration;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Views;

[PooledType]
internal class ContrastedCharacterChangedEventArgs : DisposablePooledObject
{
	public CharacterView ContrastedCharacter { get; private set; }
	public bool OverridesLocalContrast { get; private set; }

	private ContrastedCharacterChangedEventArgs()
	{
	}

	public static ContrastedCharacterChangedEventArgs Get(CharacterView contrastedCharacter, bool overridesLocalContrast)
	{
		var result = Get(() => new ContrastedCharacterChangedEventArgs(), 128);

		result.ContrastedCharacter = contrastedCharacter;
		result.OverridesLocalContrast = overridesLocalContrast;

		return result;
	}

	/// <summary>
	/// OverridesLocalContrast is not reset, because every Get overwrites it.
	/// </summary>
	protected override void OnRelease()
	{
		ContrastedCharacter = null;
	}
}
