/*
 * Carries the game start mode and skill list for battle UI setup.
 */
using System.Collections.Generic;

public class BattleUIParam
{
    public GameStartMode startMode;
    public List<SkillStruct> skillList;
}
