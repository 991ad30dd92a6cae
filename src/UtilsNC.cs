/*
 * Builds a node-capture match for three players on the engine: each player gets a side, a team,
 * starting units and a scout replacement, then triggers are registered for capturing nodes,
 * trickling gold, scoring victory points, sending enemy waves and ending the game. Node ownership
 * lives in one quest variable per node, NodeOwner plus the node's unit id, holding a team (0
 * neutral, 1 or 2) rather than a player, so players 1 and 3 share every node their team holds.
 * UtilsNC_Initialize and UtilsNC_SetNodeBuildings must run before nodes are placed. Victory nodes
 * must be placed before UtilsNC_SetUpVictoryPointTriggers.
 */
using System.Collections.Generic;

public partial class RMScript
{
    // ############# NODE CAPTURE MODE SETTINGS ###############
    bool isMapFlipped = false;
    string victoryNodeBuilding = "";
    string resourceNodeBuilding = "";
    int victoryPointSeconds;
    int victoryPointsToWin;
    string nodeOwnerQuestVar = "NodeOwner";
    string victoryPointsQuestVar = "VictoryPointsTeam";
    string pointDifferenceQuestVar = "VictoryPointDifference";

    // Players 1 and 3 are Marine and player 2 Markoz, the other way round in flip mode.
    private bool UtilsNC_IsMarine(int player, bool isFlipped)
    {
        // An exclusive or: flipping inverts the plain answer, so player 3 in flip mode gives true
        // != true, which is false, meaning Markoz.
        return (player != 2) != isFlipped;
    }

    // Team 1 is players 1 and 3, team 2 is player 2; nobody (player 0) is on no team.
    private int UtilsNC_GetTeam(int player)
    {
        // Player 1 gives 1, player 2 gives 2, player 3 gives 1; the quest-variable checks and the
        // 3 - team enemy lookup depend on these numbers.
        return player == 0 ? 0 : (player == 2 ? 2 : 1);
    }

    public void UtilsNC_SetUpAddObjectReplacements()
    {
        // A host that sets no isFlipMode counts as the plain layout.
        bool isFlipped = VariableGet("isFlipMode", false);
        for (int player = 1; player <= 3; player++)
        {
            // The generic UnitTypeScout1 used by the placement and spawn code becomes each
            // player's side-specific scout.
            AddObjectReplacement(player, "UnitTypeScout1",
                                 UtilsNC_IsMarine(player, isFlipped) ? "NPC_MarineScout01" : "NPC_MarkozScout01");
        }
    }

    public void UtilsNC_Initialize(bool isFlipped, float x, float z)
    {
        // Kept for UtilsNC_PlaceNode, which picks capture techs by side from this field rather
        // than from an argument.
        isMapFlipped = isFlipped;
        SetCameraLocation(x, z);
    }

    // ############# STARTING UNITS ###############
    public void UtilsNC_PlaceStartingUnits(List<Vector<float>> marineLocs, List<Vector<float>> markozLocs,
                                           bool isFlipped, bool isRepeatable)
    {
        // Index i serves player i + 1 in both lists, and the side picks the list, so each list
        // must be ordered by player and have index i wherever that side is used.
        for (int i = 0; i < marineLocs.Count; i++)
        {
            int player = i + 1;
            bool isMarine = UtilsNC_IsMarine(player, isFlipped);
            Vector<float> loc = isMarine ? marineLocs[i] : markozLocs[i];
            ObjectDef startingUnitsDef = new ObjectDef("StartingUnits" + player);
            // The co-op player's factory is placed by Main.
            if (player != 3)
            {
                startingUnitsDef.AddItem("NPC_CityDefenseFactory", 1, 0f);
            }

            // Hero at 4 m scatter, scouts at 8 m, factory at 0, all around the same spot.
            startingUnitsDef.AddItem(isMarine ? "NPC_NorthernHero01" : "NPC_MarkozHero01", 1, 4f);
            // Repeatable mode gives 3 scouts instead of 5.
            startingUnitsDef.AddItem("UnitTypeScout1", isRepeatable ? 3 : 5, 8f);
            startingUnitsDef.PlaceAtLoc(player, loc.X, loc.Z, 1);
        }
    }

