// Stand-in for the Star Dynasties engine: names for new characters and houses.
using System;
using System.Linq;

namespace Telmetra.StarDynasties.Engine.Simulation.Appearance
{
    public static partial class CharacterNameGenerator
    {
        internal static readonly string[] MaleNames = { "Aldo", "Bram", "Cato", "Doran", "Evan", "Fenn", "Galen", "Hugo", "Ivo", "Jaro", "Kael", "Lucan", "Mako", "Nils", "Oren", "Pavel" };
        internal static readonly string[] FemaleNames = { "Ada", "Berta", "Cira", "Dana", "Elsa", "Fara", "Gwen", "Hela", "Ilse", "Juna", "Kira", "Lena", "Mira", "Nora", "Orla", "Pia" };
        private static readonly string[] Syllables =
            { "an", "bel", "cor", "da", "el", "fen", "gar", "hal", "is", "jor", "ka", "lun", "mer", "nor", "os",
              "pra", "quin", "ras", "sel", "tor", "ul", "vex", "wyn", "xa", "yor", "zan" };

        public static string GetFirstName(Random random, BiologicalSex sex)
        {
            var names = sex == BiologicalSex.Male ? MaleNames : FemaleNames;
            return names[random.Next(names.Length)];
        }

        public static string GetLastName(Random random) => GetName(random, 2);

        /// <summary>A made-up name of the given number of syllables.</summary>
        internal static string GetName(Random random, int syllables)
        {
            var name = string.Concat(Enumerable.Range(0, syllables).Select(_ => Syllables[random.Next(Syllables.Length)]));
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }
    }
}
