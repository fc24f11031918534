/*
 * Indexes the save files of the current game version and writes new ones. Saves live in
 * Saves/major.minor/, so files from other minor versions are not listed. Each summary read from a
 * file is kept in two places: grouped by its ID in SaveFileDictionary, where one ID's group forms
 * a dynasty, and mapped to its path in FilenameMap. Save and Autosave choose a path, and the
 * private Save writes the file and re-reads its summary. The query and delete methods work on the
 * two maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Utility;
using static Telmetra.StarDynasties.Engine.GameLoader;
using Views = Telmetra.StarDynasties.Engine.Views.Views;

public class SaveFileManager
{
    private static readonly ILog Log = LogManager.GetLogger(typeof(SaveFileManager));
    private readonly string SavesPath;

    /// <summary>
    /// Summary ID to every save with that ID. Lists that become empty are removed.
    /// </summary>
    private Dictionary<string, List<SavedGameSummary>> SaveFileDictionary;
    private Dictionary<SavedGameSummary, string> FilenameMap;

    public SaveFileManager()
    {
        SavesPath = "Saves/";
        string[] versionNumber = Main.Version.ToString().Split('.');
        // Keeps the first two version parts, so version 2.3.1 gives Saves/2.3/. The version string
        // needs at least two parts.
        SavesPath = SavesPath + versionNumber[0] + "." + versionNumber[1] + "/";
        // Does nothing if the folder already exists.
        Directory.CreateDirectory(SavesPath);

        RefreshSaveFileDictionary();
    }

    public void RefreshSaveFileDictionary()
    {
        SaveFileDictionary = new Dictionary<string, List<SavedGameSummary>>();
        FilenameMap = new Dictionary<SavedGameSummary, string>();

        string[] files = Directory.GetFiles(SavesPath);
        foreach (string filename in files)
        {
            AddToDictionary(filename);
        }
    }

    public void Save(Game game)
    {
        string filename = SavesPath + ((Views.EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + ".sav";
        int count = 0;
        // Picks the first free name. For a faction called Blue Crown it tries BlueCrown.sav, then
        // BlueCrown(1).sav, BlueCrown(2).sav and so on, so a manual save never overwrites an
        // existing file.
        while (Directory.Exists(filename) || File.Exists(filename))
        {
            filename = SavesPath + ((Views.EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + "(" + ++count + ").sav";
        }
        Save(game, filename);
    }

    public void Autosave(Game game)
    {
        // The same path for a given faction every time, so each autosave replaces the previous
        // one.
        string filename = SavesPath + ((Views.EntityView)game.GalaxyView.PlayerFaction).GetName(true).Replace(" ", string.Empty) + "_autosave.sav";
        Save(game, filename);
    }

    private void Save(Game game, string filename)
    {
        // Drops the summaries indexed for this path before writing, so overwriting a file, as
        // Autosave does, leaves no stale entry. ToList is needed because the map is changed inside
        // the loop.
        foreach (SavedGameSummary old in FilenameMap.Where(p => p.Value == filename).Select(p => p.Key).ToList())
        {
            FilenameMap.Remove(old);
            List<SavedGameSummary> oldList;
            if (SaveFileDictionary.TryGetValue(old.ID, out oldList))
            {
                oldList.Remove(old);
                if (oldList.Count == 0)
                {
                    SaveFileDictionary.Remove(old.ID);
                }
            }
        }
        game.Save(filename);
        // The summary is read back from the written file rather than taken from the game object.
        AddToDictionary(filename);
    }

    private void AddToDictionary(string filename)
    {
        SavedGameSummary saveSummary = GameLoader.GetSaveSummary(filename);
        // Files without a readable summary are logged and left out of both maps.
        if (saveSummary != null)
        {
            List<SavedGameSummary> listForThisSave;
            if (SaveFileDictionary.TryGetValue(saveSummary.ID, out listForThisSave))
            {
                listForThisSave.Add(saveSummary);
            }
            else
            {
                SaveFileDictionary[saveSummary.ID] = new List<SavedGameSummary>
                {
                    saveSummary
                };
            }
            FilenameMap[saveSummary] = filename;
        }
        else
        {
            Log.Warn("Couldn't load summary for " + filename);
        }
    }

    public IEnumerable<SavedGameSummary> GetDynasties()
    {
        List<SavedGameSummary> dynasties = new List<SavedGameSummary>();
        foreach (List<SavedGameSummary> savedGameSummaries in SaveFileDictionary.Values)
        {
            // One entry per ID: the summary MaxObject picks by SaveTime. The result is ordered
            // newest first.
            dynasties.Add(savedGameSummaries.MaxObject(s => s.SaveTime));
        }

        return dynasties.OrderByDescending(s => s.SaveTime);
    }

    public IEnumerable<SavedGameSummary> GetSaves(SavedGameSummary saveFromDynasty)
    {
        foreach (List<SavedGameSummary> savedGameSummaries in SaveFileDictionary.Values)
        {
            if (savedGameSummaries.Contains(saveFromDynasty))
            {
                return savedGameSummaries.OrderByDescending(s => s.SaveTime);
            }
        }

        // Null when the summary belongs to no group.
        return null;
    }

    public string GetFilename(SavedGameSummary savedGameSummary)
    {
        // The dictionary indexer throws KeyNotFoundException for a summary that is not indexed.
        // The same holds in Delete.
        return FilenameMap[savedGameSummary];
    }

    public void Delete(SavedGameSummary savedGameSummary)
    {
        string dynId = savedGameSummary.ID;
        string filename = FilenameMap[savedGameSummary];

        File.Delete(filename);
        SaveFileDictionary[dynId].Remove(savedGameSummary);
        if (SaveFileDictionary[dynId].Count == 0)
        {
            SaveFileDictionary.Remove(dynId);
        }
    }

    public void DeleteDynasty(SavedGameSummary savedGameSummary)
    {
        // Copied to a list first because Delete removes items from the same list that GetSaves
        // orders lazily. Changing that list mid-enumeration would throw. The summary must belong
        // to a group, since GetSaves returns null otherwise.
        List<SavedGameSummary> summaries = GetSaves(savedGameSummary).ToList();

        foreach (SavedGameSummary score in summaries)
        {
            Delete(score);
        }
    }

    public bool IsAutosave(SavedGameSummary savedGameSummary)
    {
        string filename;
        if (FilenameMap.TryGetValue(savedGameSummary, out filename))
        {
            // Autosaves are told apart only by this file name suffix. Summaries that are not
            // indexed count as not autosaves.
            return filename.Contains("_autosave.sav");
        }

        return false;
    }
}