    // ############# PLAYER MANAGEMENT ###############
    public void UtilsNC_SetUpPlayers(bool humansInNorth)
    {
        SetPlayerTeam(1, 1);
        if (humansInNorth)
        {
            // Without humansInNorth player 3 gets no team here, although UtilsNC_GetTeam still
            // counts it as team 1.
            SetPlayerTeam(3, 1);
        }

        SetPlayerTeam(2, 2);
    }

    public void UtilsNC_SetUpTrainingCamp(bool isFlipped, bool humansInNorth)
    {
        // Each row of the age table belongs to the start tech at the same row, and its columns are
        // the ages; the table must have at least as many rows as m_TechData_Start.
        int[,] ageTechs = isFlipped ? m_TechData_ChampionAge : m_TechData_Age;
        foreach (int player in humansInNorth ? new[] {1, 3} : new[] {1})
        {
            CreateTrigger("TrainingCamp" + player, true, true);
            for (int row = 0; row < m_TechData_Start.Length; row++)
            {
                // Start techs become active and every age tech of the row only obtainable.
                TriggerEffect_SetTechStatus(player, m_TechData_Start[row], m_TechStatusActive);
                for (int age = 0; age < ageTechs.GetLength(1); age++)
                {
                    TriggerEffect_SetTechStatus(player, ageTechs[row, age], m_TechStatusObtainable);
                }
            }
        }
    }

    // ############# NODES ###############
    public void UtilsNC_SetNodeBuildings(string victoryBuilding, string resourceBuilding, int pointSeconds,
                                         int pointsToWin)
    {
        victoryNodeBuilding = victoryBuilding;
        resourceNodeBuilding = resourceBuilding;
        victoryPointSeconds = pointSeconds;
        victoryPointsToWin = pointsToWin;
    }

    // Places a node and the triggers that let each player neutralise and capture it; returns its unit id.
    private int UtilsNC_PlaceNode(string name, string building, float x, float z, string unitType, float angle,
                                  bool ignoreCapture, int owner)
    {
        // Counts the nodes placed before this one, since callers add the id only after this
        // returns; after two resource nodes and one victory node the next node uses index 3, so
        // both capture tech lists need one entry per node.
        int techIndex = resourceNodeBuildingIDs.Count + victoryNodeBuildingIDs.Count;
        ObjectDef nodeDef = new ObjectDef(name);
        nodeDef.AddItem(building, 1, 0f);
        nodeDef.SetSpecificPlacementAngle(angle);
        nodeDef.PlaceAtLoc(owner, x, z, 1);
        int nodeID = nodeDef.GetUnitPlacedOfPlayer(owner);
        if (ignoreCapture)
        {
            // Only one id is kept, so a later ignoreCapture node replaces an earlier one.
            nodeCaptureIDToIgnore = nodeID;
        }

        // The owning team is kept in a quest variable named after the node's id.
        string ownerQuestVar = nodeOwnerQuestVar + nodeID;
        CreateTrigger(name + "_Owner", true, true);
        // A node placed for player 0 starts neutral; one placed for player 2 starts owned by team
        // 2.
        TriggerEffect_QuestVarSet(ownerQuestVar, UtilsNC_GetTeam(owner));

        for (int player = 1; player <= 3; player++)
        {
            CreateTrigger(name + "_Neutral" + player, true, false, true);
            // Matches only when the enemy team holds the node: player 2 checks for owner 1,
            // players 1 and 3 for owner 2. A neutral node matches no player here.
            TriggerCondition_QuestVarCheck(ownerQuestVar, "==", 3 - UtilsNC_GetTeam(player));
            TriggerCondition_UnitsInRange(player, unitType, nodeID, nodeCaptureSize);
            TriggerCondition_Timer(nodeNeutralTime);
            TriggerEffect_ConvertUnit(nodeID, 0);
            TriggerEffect_QuestVarSet(ownerQuestVar, 0);

            CreateTrigger(name + "_Capture" + player, true, false, true);
            // Neutralising sets the owner to 0, so a held node always passes through neutral
            // before an enemy can capture it.
            TriggerCondition_QuestVarCheck(ownerQuestVar, "==", 0);
            TriggerCondition_UnitsInRange(player, unitType, nodeID, nodeCaptureSize);
            TriggerCondition_Timer(nodeCaptureTime);
            TriggerEffect_ConvertUnit(nodeID, player);
            // Stores the team, so once player 1 captures, player 3's capture and neutralise checks
            // both fail for that node.
            TriggerEffect_QuestVarSet(ownerQuestVar, UtilsNC_GetTeam(player));
            if (nodeID != nodeCaptureIDToIgnore)
            {
                List<int> captureTechs = UtilsNC_IsMarine(player, isMapFlipped)
                    ? nodeCaptureGoodTechs
                    : nodeCaptureEvilTechs;
                // Each capture by a player sets its side's tech for this node active again.
                TriggerEffect_SetTechStatus(player, captureTechs[techIndex], m_TechStatusActive);
            }
        }

        return nodeID;
    }

