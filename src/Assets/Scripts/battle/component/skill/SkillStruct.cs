/*
 * Tracks charge for one skill. Only Z_RUSH and GIANT get a nonzero need from City.SKILL_ENERGY, so
 * only they gain energy or become ready.
 */
using Table;

public class SkillStruct
{
    public SkillType skType;
    public int curEnergy;
    public int needEnergy;
    public TableGene monsterGene;

    public bool IsReady()
    {
        // A need of zero means never ready, even with zero charge.
        return (needEnergy > 0) &&(curEnergy >= needEnergy);
    }

    public SkillStruct(SkillType tp, TableGene monGene)
    {
        curEnergy = 0;
        needEnergy = 0;
        skType = tp;
        monsterGene = monGene;
        //只有巨人与Z冲刺获取能量释放型
        if ((skType == SkillType.Z_RUSH) || (skType == SkillType.GIANT)) {
            needEnergy = City.SKILL_ENERGY;
        }
    }

    //获得大招能量
    public bool AddEnergy()
    {
        if (needEnergy > 0) {
            // Nothing here caps or resets the charge at needEnergy.
            curEnergy++;
            return true;
        }

        return false;
    }
}
