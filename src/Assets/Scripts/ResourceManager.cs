/*
 * Looks up Unity assets by name from Resources folders. It keeps one static cache and one ordered
 * list of folder prefixes for each asset type. The constructor registers the prefixes, preloads
 * two sprite sheets and creates the portrait library and the save file manager. The Get methods
 * resolve a name against the cache first and the prefixes second.
 */
using System.Collections.Generic;
using UnityEngine;
using Telmetra.StarDynasties.UnityClient.UI.ViewManagement;

class ResourceManager
{
    public ResourceManager()
    {
        // Registered first, so a name is tried at the Resources root before any subfolder. Prefix
        // order decides which asset wins when several folders hold the same name.
        ResourceCollection<Sprite>.AddPath(string.Empty);
        ResourceCollection<Sprite>.AddPath("Textures/");
        ResourceCollection<Sprite>.AddPath("Icons/");
        ResourceCollection<Sprite>.AddPath("UpdateImages/");
        ResourceCollection<Sprite>.AddPath("FactionEmblems/");

        ResourceCollection<Sprite>.AddPath("UI/");
        
        ResourceCollection<Sprite>.AddPath("Menu/");
        ResourceCollection<Sprite>.AddPath("Images/");

        ResourceCollection<Sprite>.AddPath("Colonies/");

        // Sheets are loaded up front and keyed by each sub-asset's name, so their entries are
        // found in the cache without any folder search.
        ResourceCollection<Sprite>.AddSheet("IconSheet");
        ResourceCollection<Sprite>.AddSheet("Fonts/SpriteAssets/textIcons");

        ResourceCollection<Texture2D>.AddPath("UI/");

        ResourceCollection<Texture2D>.AddPath("NewUI/");
        ResourceCollection<Sprite>.AddPath("NewUI/");
        ResourceCollection<Material>.AddPath("NewUI/");
        
        ResourceCollection<AudioClip>.AddPath("Audio/Effects/");

        PortraitAssetLibrary = new PortraitAssetLibrary();

        SaveFileManager = new SaveFileManager();
    }

    public PortraitAssetLibrary PortraitAssetLibrary { get; private set; }
    public SaveFileManager SaveFileManager { get; private set; }

    public Sprite GetImage(string imageName)
    {
        return ResourceCollection<Sprite>.Get(imageName);
    }

    public Material GetMaterial(string materialName)
    {
        return ResourceCollection<Material>.Get(materialName);
    }

    public Texture2D GetTexture(string textureName)
    {
        return ResourceCollection<Texture2D>.Get(textureName);
    }

    public AudioClip GetSoundEffect(string clipName)
    {
        return ResourceCollection<AudioClip>.Get(clipName);
    }

    /// <summary>
    /// Static per closed type, so Sprite, Texture2D, Material and AudioClip each get their own
    /// prefix list and cache.
    /// </summary>
    private static class ResourceCollection<T> where T : Object
    {
        private static readonly List<string> ResourcePathList = new List<string>();
        private static readonly Dictionary<string, T> LoadedResources = new Dictionary<string, T>();

        public static void AddPath(string path)
        {
            ResourcePathList.Add(path);
        }

        public static void AddSheet(string fileName)
        {
            T[] spritesInFile = Resources.LoadAll<T>(fileName);
            foreach (T sprite in spritesInFile)
            {
                // A later asset with the same name replaces an earlier one.
                LoadedResources[sprite.name] = sprite;
            }
        }

        public static T Get(string name)
        {
            T resource;
            // Misses are not cached. An unknown name searches every prefix again on each call and
            // ends up returning null.
            if (!LoadedResources.TryGetValue(name, out resource))
            {
                // Didn't find it, search the resource path list
                foreach (string path in ResourcePathList)
                {
                    resource = Resources.Load<T>(path + name);
                    if (resource != null)
                    {
                        LoadedResources[name] = resource;
                        break;
                    }
                }
            }
            return resource;
        }
    }
}
