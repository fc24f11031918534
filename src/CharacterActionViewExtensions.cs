using Telmetra.StarDynasties.Engine.Actions;

/// <summary>
/// Extension methods for the <see cref="CharacterActionView"/>.
/// </summary>
internal static class CharacterActionViewExtensions
{
    #region Methods (1) 

    // Public Methods (1) 

    /// <summary>
    /// Returns true if the action cannot be taken at this moment.
    /// </summary>
    /// <param name="actionView">The <see cref="CharacterActionView"/>.</param>
    public static bool IsDisabled(this CharacterActionView actionView)
    {
        // Disabled if either check fails, so a valid action the character cannot pay for is still
        // disabled.
        return !actionView.IsValid || !actionView.CanPayCost;
    }

    #endregion Methods 
}
