/*
 * Main builds one scenario-based map in a single fixed pass: it loads the scenario, reads the
 * repeatable and flip switches, places start units, players, nodes and victory points, then
 * registers triggers for AI, protips, objectives, adaptive attacks and, in some modes, naval
 * raids. The two flags and the coop check on player 3 are read once and passed down to every
 * helper that branches on mode. Trigger-building follows a pattern where CreateTrigger or
 * SwitchToTrigger selects a trigger and the TriggerCondition and TriggerEffect calls that follow
 * attach to it, so the order of those calls matters. The fields at the end hold tables, counters
 * and node settings kept on the class.
 */
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
    /// <summary>
    /// Every step runs once, in order, and later steps use values set by earlier ones, such as the
    /// start-location lists and the humansInNorth flag.
    /// </summary>
    public override void Main()
    {
        // Basic setup
        SetStatusText("", 0.01f);
        UtilsNC_SetUpAddObjectReplacements();
        InitializeFromScenario("B04\\B04_Arc2_Mode2A_Crete");

        // ####### Script Control Terrain Settings and Variable Initialization ########
        // such as whether this map is repeatable one after another, etc.

        bool isRepeatable = VariableGet("isRepeatable", false);
        // VariableGet takes the variable name and a fallback, so both switches stay false when the
        // variable is unset.
        bool isFlipped = VariableGet("isFlipMode", false);
        // The two lists run in parallel: entry 0 is the first start, entry 1 the far-side start,
        // and entry 2 is added only for coop. Coordinates are given in meters and turned into map
        // fractions on entry.
        List<Vector<float>> startingMarineLocs = new List<Vector<float>>();
        List<Vector<float>> startingMarkozLocs = new List<Vector<float>>();
        startingMarineLocs.Add(new Vector<float> { X = XMetersToFraction(48), Z = ZMetersToFraction(67) });
        startingMarineLocs.Add(new Vector<float> { X = XMetersToFraction(299), Z = ZMetersToFraction(46) });

        startingMarkozLocs.Add(new Vector<float> { X = XMetersToFraction(29), Z = ZMetersToFraction(44) });
        startingMarkozLocs.Add(new Vector<float> { X = XMetersToFraction(295), Z = ZMetersToFraction(36) });

        // Initializes the map using the first start location
        UtilsNC_Initialize(isFlipped, startingMarineLocs[0].X, startingMarineLocs[0].Z);

        // for coop, check if 3rd team is human
        bool humansInNorth = IsPlayerHuman(3);

        // for coop, also add start locations for the 2nd human player
        if (humansInNorth)
        {
            // These third entries are added after UtilsNC_Initialize, which only read entry 0, but
            // before UtilsNC_PlaceStartingUnits, so in coop that call gets three entries per list.
            startingMarineLocs.Add(new Vector<float> { X = XMetersToFraction(94), Z = ZMetersToFraction(37) });
            startingMarkozLocs.Add(new Vector<float> { X = XMetersToFraction(95), Z = ZMetersToFraction(21) });
        }

        // ############# STARTING UNITS ###############
        //sets up starting buildings and units for each player for this mode
        UtilsNC_PlaceStartingUnits(startingMarineLocs, startingMarkozLocs, isFlipped,
                                   isRepeatable);

        //coop, place a factory for the second human player
        if (humansInNorth)
        {
            // The coop factory goes to player 3 at (106, 38) meters and is turned 90 degrees, a
            // few meters east of that player's start point at (94, 37).
            ObjectDef left_cityDefFactoryObj = new ObjectDef("Coop TC");
            left_cityDefFactoryObj.AddItem("NPC_CityDefenseFactory", 1, 0f);
            left_cityDefFactoryObj.SetSpecificPlacementAngle(DegreesToRadians(90));
            left_cityDefFactoryObj.PlaceAtLoc(3, XMetersToFraction(106), ZMetersToFraction(38), 1);
        }

        // ############# PLAYER MANAGEMENT ###############
        UtilsNC_SetUpPlayers(humansInNorth);

        // ############ Training Camp Progression Based On Terrain Setting ########
        UtilsNC_SetUpTrainingCamp(isFlipped, humansInNorth);

        UtilsNC_SetNodeBuildings("NPC_CityDefenseVictory", "NPC_CityDefenseResource", 30, 40);

        // ############# RESSOURCE NODES ###############
        if (!isFlipped)
        {
            // The coordinates match the flip branch exactly. Only Top and Right differ there,
            // where they pass a trailing 2, with 0f and false filling the earlier slots.
            UtilsNC_PlaceResourceNode("CenterResource", XMetersToFraction(131),
                                      ZMetersToFraction(108), "UnitTypeScout1");
            UtilsNC_PlaceResourceNode("LeftResource", XMetersToFraction(107), ZMetersToFraction(184),
                                      "UnitTypeScout1",
                                      DegreesToRadians(90),
                                      true);
            UtilsNC_PlaceResourceNode("TopResource", XMetersToFraction(286), ZMetersToFraction(194),
                                      "UnitTypeScout1");
            UtilsNC_PlaceResourceNode("RightResource", XMetersToFraction(280), ZMetersToFraction(92),
                                      "UnitTypeScout1", DegreesToRadians(45));

            // ############# TOWER NODES ###############
            UtilsNC_PlaceVictoryNode("LeftVictory", XMetersToFraction(155), ZMetersToFraction(170),
                                     "UnitTypeScout1");
            // The victory nodes are placed the same way in both branches.
            UtilsNC_PlaceVictoryNode("MiddleVictory", XMetersToFraction(174), ZMetersToFraction(94),
                                     "UnitTypeScout1");
            UtilsNC_PlaceVictoryNode("RightVictory", XMetersToFraction(234),
                                     ZMetersToFraction(154), "UnitTypeScout1");
        }
        else
        {
            UtilsNC_PlaceResourceNode("CenterResource", XMetersToFraction(131),
                                      ZMetersToFraction(108), "UnitTypeScout1");
            UtilsNC_PlaceResourceNode("LeftResource", XMetersToFraction(107), ZMetersToFraction(184),
                                      "UnitTypeScout1",
                                      DegreesToRadians(90),
                                      true);
            // Unlike the non-flip branch, this call and the next add 2 as the last argument.
            UtilsNC_PlaceResourceNode("TopResource", XMetersToFraction(286), ZMetersToFraction(194),
                                      "UnitTypeScout1", 0f, false, 2);
            UtilsNC_PlaceResourceNode("RightResource", XMetersToFraction(280), ZMetersToFraction(92),
                                      "UnitTypeScout1", DegreesToRadians(45), false, 2);

            // ############# TOWER NODES ###############
            UtilsNC_PlaceVictoryNode("LeftVictory", XMetersToFraction(155), ZMetersToFraction(170),
                                     "UnitTypeScout1");
            UtilsNC_PlaceVictoryNode("MiddleVictory", XMetersToFraction(174), ZMetersToFraction(94),
                                     "UnitTypeScout1");
            UtilsNC_PlaceVictoryNode("RightVictory", XMetersToFraction(234),
                                     ZMetersToFraction(154), "UnitTypeScout1");

            // These are whole meters, not map fractions, and sit a few meters from the Top (286,
            // 194) and Right (280, 92) resource nodes, at (280, 188) and (275, 87).
            List<Vector<int>> humanTowerStarts = new List<Vector<int>>();
            humanTowerStarts.Add(new Vector<int> { X = 280, Z = 188 });
            humanTowerStarts.Add(new Vector<int> { X = 275, Z = 87 });
            UtilsCH_PlaceStartingDefendersAtNodes(humanTowerStarts, 4);
        }

        // ####### VICTORY POINT SETUP ########
        List<Vector<float>> victoryPointOffsets = new List<Vector<float>>();
        // The offsets are map fractions mirrored across the width, since 0.925 = 1 − 0.075, at the
        // same Z near the bottom edge.
        victoryPointOffsets.Add(new Vector<float> { X = 0.075f, Z = 0.075f });
        victoryPointOffsets.Add(new Vector<float> { X = 0.925f, Z = 0.075f });
        UtilsNC_SetUpVictoryPointTriggers(victoryPointOffsets);

        // ############# Script Control AI Settings ###############
        // create a list of units ordering for each player defined by AI personality
        List<int> unitsOrderingForRaceTypesByAIPersonality = new List<int>()
                                                             {0, 0, 0, 1, 1, 1, 2, 2, 2};
        // Nine entries in three runs of three: 0, 1, then 2.
        UtilsNC_CreateAIFuncTrigger(unitsOrderingForRaceTypesByAIPersonality, isFlipped);

        // ############## Game Reminder ProTips ################
        CreateTrigger("PRO_TIP", true, true);
        // The protip becomes an effect of PRO_TIP, the trigger created just above.
        TriggerEffect_ShowProtip("TIP_B04_CityDefense");

        // ############### Win Conditions ##############
        UtilsNC_GlobalObjectives(isFlipped, humansInNorth, "CRETE");

        //isFlipMode is Evil line, if flip mode, create evil ability setup
        if (isFlipped)
        {
            // Only flip mode sets up enemy hero ability triggers.
            UtilsCH_SetUpEnemyHeroAbilityTriggers();
        }

        // ############ ADAPTIVE ATTACK ###############
        UtilsNC_SetUpAdaptiveArmySpawn(5, 3, 45, humansInNorth ? 21 : 15,
                                       new Vector<float> { X = 309f, Z = 13f }, isFlipped);

        // Add Point Difference spawning into the main adaptive attack
        Vector<float> enemyScoutLoc = new Vector<float> { X = 309f, Z = 13f };
        // Same spawn point as the adaptive army. In each of the three pairs the second number is
        // half the first: 6/3, 12/6, 20/10.
        UtilsNC_PointDifferenceAttack(6, 3, enemyScoutLoc);
        UtilsNC_PointDifferenceAttack(12, 6, enemyScoutLoc);
        UtilsNC_PointDifferenceAttack(20, 10, enemyScoutLoc);

        // ################ NAVAL ATTACKS TO CO-OP PLAYER #############

        if (isRepeatable && !isFlipped)
        {
            // where to garrison
            List<Vector<float>> spawnedBoatGarrisonLocs = new List<Vector<float>>();
            // Drop-off points are kept in meters. They are turned into a location string for the
            // boat move and cast to int for the AI calls.
            spawnedBoatGarrisonLocs.Add(new Vector<float> { X = 75f, Z = 286f });
            spawnedBoatGarrisonLocs.Add(new Vector<float> { X = 206f, Z = 174f });
            spawnedBoatGarrisonLocs.Add(new Vector<float> { X = 158f, Z = 233f });

            // produce wave of naval boats
            for (int i = 0; i < 3; i++)
            {
                // The three waves step back 10 meters on both axes: boats at (241, 310), (231,
                // 300) and (221, 290) for player 2.
                ObjectDef piratePlayerBoatDef = new ObjectDef("dogboat" + i);
                piratePlayerBoatDef.AddItem("no_shp_longship", 1, 0f);
                piratePlayerBoatDef.PlaceAtLoc(2, XMetersToFraction(241 - (i * 10)),
                                               ZMetersToFraction(310 - (i * 10)), 1);
                // Each wave has 10 + 3i dogs, so 10, 13 and 16, spread over an 8-unit radius near
                // that wave's boat.
                ObjectDef pirateDogs = new ObjectDef("dogz" + i);
                pirateDogs.AddItem("no_cav_wardog", 10 + (i * 3), 8f);
                pirateDogs.PlaceAtLoc(2, XMetersToFraction(235 - (i * 10)),
                                      ZMetersToFraction(312 - (i * 10)), 1);
                // garrison them
                int boatID = piratePlayerBoatDef.GetUnitPlacedOfPlayer(2);
                // The loop runs over the units actually placed, not the requested count, so every
                // dog placed is garrisoned into this wave's boat.
                CreateTrigger("garrison" + i, true, true);
                for (int x = 0; x < pirateDogs.GetNumberUnitsPlaced(); x++)
                {
                    TriggerEffect_UnitImmediateGarrison(pirateDogs.GetUnitPlaced(x), boatID);
                }

                // trigger that moves the boat
                int moveBoatTrigger = RandomMap.CreateTrigger("moveboat" + i);

                // eject boat move
                int ejectTrigger = CreateTrigger("eject" + i, false, false);

                // determine where to move it
                Vector<float> spawnedBoatGarrisonLoc =
                    spawnedBoatGarrisonLocs[RandInt(0, spawnedBoatGarrisonLocs.Count - 1)];
                // Each wave draws its drop point on its own, so two waves can land at the same
                // spot.
                string loc =
                    GetTriggerLocationString(spawnedBoatGarrisonLoc.X, spawnedBoatGarrisonLoc.Z);

                // wait until it spawns and move it to this location
                SwitchToTrigger(moveBoatTrigger);
                // The delay grows with the wave: i = 0 gives 180 to 270, i = 1 gives 360 to 450,
                // and i = 2 gives 540 to 630.
                TriggerCondition_Timer(180 * (i + 1) + RandFloat(0f, 90f));
                // Arrival at the point fires the eject trigger, which was created with its first two
                // flags false; only this arrival starts the unload step.
                TriggerEffect_MoveToPoint(boatID, loc, ejectTrigger, "false");
                // I need visibility for the player
                TriggerEffect_UnitCreate(1, "Con_SpyglassRevealer_E", loc);
                // Player 1 always gets the revealer and minimap flare at the drop point, and
                // player 3 gets them only in coop.
                TriggerEffect_FlareMinimap(1, 1f, loc, "false");
                if (humansInNorth)
                {
                    TriggerEffect_UnitCreate(3, "Con_SpyglassRevealer_E", loc);
                    TriggerEffect_FlareMinimap(3, 1f, loc, "false");
                }

                // unload and send the boat away
                SwitchToTrigger(ejectTrigger);
                // These effects attach to the eject trigger, so the boat unloads and then heads to
                // the fixed point only after it arrives.
                TriggerEffect_Ungarrison(boatID);
                // Unlike the other locations, this one is a literal three-part string instead of
                // one built with GetTriggerLocationString.
                TriggerEffect_MoveToPoint(boatID, "10,0,330", -1, "false");

                // have the AI tell the barbs to spawn and attack from this boat
                TriggerEffect_AIFunc(2, "setBoatDropOffLocationX", (int)spawnedBoatGarrisonLoc.X);
                // The X and Z are set before whoLetTheDogsOut is called, so the AI has the
                // drop-off point when it is told to act. The cast truncates: 206f becomes 206.
                TriggerEffect_AIFunc(2, "setBoatDropOffLocationZ", (int)spawnedBoatGarrisonLoc.Z);
                TriggerEffect_AIFunc(2, "whoLetTheDogsOut", 10);
            }
        }

        // #########################################################################
        // ############### PROTIP AND SPECIAL REMINDERS
        // #########################################################################
        // Specific Protips for this map
        //hero
        if (!isFlipped)
        {
            // Protips for the non-flip mode only.
            CreateTrigger("_HERO_REMINDER_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Hero_Reminder_Good");

            CreateTrigger("_HERO_ABILITIESREMINDER_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Abilities_Reminder_Good");

            //hero respawn
            CreateTrigger("_HERO_RESPAWN_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Hero_Respawn");

            // This effect and the two conditions below belong to _HERO_RESPAWN_PROTIP. The effect
            // sets the quest variable to 1, and the condition requires it to be below 1.
            TriggerEffect_QuestVarSet("HERO_RESPAWNING_ALREADY", 1);
            int playerWithReducedCountForExtraHero = 1;
            if (humansInNorth)
            {
                playerWithReducedCountForExtraHero = 2;
            }

            // The count is checked with players 1 and 3 passed. With no coop, the threshold of 1
            // means zero heroes; in coop, the threshold of 2 means fewer than two.
            TriggerCondition_PlayerUnitCountCoop(1, 3, "NPC_NorthernHero01", "<",
                                                 playerWithReducedCountForExtraHero);
            TriggerCondition_QuestVarCheck("HERO_RESPAWNING_ALREADY", "<", 1);
        }
        else
        {
            // In flip mode the evil hero reminder replaces the good one, and there is no respawn
            // protip or quest-variable setup.
            CreateTrigger("_EVIL_REMINDER_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Hero_Reminder_Evil");

            CreateTrigger("_HERO_ABILITIESREMINDER_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Abilities_Reminder_Evil");
        }

        //factory
        CreateTrigger("_FACTORY_REMINDER_PROTIP", true, true);
        // Every mode gets the factory reminder.
        TriggerEffect_ShowProtip("TIP_B04_Factory_Reminder");

        //coop human player in north
        if (IsPlayerHuman(3))
        {
            // The coop protip depends on the same player 3 check that set humansInNorth.
            CreateTrigger("_COOP_PROTIP", true, true);
            TriggerEffect_ShowProtip("TIP_B04_Coop_Gameplay");
        }
    }

    private Class playerGroupingClass = new Class("player Grouping");

    public Dictionary<string, TerrainData> terrainList =
        new Dictionary<string, TerrainData>();

    public Dictionary<TerrainPickerRegionType, AnimalCollective> animalList =
        new Dictionary<TerrainPickerRegionType, AnimalCollective>();

    public Class mClassVillages = new Class("Class Villages");
    private string m_PopupTextResourceBonus = "{61954}";

    /// <summary>
    /// Both trigger index counters start at 1001.
    /// </summary>
    private int m_CurrentCTTriggerIndex = 1001;
    private int m_CurrentCHTriggerIndex = 1001;

    /// <summary>
    /// Two fixed status codes, 2 for active and 1 for obtainable.
    /// </summary>
    private int m_TechStatusActive = 2;
    private int m_TechStatusObtainable = 1;

    /// <summary>
    /// Eight entries, one per row of each Age table below.
    /// </summary>
    private int[] m_TechData_Start = {
        74, 113, 780, 833, 1916, 1420, 1576, 2364
    };

    /// <summary>
    /// Eight rows of three columns. Only row 1 is the same as in m_TechData_ChampionAge, while rows
    /// 0, 4, 5 and 7 share only their first column.
    /// </summary>
    private int[,] m_TechData_Age = {
        {0, 1, 2},
        {110, 111, 112},
        {773, 774, 775},
        {830, 831, 832},
        {1917, 1918, 1919},
        {1483, 1418, 1419},
        {1573, 1574, 1575},
        {2365, 2366, 2367}
    };

    private int[,] m_TechData_ChampionAge = {
        {0, 1498, 1179},
        {110, 111, 112},
        {1777, 1499, 1181},
        {1757, 1500, 1180},
        {1917, 1992, 1993},
        {1483, 1501, 1505},
        {1744, 1646, 1648},
        {2365, 2467, 2468}
    };

    /// <summary>
    /// −1 marks an empty slot. Only rows 1 and 5 hold any values.
    /// </summary>
    private int[,] m_TechData_DummyAge = {
        {-1, -1, -1},
        {442, 443, 444},
        {-1, -1, -1},
        {-1, -1, -1},
        {-1, -1, -1},
        {1484, -1, -1},
        {-1, -1, -1},
        {-1, -1, -1}
    };

    /// <summary>
    /// The tracking index starts at 1001, the same start value as the trigger counters.
    /// </summary>
    private int _gtCurrentTrackingIndex = 1001;

    /// <summary>
    /// A maximum level of 40 with 5 levels per tier gives 8 tiers. The starting level is 20.
    /// </summary>
    private readonly int _gtLevelsPerTier = 5;
    private readonly int _gtMaxPlayerLevel = 40;

    /// <summary>
    /// The HP and both DPS arrays each have five entries, read together by tier index.
    /// </summary>
    private readonly float[] _gtNuggetHp = {150F, 180F, 225F, 450F, 700F};

    /// <summary>
    /// Melee and ranged DPS differ only in the first two entries, 0.18 against 0.15.
    /// </summary>
    private readonly float[] _gtNuggetMeleeDps = {0.18F, 0.18F, 0.27F, 0.55F, 0.70F};
    private readonly float[] _gtNuggetRangedDps = {0.15F, 0.15F, 0.27F, 0.55F, 0.70F};
    private readonly string _gtPlayerTier = "GT_PlayerTier";
    private readonly int _gtStartingPlayerLevel = 20;

    // How much a resource node gives per second.
    private int resourceNodeGoldTrickle = 5;
    // How long it takes a node to flip from one player to another.
    int nodeCaptureTime = 5;
    /// <summary>
    /// A node spends 3 in neutral, next to the 5 it takes to flip.
    /// </summary>
    int nodeNeutralTime = 3;
    // How close a unit needs to be within to capture the node. Units in the center don't matter, they'd need to walk
    // through the edge of the node.  This allows a bit more space around the edge to avoid annoyance.
    int nodeCaptureSize = 16;
    /// <summary>
    /// Building IDs of the victory and resource nodes, kept in two separate lists.
    /// </summary>
    public List<int> victoryNodeBuildingIDs = new List<int>();
    public List<int> resourceNodeBuildingIDs = new List<int>();
    /// <summary>
    /// −1 means no capture ID is ignored.
    /// </summary>
    int nodeCaptureIDToIgnore = -1;

    /// <summary>
    /// The good and evil lists each have eleven entries and share only the last, 2526.
    /// </summary>
    List<int> nodeCaptureGoodTechs = new List<int>()
                                     {
                                         1665,
                                         1644,
                                         1645,
                                         1666,
                                         1653,
                                         1654,
                                         1655,
                                         1656,
                                         1657,
                                         1658,
                                         2526
                                     };

    List<int> nodeCaptureEvilTechs = new List<int>()
                                     {
                                         1667,
                                         1651,
                                         1652,
                                         1668,
                                         1659,
                                         1660,
                                         1661,
                                         1662,
                                         1663,
                                         1664,
                                         2526
                                     };

    /// <summary>
    /// −1 means no node-capture quest is current. It is paired with currentNodeLoc below.
    /// </summary>
    int nodeCaptureCurrentQuestID = -1;
    string currentNodeLoc = "";
}
