using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.FrontEnd.FamilyTree
{
	/// <summary>
	/// A class to sort characters that should be placed closer to the central character vs. ones that
	/// should be included in the diagram.  Sort criteria is first (a) kin distance to the central
	/// character, and then (b) a cached importance heuristic, higher importance first.
	/// </summary>
	class KinComparer : IComparer<CharacterView>
	{
		private CharacterView CentralCharacter;
		private int MaxKinDistance;
		private IList<CharacterView> SeenList;

		// this is important for optimization - we do a lot of lookups with this and recalculating the heuristic is pricey
		private Dictionary<CharacterView, float> CachedImps = new Dictionary<CharacterView, float>();

		public int Compare(CharacterView x, CharacterView y)
		{
			int xKinDist = CentralCharacter.KinDistanceTo(x);
			int yKinDist = CentralCharacter.KinDistanceTo(y);
			if (xKinDist < yKinDist)
				return -1;
			if (yKinDist < xKinDist)
				return 1;

			float xImp = GetImportanceHeuristic(x);
			float yImp = GetImportanceHeuristic(y);
			if (xImp > yImp)
				return -1;
			if (yImp > xImp)
				return 1;

			return 0;
		}

		public void Reset(CharacterView centralCharacter, int maxKinDistance, IList<CharacterView> seenList)
		{
			CentralCharacter = centralCharacter;
			MaxKinDistance = maxKinDistance;
			SeenList = seenList;

			ClearCache();
		}

		public void ClearCache()
		{
			CachedImps.Clear();
		}

		public float GetImportanceHeuristic(CharacterView x)
		{
			float imp;
			if (!CachedImps.TryGetValue(x, out imp))
			{
				imp = (float)x.GetImportanceHeuristic(CentralCharacter, MaxKinDistance, SeenList);
				CachedImps[x] = imp;
			}
			return imp;
		}
	}
}