    public void UtilsNC_PlaceResourceNode(string name, float x, float z, string unitType, float angle = 0f,
                                          bool ignoreCapture = false, int owner = 0)
    {
        int nodeID = UtilsNC_PlaceNode(name, resourceNodeBuilding, x, z, unitType, angle, ignoreCapture, owner);
        // Added after UtilsNC_PlaceNode returns, which keeps its tech index equal to the count of
        // earlier nodes.
        resourceNodeBuildingIDs.Add(nodeID);
        for (int player = 1; player <= 3; player++)
        {
            CreateTrigger(name + "_Gold" + player, true, false, true);
            TriggerCondition_QuestVarCheck(nodeOwnerQuestVar + nodeID, "==", UtilsNC_GetTeam(player));
            TriggerCondition_Timer(1);
            // A looping one-second trigger per player, so both team-1 players receive the trickle
            // from one held node.
            TriggerEffect_GrantResource(player, "Gold", resourceNodeGoldTrickle);
        }
    }

    public void UtilsNC_PlaceVictoryNode(string name, float x, float z, string unitType)
    {
        // Victory nodes are always neutral at angle 0 and always grant capture techs unless an id
        // matches nodeCaptureIDToIgnore.
        victoryNodeBuildingIDs.Add(UtilsNC_PlaceNode(name, victoryNodeBuilding, x, z, unitType, 0f, false, 0));
    }

    // ####### VICTORY POINTS ########
    public void UtilsNC_SetUpVictoryPointTriggers(List<Vector<float>> offsets)
    {
        CreateTrigger("VictoryPointCounters", true, true);
        for (int t = 0; t < offsets.Count; t++)
        {
            // Offset t places the counter of team t + 1.
            TriggerEffect_ShowCounter(victoryPointsQuestVar + (t + 1), offsets[t].X, offsets[t].Z);
        }

        foreach (int nodeID in victoryNodeBuildingIDs)
        {
            for (int team = 1; team <= 2; team++)
            {
                CreateTrigger("VictoryPoint" + nodeID + "_Team" + team, true, false, true);
                TriggerCondition_QuestVarCheck(nodeOwnerQuestVar + nodeID, "==", team);
                TriggerCondition_Timer(victoryPointSeconds);
                TriggerEffect_QuestVarModify(victoryPointsQuestVar + team, "+", 1);
                // The difference variable tracks team 1's points minus team 2's, which
                // UtilsNC_PointDifferenceAttack reads.
                TriggerEffect_QuestVarModify(pointDifferenceQuestVar, team == 1 ? "+" : "-", 1);
            }
        }
    }

