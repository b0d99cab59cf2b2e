/*
 * Keeps one instance, carried across scenes, that holds float settings and stats plus string
 * settings, stored in binary files under Application.persistentDataPath. The first instance's
 * Awake loads the files and fills a default for every Setting except Null, while any later
 * instance destroys itself. Loading also either restores the saved order of minigame scenes into
 * the MiniGames asset or shuffles a new order, saves it and resets MinigameMask. The static
 * accessors work through the single instance; SaveOptions writes the two settings files and
 * SynchStats uploads stats through SteamHandler.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Settings : MonoBehaviour
{
    /// <summary>
    /// File names joined to Application.persistentDataPath: float settings, string settings and the
    /// minigame scene order.
    /// </summary>
    private const string SETTINGS_FILE = "sradsol.rad";
    private const string STRING_SETTINGS_FILE = "sradsol.srad";
    private const string GAMES_SETTINGS_FILE = "sradsol.games";
    public delegate void GameSettingChangeHandler(Setting s);

    public enum Setting
    {
        /// <summary>
        /// Members are saved as their int values, so reordering or inserting members changes what
        /// existing save files mean.
        /// </summary>
        Null = 0,
        Flashing,
        Sound,
        Wins,
        Time,
        Games,
        Balls,
        Pallette,
        MouseSense,
        DrawThree,
        StickyMouse,
        Hints,
        WebCam,
        MinigameMask,
        FirstTime,
        Music,
    }

    public enum StringSetting
    {
        Null = 0,
        PlayerName,
    }

    /// <summary>
    /// Raised only by SetSetting; IncrementStat and SetString change values without raising it.
    /// </summary>
    public static event GameSettingChangeHandler OnGameSettingChange;

    Dictionary<Setting, float> settingLookup;
    Dictionary<StringSetting, string> stringLookup;

    [SerializeField]
    private MiniGames games;

    private static Settings __instance;

    void Awake()
    {
        // Only the first instance loads and keeps data; any later copy is destroyed.
        if (__instance == null)
        {
            DontDestroyOnLoad(gameObject);
            __instance = this;
            // Made before loading, since a new shuffle of the game order clears its mask in it.
            if (settingLookup == null)
                settingLookup = new Dictionary<Setting, float>();
            // A settings file that reads fully replaces the dictionary, so the defaults below fill
            // only keys the file lacks.
            loadOptions();
            if (!settingLookup.ContainsKey(Setting.Flashing))
                settingLookup[Setting.Flashing] = 1;
            if (!settingLookup.ContainsKey(Setting.Sound))
                settingLookup[Setting.Sound] = 1;
            if (!settingLookup.ContainsKey(Setting.Music))
                settingLookup[Setting.Music] = 1;
            if (!settingLookup.ContainsKey(Setting.Wins))
                settingLookup[Setting.Wins] = 0;
            if (!settingLookup.ContainsKey(Setting.Time))
                settingLookup[Setting.Time] = 0;
            if (!settingLookup.ContainsKey(Setting.Games))
                settingLookup[Setting.Games] = 0;
            if (!settingLookup.ContainsKey(Setting.Balls))
                settingLookup[Setting.Balls] = 0;
            if (!settingLookup.ContainsKey(Setting.Pallette))
                settingLookup[Setting.Pallette] = 0;
            if (!settingLookup.ContainsKey(Setting.MouseSense))
                settingLookup[Setting.MouseSense] = 20;
            if (!settingLookup.ContainsKey(Setting.DrawThree))
                settingLookup[Setting.DrawThree] = 1;
            if (!settingLookup.ContainsKey(Setting.StickyMouse))
                settingLookup[Setting.StickyMouse] = 0;
            if (!settingLookup.ContainsKey(Setting.Hints))
                settingLookup[Setting.Hints] = 1;
            if (!settingLookup.ContainsKey(Setting.WebCam))
                settingLookup[Setting.WebCam] = 0;
            if (!settingLookup.ContainsKey(Setting.MinigameMask))
                settingLookup[Setting.MinigameMask] = 0;
            if (!settingLookup.ContainsKey(Setting.FirstTime))
                settingLookup[Setting.FirstTime] = 0;
            if (stringLookup == null)
                stringLookup = new Dictionary<StringSetting, string>();
            if (!stringLookup.ContainsKey(StringSetting.PlayerName))
                stringLookup[StringSetting.PlayerName] = "FRED";
        }
        else
        {
            Destroy(gameObject);
        }
    }



    /// <summary>
    /// Uploads each stat to the leaderboard of its name: Time as whole seconds, the counts as they
    /// are.
    /// </summary>
    internal static void SynchStats()
    {
        string player = CheckString(StringSetting.PlayerName);
        // Time is multiplied by 3600 and floored; for example, 0.25 uploads as 900.
        SteamHandler.uploadScore(Setting.Time.ToString(), Mathf.FloorToInt(CheckSetting(Setting.Time) * 3600f), player);
        foreach (Setting s in new[] { Setting.Wins, Setting.Games, Setting.Balls })
        {
            // Counts are rounded to the nearest integer before upload.
            SteamHandler.uploadScore(s.ToString(), Mathf.RoundToInt(CheckSetting(s)), player);
        }
    }

    /// <summary>
    /// Does nothing without an instance. Writes an int count and then an (int key, float value)
    /// pair per setting, and in the string file an int count and then an (int key, length-prefixed
    /// string) pair, with null written as empty. File.Create replaces any existing file.
    /// </summary>
    public static void SaveOptions()
    {
        if (__instance != null)
        {
            string savePath = Application.persistentDataPath + Path.DirectorySeparatorChar + SETTINGS_FILE;
            string stringPath = Application.persistentDataPath + Path.DirectorySeparatorChar + STRING_SETTINGS_FILE;

            using (BinaryWriter writer = new BinaryWriter(File.Create(savePath)))
            {
                writer.Write(__instance.settingLookup.Count);
                foreach (KeyValuePair<Setting, float> kvp in __instance.settingLookup)
                {
                    writer.Write((int)kvp.Key);
                    writer.Write(kvp.Value);
                }
            }

            using (BinaryWriter writer = new BinaryWriter(File.Create(stringPath)))
            {
                writer.Write(__instance.stringLookup.Count);
                foreach (KeyValuePair<StringSetting, string> kvp in __instance.stringLookup)
                {
                    writer.Write((int)kvp.Key);
                    writer.Write(kvp.Value ?? string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Each file is read into a fresh dictionary that is assigned only after every entry is read,
    /// so a truncated or unreadable file leaves the existing dictionary as it was.
    /// EndOfStreamException is an IOException, so a truncated file is caught here.
    /// </summary>
    static void loadOptions()
    {
        if (__instance != null)
        {
            string savePath = Application.persistentDataPath + Path.DirectorySeparatorChar + SETTINGS_FILE;
            string stringPath = Application.persistentDataPath + Path.DirectorySeparatorChar + STRING_SETTINGS_FILE;
            string gamesPath = Application.persistentDataPath + Path.DirectorySeparatorChar + GAMES_SETTINGS_FILE;

            if (File.Exists(savePath))
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(savePath, FileMode.Open)))
                    {
                        Dictionary<Setting, float> lookup = new Dictionary<Setting, float>();
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; ++i)
                        {
                            // Keys are cast from int without a range check, so the loaded
                            // dictionary keeps whatever ints the file holds.
                            Setting key = (Setting)reader.ReadInt32();
                            lookup[key] = reader.ReadSingle();
                        }
                        __instance.settingLookup = lookup;
                    }
                }
                catch (IOException) { }
                catch (System.FormatException) { }
            }

            if (File.Exists(stringPath))
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(stringPath, FileMode.Open)))
                    {
                        Dictionary<StringSetting, string> lookup = new Dictionary<StringSetting, string>();
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; ++i)
                        {
                            StringSetting key = (StringSetting)reader.ReadInt32();
                            lookup[key] = reader.ReadString();
                        }
                        __instance.stringLookup = lookup;
                    }
                }
                catch (IOException) { }
                catch (System.FormatException) { }
            }

            // The scene order is handled after the settings file, so a reshuffle's MinigameMask
            // reset goes into the loaded dictionary rather than being replaced by it.
            if (File.Exists(gamesPath))
            {
                string[] games = null;
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.Open(gamesPath, FileMode.Open)))
                    {
                        int count = reader.ReadInt32();
                        List<string> lst_games = new List<string>();
                        for (int i = 0; i < count; ++i)
                        {
                            lst_games.Add(reader.ReadString());
                        }
                        games = lst_games.ToArray();
                    }
                }
                catch (IOException) { }
                catch (System.FormatException) { }

                // The saved order is used only if its length matches the asset's; for example, 12
                // saved names against 13 scenes triggers a reshuffle and rewrite.
                if (games != null && games.Length == __instance.games.gameScenes.Length)
                {
                    __instance.games.gameScenes = games;
                }
                else
                {
                    shuffleGameList(gamesPath);
                }
            }
            else
            {
                shuffleGameList(gamesPath);
            }
        }
    }

    /// <summary>
    /// Draws scenes one at a time at random without replacement, which gives every order an equal
    /// chance. It writes the new order as an int count followed by the names, then sets
    /// MinigameMask to 0.
    /// </summary>
    static void shuffleGameList(string path)
    {
        List<string> lst_scenes = new List<string>();
        List<string> lst_random = new List<string>();
        lst_scenes.AddRange(__instance.games.gameScenes);

        while (lst_scenes.Count > 0)
        {
            // The int overload of Random.Range excludes its maximum, so i is always a valid index.
            int i = UnityEngine.Random.Range(0, lst_scenes.Count);
            lst_random.Add(lst_scenes[i]);
            lst_scenes.RemoveAt(i);
        }

        __instance.games.gameScenes = lst_random.ToArray();

        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write(__instance.games.gameScenes.Length);
            foreach (string scene in __instance.games.gameScenes)
            {
                writer.Write(scene ?? string.Empty);
            }
        }
        __instance.settingLookup[Setting.MinigameMask] = 0;
    }

    public static bool CheckSettingBool(Setting s)
    {
        // Returns false without an instance; any nonzero value counts as true.
        return __instance && __instance.settingLookup[s] != 0;
    }

    public static float CheckSetting(Setting s)
    {
        // Awake gives every Setting except Null a value, so a lookup of Null throws unless the
        // file supplied it.
        if (__instance)
            return __instance.settingLookup[s];
        return 0;
    }

    public static void SetSetting(Setting s, bool value)
    {
        // Booleans are stored as 1 or 0.
        SetSetting(s, value ? 1f : 0f);
    }

    public static void SetSetting(Setting s, float value)
    {
        if (__instance)
        {
            __instance.settingLookup[s] = value;

            if (OnGameSettingChange is not null)
                OnGameSettingChange(s);
        }
    }

    /// <summary>
    /// Unlike the setters, this does not check for an instance and raises no event; for example,
    /// Balls 7 becomes 8. The change reaches disk only on SaveOptions.
    /// </summary>
    public static void IncrementStat(Setting s, float value = 1f)
    {
        __instance.settingLookup[s] += value;
    }

    public static string CheckString(StringSetting s)
    {
        if (__instance)
            return __instance.stringLookup[s];
        // Returns an empty string when no instance exists.
        return string.Empty;
    }

    /// <summary>
    /// Raises no change event; the value reaches disk only on SaveOptions.
    /// </summary>
    public static void SetString(StringSetting s, string value)
    {
        if (__instance)
        {
            __instance.stringLookup[s] = value;
        }
    }
}
