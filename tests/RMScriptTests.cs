/*
 * Tests run the map script's Main through the stub's static record under each host setting and
 * check the result by reading units by player, name and position in metres and triggers by name
 * with their recorded condition and effect strings. Run resets the host settings before each Main,
 * and building a new RMScript clears the record, so one test can run the script several times and
 * check only the latest run. Expected tech ids, positions and trigger names come straight from
 * what the script must produce, so a change to the map data shows up here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

// Every test runs Main against the engine stand-in's static record, so they all stay in this one class.
public class RMScriptTests
{
    private static void Run(bool flip = false, bool repeatable = false, bool coop = false)
    {
        RandomMap.Variables["isFlipMode"] = flip;
        RandomMap.Variables["isRepeatable"] = repeatable;
        // A fresh set each run, so a co-op run cannot leave player 3 human for the next one.
        RandomMap.HumanPlayers = coop ? new HashSet<int> { 1, 3 } : new HashSet<int> { 1 };
        new RMScript().Main();
    }

    /// <summary>
    /// Matches within 0.01 m on each axis, keeping placement order.
    /// </summary>
    private static List<Unit> UnitsAt(float x, float z) =>
        RandomMap.Units.Where(u => Math.Abs(u.X - x) < 0.01f && Math.Abs(u.Z - z) < 0.01f).ToList();

    private static string[] NamesOf(int player, float x, float z) =>
        UnitsAt(x, z).Where(u => u.Player == player).Select(u => u.Name).ToArray();

    /// <summary>
    /// Builds the expected names in placement order: factory, hero, then the scouts, with null
    /// entries dropped; Start(null, null, "X", 4) gives four X's.
    /// </summary>
    private static string[] Start(string factory, string hero, string scout, int scouts) =>
        new[] { factory, hero }.Where(n => n != null).Concat(Enumerable.Repeat(scout, scouts)).ToArray();

    /// <summary>
    /// Single fails on a missing or duplicated name, so each lookup also checks that trigger names
    /// are unique.
    /// </summary>
    private static Trigger Named(string name) => RandomMap.Triggers.Single(t => t.Name == name);

    private static List<string> Effects() => RandomMap.Triggers.SelectMany(t => t.Effects).ToList();

    /// <summary>
    /// Expects exactly one unit at a node's spot.
    /// </summary>
    private static int NodeAt(float x, float z) => UnitsAt(x, z).Single().ID;

    [Fact]
    public void PlainMapSetsUpMarineAgainstMarkoz()
    {
        Run();

        Assert.Equal(Start("NPC_CityDefenseFactory", "NPC_NorthernHero01", "NPC_MarineScout01", 5),
                     NamesOf(1, 48, 67));
        Assert.Equal(Start("NPC_CityDefenseFactory", "NPC_MarkozHero01", "NPC_MarkozScout01", 5),
                     NamesOf(2, 295, 36));
        // Four resource nodes and three victory nodes.
        Assert.Equal(4, RandomMap.Units.Count(u => u.Name == "NPC_CityDefenseResource"));
        Assert.Equal(3, RandomMap.Units.Count(u => u.Name == "NPC_CityDefenseVictory"));
        Assert.Subset(Effects().ToHashSet(), new HashSet<string>
        {
            "ShowProtip(TIP_B04_CityDefense)", "ShowProtip(TIP_B04_Hero_Reminder_Good)",
            "ShowProtip(TIP_B04_Factory_Reminder)", "AddObjective(1, OBJ_CRETE_Good)"
        });
    }

    [Fact]
    public void FlipModeSwapsSidesAndGivesTheEnemyHeroAndDefenders()
    {
        Run(flip: true);

        Assert.Equal(Start("NPC_CityDefenseFactory", "NPC_MarkozHero01", "NPC_MarkozScout01", 5),
                     NamesOf(1, 29, 44));
        Assert.Equal(Start("NPC_CityDefenseFactory", "NPC_NorthernHero01", "NPC_MarineScout01", 5),
                     NamesOf(2, 299, 46));
        // In flip mode the two nodes are player 2's and the third one is neutral.
        Assert.Equal(2, UnitsAt(286, 194).Single().Player);
        Assert.Equal(2, UnitsAt(280, 92).Single().Player);
        Assert.Equal(0, UnitsAt(131, 108).Single().Player);
        // In flip mode player 1 is Markoz and gets 1652, the same tech player 2 gets in the plain
        // mode.
        Assert.Equal("SetTechStatus(1, 1652, 2)", Named("TopResource_Capture1").Effects.Last());
        // Four defending scouts, replaced by Marine scouts for player 2.
        Assert.Equal(Start(null, null, "NPC_MarineScout01", 4), NamesOf(2, 280, 188));
        Assert.Equal(Start(null, null, "NPC_MarineScout01", 4), NamesOf(2, 275, 87));
        Assert.Subset(Effects().ToHashSet(), new HashSet<string>
        {
            "ShowProtip(TIP_B04_Hero_Reminder_Evil)", "ShowProtip(TIP_B04_Abilities_Reminder_Evil)",
            "AIFunc(2, useHeroAbility, 1)", "AIFunc(2, useHeroAbility, 2)", "AIFunc(2, useHeroAbility, 3)",
            "AddObjective(1, OBJ_CRETE_Evil)"
        });
        Assert.DoesNotContain("ShowProtip(TIP_B04_Hero_Reminder_Good)", Effects());
    }

    [Fact]
    public void CoopAddsTheThirdPlayerToTheHumanTeam()
    {
        Run(coop: true);

        // The co-op player's starting units have no factory; it stands alone nearby, turned by a
        // quarter turn.
        Assert.Equal(Start(null, "NPC_NorthernHero01", "NPC_MarineScout01", 5), NamesOf(3, 94, 37));
        Unit factory = UnitsAt(106, 38).Single();
        Assert.Equal((3, "NPC_CityDefenseFactory"), (factory.Player, factory.Name));
        // Compared to four decimal places.
        Assert.Equal(MathF.PI / 2, factory.Angle, 4);
        Assert.Equal(1, RandomMap.Teams[3]);
        Assert.Equal(2, RandomMap.Teams[2]);
        Assert.Contains("ShowProtip(TIP_B04_Coop_Gameplay)", Effects());
        Assert.Contains("PlayerUnitCountCoop(1, 3, NPC_NorthernHero01, <, 2)",
                        Named("_HERO_RESPAWN_PROTIP").Conditions);
    }

    [Fact]
    public void RepeatableMapSendsThreeDogBoatsAndFewerScouts()
    {
        Run(repeatable: true);

        Assert.Equal(3, NamesOf(1, 48, 67).Count(n => n == "NPC_MarineScout01"));
        Assert.Equal(3, NamesOf(2, 295, 36).Count(n => n == "NPC_MarkozScout01"));
        for (int i = 0; i < 3; i++)
        {
            // Boat i sits at (241 - 10i, 310 - 10i): (241, 310), (231, 300), (221, 290).
            Unit boat = UnitsAt(241 - i * 10, 310 - i * 10).Single();
            Assert.Equal((2, "no_shp_longship"), (boat.Player, boat.Name));
            List<string> garrison = Named("garrison" + i).Effects;
            // Boat i carries 10, 13 or 16 garrisoned units, each effect ending with the boat's id
            // as its container.
            Assert.Equal(10 + i * 3, garrison.Count);
            Assert.All(garrison, effect => Assert.EndsWith(", " + boat.ID + ")", effect));

            Trigger move = Named("moveboat" + i), eject = Named("eject" + i);
            // The slice drops "Timer(" and the closing bracket, so "Timer(200)" parses as 200;
            // boat 0 must leave between 180 and 270 seconds.
            float timer = float.Parse(move.Conditions.Single()[6..^1], CultureInfo.InvariantCulture);
            Assert.InRange(timer, 180 * (i + 1), 180 * (i + 1) + 90);
            // The move names the eject trigger as its arrival trigger, which starts inactive and
            // ungarrisons the boat.
            Assert.Matches($@"^MoveToPoint\({boat.ID}, (75,0,286|206,0,174|158,0,233), {eject.ID}, false\)$",
                           move.Effects[0]);
            Assert.False(eject.Active);
            Assert.Equal("Ungarrison(" + boat.ID + ")", eject.Effects[0]);
        }

        Run(flip: true, repeatable: true);
        Assert.DoesNotContain(RandomMap.Units, u => u.Name == "no_shp_longship");
    }

    [Fact]
    public void NodesTurnNeutralThenGoToTheCapturerWithItsSidesTech()
    {
        Run();

        int top = NodeAt(286, 194);
        // The plain map places this node neutral.
        Assert.Equal(new[] { "QuestVarSet(NodeOwner" + top + ", 0)" }, Named("TopResource_Owner").Effects);
        Trigger neutral = Named("TopResource_Neutral2");
        // Player 2 neutralises only team 1's node, within 16 m, after 3 seconds; capture takes 5.
        Assert.Equal(new[] { $"QuestVarCheck(NodeOwner{top}, ==, 1)",
                             $"UnitsInRange(2, UnitTypeScout1, {top}, 16)", "Timer(3)" },
                     neutral.Conditions);
        Assert.Equal(new[] { $"ConvertUnit({top}, 0)", $"QuestVarSet(NodeOwner{top}, 0)" }, neutral.Effects);
        Assert.True(neutral.Loop);

        Trigger capture = Named("TopResource_Capture1");
        Assert.Equal(new[] { $"QuestVarCheck(NodeOwner{top}, ==, 0)",
                             $"UnitsInRange(1, UnitTypeScout1, {top}, 16)", "Timer(5)" },
                     capture.Conditions);
        // The capture grants player 1 tech 1645 from the Marine list; player 2 gets 1652 from the
        // Markoz list at the same index.
        Assert.Equal(new[] { $"ConvertUnit({top}, 1)",
                             $"QuestVarSet(NodeOwner{top}, 1)", "SetTechStatus(1, 1645, 2)" },
                     capture.Effects);
        Assert.Equal("SetTechStatus(2, 1652, 2)", Named("TopResource_Capture2").Effects.Last());
        // Player 3 is paid 5 gold a second when team 1 holds the node.
        Assert.Contains($"QuestVarCheck(NodeOwner{top}, ==, 1)", Named("TopResource_Gold3").Conditions);
        Assert.Equal("GrantResource(3, Gold, 5)", Named("TopResource_Gold3").Effects.Single());

        // The left node is the one whose capture grants no tech to any player.
        Assert.DoesNotContain(Named("LeftResource_Capture1").Effects, e => e.StartsWith("SetTechStatus"));
        Assert.DoesNotContain(Named("LeftResource_Capture2").Effects, e => e.StartsWith("SetTechStatus"));
    }

    /// <summary>
    /// Each wave becomes its timer, its scout spawns at (309, 0, 13), its AI call and its loop
    /// flag, in creation order.
    /// </summary>
    private static string[] Waves() => RandomMap.Triggers.Where(t => t.Name.StartsWith("AdaptiveWave")).Select(t =>
        $"{t.Conditions.Single()} {t.Effects.Count(e => e == "UnitCreate(2, UnitTypeScout1, 309,0,13)")} " +
        $"{t.Effects.Last()} {t.Loop}")
        .ToArray();

    [Fact]
    public void AdaptiveWavesGrowToTheirCapAndPointGapsSendMore()
    {
        Run();

        Assert.Equal(new[]
        {
            "Timer(45) 5 AIFunc(2, attackWithAdaptiveArmy, 5) False",
            "Timer(90) 8 AIFunc(2, attackWithAdaptiveArmy, 8) False",
            "Timer(135) 11 AIFunc(2, attackWithAdaptiveArmy, 11) False",
            "Timer(180) 14 AIFunc(2, attackWithAdaptiveArmy, 14) False",
            "Timer(225) 15 AIFunc(2, attackWithAdaptiveArmy, 15) True"
        }, Waves());
        foreach ((int gap, int units) in new[] { (6, 3), (12, 6), (20, 10) })
        {
            Trigger attack = Named("PointDifferenceAttack" + gap);
            Assert.Equal($"QuestVarCheck(VictoryPointDifference, >=, {gap})", attack.Conditions.Single());
            // The units spawn effects plus the AI call.
            Assert.Equal(units + 1, attack.Effects.Count);
            Assert.Equal($"AIFunc(2, addToAdaptiveArmy, {units})", attack.Effects.Last());
        }

        int victory = NodeAt(174, 94);
        // Each point for team 2 lowers the shared difference.
        Assert.Equal(new[] { "QuestVarModify(VictoryPointsTeam2, +, 1)",
                             "QuestVarModify(VictoryPointDifference, -, 1)" },
                     Named($"VictoryPoint{victory}_Team2").Effects);

        Run(flip: true, coop: true);
        string[] waves = Waves();
        // With flip and co-op the interval is still 45 seconds, but waves rise to a looping
        // seventh of 21 units.
        Assert.Equal(7, waves.Length);
        Assert.Equal("Timer(315) 21 AIFunc(2, defendWithAdaptiveArmy, 21) True", waves[6]);
        Assert.Equal("Timer(270) 20 AIFunc(2, defendWithAdaptiveArmy, 20) False", waves[5]);
    }

    [Fact]
    public void TrainingCampOpensTheAgeTableOfTheMode()
    {
        Run(coop: true);

        foreach (int player in new[] { 1, 3 })
        {
            List<string> techs = Named("TrainingCamp" + player).Effects;
            // Both human camps set 32 tech statuses.
            Assert.Equal(32, techs.Count);
            // Status 2 marks active techs and 1 obtainable ones, as the capture tests also show.
            Assert.Contains($"SetTechStatus({player}, 2364, 2)", techs);
            Assert.Contains($"SetTechStatus({player}, 2367, 1)", techs);
            Assert.Contains($"SetTechStatus({player}, 1918, 1)", techs);
        }

        Run(flip: true);
        List<string> champion = Named("TrainingCamp1").Effects;
        // Flip mode uses the champion age table instead of the normal one.
        Assert.Contains("SetTechStatus(1, 2468, 1)", champion);
        Assert.DoesNotContain("SetTechStatus(1, 2367, 1)", champion);
        // Without co-op only player 1 gets a camp.
        Assert.DoesNotContain(RandomMap.Triggers, t => t.Name == "TrainingCamp3");
    }

    [Fact]
    public void FortyPointsEndTheGameForTheOtherTeam()
    {
        Run(coop: true);

        Trigger team1 = Named("Team1Victory"), team2 = Named("Team2Victory");
        Assert.Equal("QuestVarCheck(VictoryPointsTeam1, >=, 40)", team1.Conditions.Single());
        Assert.Equal(new[] { "PlayerDefeat(2)" }, team1.Effects);
        Assert.Equal("QuestVarCheck(VictoryPointsTeam2, >=, 40)", team2.Conditions.Single());
        // Team 2's win defeats both human players in co-op.
        Assert.Equal(new[] { "PlayerDefeat(1)", "PlayerDefeat(3)" }, team2.Effects);
        Assert.Contains("ShowCounter(VictoryPointsTeam1, 0.075, 0.075)", Named("VictoryPointCounters").Effects);
    }
}
