/*
 * Shows a monster's gene skill name and description for the level the player has reached. The gene
 * row is found by the monster's gene id together with that level.
 */
using FairyGUI;
using PelbeRio;
using Game.User;
using Table;

public class SkillTip : GLabel
{
    private GTextField nameText;
    public override void ConstructFromXML(FairyGUI.Utils.XML xml)
    {
        base.ConstructFromXML(xml);
        nameText = GetChild("txt_name") as GTextField;
    }

    private string skillDesc;
    private string skillName;
    public void SetMonsterId(int id)
    {
        // Reset first so that a missing monster or gene row leaves both texts empty.
        skillDesc = "";
        skillName = "";
       
        var monsterCfg = DataCache.GetTableData<TableMonster>((TableMonster t) => { return t.id == id; });
        if (monsterCfg != null)
        {
            var monsterInfo = ClientData.I.GetMonsterInfo(id);
            // Level 1 is used when the client has no info for this monster.
            int level = 1;
            if (monsterInfo != null)
                level = monsterInfo.level;
            var geneCfg = DataCache.GetTableData<TableGene>((TableGene t) => { return t.id == monsterCfg.gene && t.level == level; });
            if(geneCfg != null)
                skillDesc = geneCfg.describe2;
            if(geneCfg != null)
                skillName = geneCfg.describe1;
        }
        this.title = skillDesc;
        nameText.text = skillName;
    }

    public void HideText()
    {
        this.title = "";
        nameText.text = "";
    }
}
