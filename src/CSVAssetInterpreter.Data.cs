using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The lookups and the row fields that the import methods of CSVAssetInterpreter share, and the
/// balance re-read of the buildings (ExperimentalHandler). The lookups are filled from the loaded
/// definitions by SetupDictsCO, keyed by definition name (case-insensitive).
/// </summary>
public partial class CSVAssetInterpreter
{
    public const string BALANCE_FOLDER = "BalanceData/";

    public static Dictionary<string, TraitDefinition> traits_dict = NewDict<TraitDefinition>();
    public static Dictionary<string, LabelDefinition> labels_dict = NewDict<LabelDefinition>();
    public static Dictionary<string, CreatureSpecialStateDefinition> creature_ss_dict = NewDict<CreatureSpecialStateDefinition>();
    public static Dictionary<string, BuildingSpecialStateDefinition> building_ss_dict = NewDict<BuildingSpecialStateDefinition>();
    public static Dictionary<string, ResourceType> resource_dict = NewDict<ResourceType>();
    public static Dictionary<string, ResourceTrait> resource_trait_dict = NewDict<ResourceTrait>();
    public static Dictionary<string, BuildingDefinition> building_dict = NewDict<BuildingDefinition>();
    public static Dictionary<string, BuildingTrait> building_trait_dict = NewDict<BuildingTrait>();
    public static Dictionary<string, CreatureDefinition> creature_dict = NewDict<CreatureDefinition>();
    public static Dictionary<string, ScaleDefinition> scales_dict = NewDict<ScaleDefinition>();
    public static Dictionary<string, MorphDefinition> morph_dict = NewDict<MorphDefinition>();
    public static Dictionary<string, TerrainDefinition> terrain_dict = NewDict<TerrainDefinition>();
    public static Dictionary<string, TerrainTrait> terrain_trait_dict = NewDict<TerrainTrait>();
    private static Dictionary<string, ClassDefinition> class_dict = NewDict<ClassDefinition>();
    private static Dictionary<string, JobDefinition> job_dict = NewDict<JobDefinition>();
    private static Dictionary<string, RaceDefinition> race_dict = NewDict<RaceDefinition>();
    private static Dictionary<string, VipDefinition> vip_dict = NewDict<VipDefinition>();

    // Columns of the event row being imported.
    public static string eventSelectType = "";
    public static string eventSelectBonus = "";
    public static string eventSelectMinTargets = "";
    public static string eventEffectType = "";
    public static string eventEffectTarget = "";
    public static string eventEffectSubtype = "";
    public static string eventEffectBonus = "";
    public static string scaleStr_1 = "";
    public static string scaleStr_2 = "";
    public static float scalechange_value_1;
    public static float scalechange_value_2;
    public static bool scaleBonus_1;
    public static bool scaleBonus_2;
    /// <summary>
    /// The effects the current row asks for; the ones left on the event prefab but not wanted are
    /// removed after the row.
    /// </summary>
    public static List<EventEffect> wantedEffects = new List<EventEffect>();

    private static Dictionary<string, T> NewDict<T>()
    {
        return new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
    }

    private static void Fill<T>(Dictionary<string, T> dict) where T : ScriptableObject
    {
        dict.Clear();
        foreach (var def in DataLoader.LoadAll<T>())
        {
            dict[def.name] = def;
        }
    }

    /// <summary>
    /// Fills the lookups from the loaded definitions.
    /// </summary>
    public static IEnumerator SetupDictsCO()
    {
        DataLoader.EnsureLoaded();
        yield return null;
        Fill(traits_dict);
        Fill(labels_dict);
        Fill(creature_ss_dict);
        Fill(building_ss_dict);
        Fill(resource_dict);
        Fill(resource_trait_dict);
        Fill(building_dict);
        Fill(building_trait_dict);
        Fill(creature_dict);
        Fill(scales_dict);
        Fill(morph_dict);
        Fill(terrain_dict);
        Fill(terrain_trait_dict);
        Fill(class_dict);
        Fill(job_dict);
        Fill(race_dict);
        Fill(vip_dict);
        yield return null;
    }

