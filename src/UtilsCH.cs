using System.Collections.Generic;

public partial class RMScript
{
    // ############# STARTING DEFENDERS ###############
    public void UtilsCH_PlaceStartingDefendersAtNodes(List<Vector<int>> positions, int count)
    {
        foreach (Vector<int> position in positions)
        {
            ObjectDef defendersDef = new ObjectDef("CH_Defenders" + m_CurrentCHTriggerIndex++);
            defendersDef.AddItem("UnitTypeScout1", count, 4f);
            defendersDef.PlaceAtLoc(2, XMetersToFraction(position.X), ZMetersToFraction(position.Z), 1);
        }
    }

    // ############# ENEMY HERO ABILITIES ###############
    public void UtilsCH_SetUpEnemyHeroAbilityTriggers()
    {
        // In flip mode player 2's hero is the Marine hero; it uses abilities 1 to 3 in turn, one every
        // 30 seconds, while it lives.
        for (int ability = 1; ability <= 3; ability++)
        {
            CreateTrigger("CH_HeroAbility" + m_CurrentCHTriggerIndex++, true, false, true);
            TriggerCondition_PlayerUnitCountCoop(2, 2, "NPC_NorthernHero01", ">", 0);
            TriggerCondition_QuestVarCheck("CH_HeroAbilityTurn", "==", ability - 1);
            TriggerCondition_Timer(30);
            TriggerEffect_AIFunc(2, "useHeroAbility", ability);
            TriggerEffect_QuestVarSet("CH_HeroAbilityTurn", ability % 3);
        }
    }
}
