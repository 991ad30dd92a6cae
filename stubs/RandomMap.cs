// Stand-in for the game's random-map engine: it records what a map script sets up instead of building a game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Vector<T>
{
    public T X;
    public T Z;
}

public class Class
{
    public Class(string name)
    {
    }
}

public class TerrainData
{
}

public class AnimalCollective
{
}

public enum TerrainPickerRegionType
{
}

public record Unit(int ID, int Player, string Name, float X, float Z, float Angle, float Scatter);

public class Trigger
{
    public int ID;
    public string Name;
    public bool Active, RunImmediately, Loop;
    public List<string> Conditions = new List<string>();
    public List<string> Effects = new List<string>();
}

public abstract class RandomMap
{
    // ### Host settings: given before the script is created
    public static Dictionary<string, object> Variables = new Dictionary<string, object>();
    public static HashSet<int> HumanPlayers = new HashSet<int> { 1 };
    public static float MapSizeX = 340f, MapSizeZ = 340f;

    // ### The record of what the script set up
    public static List<string> Calls;
    public static List<Unit> Units;
    public static List<Trigger> Triggers;
    public static Dictionary<(int, string), string> Replacements;
    public static Dictionary<int, int> Teams;
    private static Trigger current;
    private static readonly Random random = new Random();

    protected RandomMap()
    {
        Calls = new List<string>();
        Units = new List<Unit>();
        Triggers = new List<Trigger>();
        Replacements = new Dictionary<(int, string), string>();
        Teams = new Dictionary<int, int>();
        current = null;
    }

    public abstract void Main();

    private static void Append(List<string> list, string name, params object[] args)
    {
        list.Add(name + "(" + string.Join(", ", args.Select(a =>
            Convert.ToString(a, CultureInfo.InvariantCulture))) + ")");
    }

    // ### Settings and map
    public T VariableGet<T>(string name, T defaultValue) =>
        Variables.TryGetValue(name, out object value) ? (T)value : defaultValue;
    public bool IsPlayerHuman(int player) => HumanPlayers.Contains(player);
    public float XMetersToFraction(float metres) => metres / MapSizeX;
    public float ZMetersToFraction(float metres) => metres / MapSizeZ;
    public float DegreesToRadians(float degrees) => degrees * MathF.PI / 180f;
    public int RandInt(int min, int max) => random.Next(min, max + 1);
    public float RandFloat(float min, float max) => min + (float)random.NextDouble() * (max - min);
    public string GetTriggerLocationString(float x, float z) =>
        string.Format(CultureInfo.InvariantCulture, "{0},0,{1}", x, z);
    public void SetStatusText(string text, float seconds) => Append(Calls, "SetStatusText", text, seconds);
    public void InitializeFromScenario(string scenario) => Append(Calls, "InitializeFromScenario", scenario);
    public void SetCameraLocation(float xFraction, float zFraction) =>
        Append(Calls, "SetCameraLocation", xFraction, zFraction);
    public void AddObjectReplacement(int player, string name, string replacement) =>
        Replacements[(player, name)] = replacement;
    public void SetPlayerTeam(int player, int team) => Teams[player] = team;

    // ### Triggers
    public static int CreateTrigger(string name, bool active = true, bool runImmediately = false,
                                    bool loop = false)
    {
        current = new Trigger
        {
            ID = Triggers.Count, Name = name, Active = active, RunImmediately = runImmediately, Loop = loop
        };
        Triggers.Add(current);
        return current.ID;
    }

    public void SwitchToTrigger(int id) => current = Triggers[id];

    public void TriggerCondition_Timer(float seconds) => Append(current.Conditions, "Timer", seconds);
    public void TriggerCondition_PlayerUnitCountCoop(int player, int coopPlayer, string unit, string op,
                                                     int count) =>
        Append(current.Conditions, "PlayerUnitCountCoop", player, coopPlayer, unit, op, count);
    public void TriggerCondition_QuestVarCheck(string name, string op, int value) =>
        Append(current.Conditions, "QuestVarCheck", name, op, value);
    public void TriggerCondition_UnitsInRange(int player, string unitType, int unitID, float radius) =>
        Append(current.Conditions, "UnitsInRange", player, unitType, unitID, radius);

    public void TriggerEffect_ShowProtip(string tip) => Append(current.Effects, "ShowProtip", tip);
    public void TriggerEffect_UnitImmediateGarrison(int unitID, int containerID) =>
        Append(current.Effects, "UnitImmediateGarrison", unitID, containerID);
    public void TriggerEffect_MoveToPoint(int unitID, string loc, int arrivalTrigger, string queued) =>
        Append(current.Effects, "MoveToPoint", unitID, loc, arrivalTrigger, queued);
    public void TriggerEffect_UnitCreate(int player, string unit, string loc) =>
        Append(current.Effects, "UnitCreate", player, unit, loc);
    public void TriggerEffect_FlareMinimap(int player, float seconds, string loc, string team) =>
        Append(current.Effects, "FlareMinimap", player, seconds, loc, team);
    public void TriggerEffect_Ungarrison(int unitID) => Append(current.Effects, "Ungarrison", unitID);
    public void TriggerEffect_AIFunc(int player, string function, int value) =>
        Append(current.Effects, "AIFunc", player, function, value);
    public void TriggerEffect_QuestVarSet(string name, int value) =>
        Append(current.Effects, "QuestVarSet", name, value);
    public void TriggerEffect_QuestVarModify(string name, string op, int value) =>
        Append(current.Effects, "QuestVarModify", name, op, value);
    public void TriggerEffect_ConvertUnit(int unitID, int player) =>
        Append(current.Effects, "ConvertUnit", unitID, player);
    public void TriggerEffect_GrantResource(int player, string resource, int amount) =>
        Append(current.Effects, "GrantResource", player, resource, amount);
    public void TriggerEffect_SetTechStatus(int player, int techID, int status) =>
        Append(current.Effects, "SetTechStatus", player, techID, status);
    public void TriggerEffect_ShowCounter(string questVar, float xFraction, float zFraction) =>
        Append(current.Effects, "ShowCounter", questVar, xFraction, zFraction);
    public void TriggerEffect_AddObjective(int player, string textKey) =>
        Append(current.Effects, "AddObjective", player, textKey);
    public void TriggerEffect_PlayerDefeat(int player) => Append(current.Effects, "PlayerDefeat", player);
}