    static ClassDefinition GetClass(string className) => class_dict.SafeGet(className);

    static JobDefinition GetJob(string jobName) => job_dict.SafeGet(jobName);

    static RaceDefinition GetRace(string raceName) => race_dict.SafeGet(raceName);

    static VipDefinition GetVip(string vipName) => vip_dict.SafeGet(vipName);

    /// <summary>
    /// An empty or non-numeric cell counts as 0.
    /// </summary>
    static int ParseInt(string s)
    {
        if (string.IsNullOrEmpty(s)) return 0;
        int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
        return value;
    }

    /// <summary>
    /// The scale column holds the scale's name in any case and spacing: "War " -> "war".
    /// </summary>
    static string ParseScaleName(string s)
    {
        return (s ?? "").Trim().Replace(' ', '_').ToLower();
    }

    /// <summary>
    /// The sheet gives scale changes as fractions of a step (0.5, -1.5...); the game uses whole
    /// steps, rounded away from zero.
    /// </summary>
    static float ConvertScaleEffect(float value)
    {
        return (float)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// The text of a balance sheet: Resources/BalanceData/{version}/{fileName}; empty when absent.
    /// </summary>
    public static string ReadBalanceData_LoadFileOnly(string fileName, string balanceVersion)
    {
        TextAsset asset = Resources.Load<TextAsset>(BALANCE_FOLDER + balanceVersion + "/" + fileName);
        if (asset == null)
        {
            Debug.LogWarning("No balance data " + fileName + " for version " + balanceVersion);
            return string.Empty;
        }
        return asset.text;
    }

    /// <summary>
    /// Applies a buildings balance sheet (grid[column, row]): row 0 names the fields, column 0 the
    /// building; each other cell sets that field of that building definition when the field is a
    /// number, a flag, a text or an enum. Unknown buildings and columns are skipped.
    /// </summary>
    public static void ReadBuildings(bool runtime, string balanceVersion, bool verbose, string[,] grid)
    {
        if (grid == null) return;
        int nColumns = grid.GetLength(0);
        int nRows = grid.GetLength(1);
        if (nColumns < 2 || nRows < 2) return;

        FieldInfo[] fields = new FieldInfo[nColumns];
        for (int x = 1; x < nColumns; x++)
        {
            string header = (grid[x, 0] ?? "").Trim();
            if (header.Length == 0) continue;
            fields[x] = typeof(BuildingDefinition).GetField(header, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
        }

        for (int y = 1; y < nRows; y++)
        {
            string buildingName = (grid[0, y] ?? "").Trim();
            if (buildingName.Length == 0) continue;
            BuildingDefinition def = building_dict.SafeGet(buildingName);
            if (def == null)
            {
                if (verbose) Debug.LogWarning("Balance " + balanceVersion + ": no building " + buildingName);
                continue;
            }

            for (int x = 1; x < nColumns; x++)
            {
                FieldInfo field = fields[x];
                string cell = grid[x, y];
                if (field == null || string.IsNullOrEmpty(cell)) continue;
                if (TryConvertCell(cell.Trim(), field.FieldType, out object value))
                {
                    field.SetValue(def, value);
                }
                else if (verbose)
                {
                    Debug.LogWarning("Balance " + balanceVersion + ": cannot read " + cell + " for " + buildingName + "." + field.Name);
                }
            }
            def.AvailableResourceExchangesList.Clear();
            def.RefreshAllTraits();
        }
    }

    private static bool TryConvertCell(string cell, Type type, out object value)
    {
        value = null;
        if (type == typeof(string))
        {
            value = cell;
            return true;
        }
        if (type == typeof(int))
        {
            bool ok = int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i);
            value = i;
            return ok;
        }
        if (type == typeof(float))
        {
            bool ok = float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out float f);
            value = f;
            return ok;
        }
        if (type == typeof(bool))
        {
            string lower = cell.ToLower();
            value = lower == "true" || lower == "1" || lower == "yes" || lower == "x";
            return true;
        }
        if (type.IsEnum)
        {
            try
            {
                value = Enum.Parse(type, cell, true);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
        return false;
    }
}