    // ############# AI ###############
    public void UtilsNC_CreateAIFuncTrigger(List<int> ordering, bool isFlipped)
    {
        CreateTrigger("AIFunc", true, true);
        for (int personality = 0; personality < ordering.Count; personality++)
        {
            // The personality index is part of the AI function name, and the list entry is passed
            // as its value.
            TriggerEffect_AIFunc(2, "setUnitOrderingForPersonality" + personality, ordering[personality]);
        }

        TriggerEffect_AIFunc(2, "setIsFlipped", isFlipped ? 1 : 0);
    }

    // ############### Win Conditions ##############
    public void UtilsNC_GlobalObjectives(bool isFlipped, bool humansInNorth, string mapName)
    {
        // Map name CRETE without flip gives OBJ_CRETE_Good.
        string objective = "OBJ_" + mapName + (isFlipped ? "_Evil" : "_Good");
        CreateTrigger("Objectives", true, true);
        TriggerEffect_AddObjective(1, objective);
        if (humansInNorth)
        {
            TriggerEffect_AddObjective(3, objective);
        }

        // Not looping, so each victory check fires at most once, defeating the other team.
        CreateTrigger("Team1Victory");
        TriggerCondition_QuestVarCheck(victoryPointsQuestVar + 1, ">=", victoryPointsToWin);
        TriggerEffect_PlayerDefeat(2);

        CreateTrigger("Team2Victory");
        TriggerCondition_QuestVarCheck(victoryPointsQuestVar + 2, ">=", victoryPointsToWin);
        TriggerEffect_PlayerDefeat(1);
        if (humansInNorth)
        {
            TriggerEffect_PlayerDefeat(3);
        }
    }

    // ############ ADAPTIVE ATTACK ###############
    public void UtilsNC_SetUpAdaptiveArmySpawn(int startSize, int increase, int intervalSeconds, int maxSize,
                                               Vector<float> spawnLoc, bool isFlipped)
    {
        string loc = GetTriggerLocationString(spawnLoc.X, spawnLoc.Z);
        // In flip mode the human attacks the city, so the army defends it.
        string aiFunc = isFlipped ? "defendWithAdaptiveArmy" : "attackWithAdaptiveArmy";
        int size = 0;
        // Sizes grow by increase each wave, clamped to maxSize, and the loop stops after the first
        // wave at maxSize. Start 5, increase 3, maximum 15 and interval 45 give waves of 5, 8, 11,
        // 14 and 15 at 45 to 225 seconds. A maxSize of 0 or less gives no waves; increase must be
        // positive while startSize is below maxSize.
        for (int wave = 0; size < maxSize; wave++)
        {
            size = System.Math.Min(startSize + wave * increase, maxSize);
            // The wave at the largest size keeps coming.
            CreateTrigger("AdaptiveWave" + wave, true, false, size == maxSize);
            // Wave n fires at interval times n + 1.
            TriggerCondition_Timer(intervalSeconds * (wave + 1));
            UtilsNC_SpawnEnemyUnits(size, loc);
            TriggerEffect_AIFunc(2, aiFunc, size);
        }
    }

    public void UtilsNC_PointDifferenceAttack(int difference, int units, Vector<float> spawnLoc)
    {
        CreateTrigger("PointDifferenceAttack" + difference);
        // Fires once when team 1 leads by at least difference points; the threshold is in the
        // name, so each threshold needs its own call.
        TriggerCondition_QuestVarCheck(pointDifferenceQuestVar, ">=", difference);
        UtilsNC_SpawnEnemyUnits(units, GetTriggerLocationString(spawnLoc.X, spawnLoc.Z));
        TriggerEffect_AIFunc(2, "addToAdaptiveArmy", units);
    }

    private void UtilsNC_SpawnEnemyUnits(int count, string loc)
    {
        // One UnitCreate effect per unit, so a count of 0 adds no effects.
        for (int i = 0; i < count; i++)
        {
            TriggerEffect_UnitCreate(2, "UnitTypeScout1", loc);
        }
    }
}
