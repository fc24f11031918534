/*
 * Checks that saves are grouped by dynasty ID, listed again after a reread from disk, marked as
 * autosaves or not, and deleted one at a time or a dynasty at once. The test runs with the current
 * directory set to a fresh temporary folder, which the finally block restores and then deletes
 * whatever the outcome.
 */
using System.IO;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Xunit;

namespace StarDynasties.Tests.Game
{
    [Collection("Game session")]
    public class SaveFileManagerTests
    {
        /// <summary>
        /// Blocks on the task's result; every game gets the same names, so only the seed tells two
        /// games apart.
        /// </summary>
        private static Telmetra.StarDynasties.Engine.Game NewGame(int seed) =>
            new GameLoader().CreateGame(new GameConfig { Seed = seed, FactionName = "the Halis Union", HouseName = "House Halis", CharacterName = "Cira Halis" }).Result;

        [Fact]
        public void SavesAreListedByTheirDynastyAndDeletedWithIt()
        {
            string cwd = Directory.GetCurrentDirectory(), folder = Directory.CreateTempSubdirectory("stardynasties-saves-").FullName;
            try
            {
                Directory.SetCurrentDirectory(folder);
                var a = NewGame(1);
                var b = NewGame(2);
                var manager = new SaveFileManager();
                manager.Save(a);
                manager.Save(b); // the same faction name: a file of its own
                // Reloading a's file and saving the loaded game gives dynasty a its second save,
                // which the count of 2 below relies on.
                var continued = new GameLoader().LoadGame(manager.GetFilename(manager.GetDynasties().Single(d => d.ID == a.ID))).Result;
                manager.Save(continued);
                // Dynasty b now has one plain save and one autosave, so its sorted IsAutosave
                // values are false, true.
                manager.Autosave(b);

                // The load menu reads the saves again from the disk.
                manager.RefreshSaveFileDictionary();
                var dynasties = manager.GetDynasties().ToList();
                // Both sides are sorted, so the order in which dynasties are listed is not
                // checked.
                Assert.Equal(new[] { a.ID, b.ID }.OrderBy(id => id), dynasties.Select(d => d.ID).OrderBy(id => id));
                var savesOfA = manager.GetSaves(dynasties.Single(d => d.ID == a.ID)).ToList();
                var savesOfB = manager.GetSaves(dynasties.Single(d => d.ID == b.ID)).ToList();
                Assert.Equal(2, savesOfA.Count);
                Assert.All(savesOfA, s => Assert.Equal(a.ID, s.ID));
                Assert.Equal(new[] { false, true }, savesOfB.Select(manager.IsAutosave).OrderBy(x => x));
                // Two saves per dynasty give four distinct file names, each present on disk.
                Assert.Equal(4, savesOfA.Concat(savesOfB).Select(manager.GetFilename).Distinct().Count(File.Exists));

                // The names are taken before deletion, since the saves they come from are removed.
                string deleted = manager.GetFilename(savesOfA[0]), kept = manager.GetFilename(savesOfA[1]);
                manager.Delete(savesOfA[0]);
                // One of b's saves is enough to remove the whole dynasty.
                manager.DeleteDynasty(savesOfB[0]);
                Assert.False(File.Exists(deleted));
                manager.RefreshSaveFileDictionary();
                Assert.Equal(a.ID, Assert.Single(manager.GetDynasties()).ID);
                Assert.Equal(kept, manager.GetFilename(Assert.Single(manager.GetSaves(manager.GetDynasties().Single()))));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                // Recursive, so the save files written inside go with the folder.
                Directory.Delete(folder, true);
            }
        }
    }
}
