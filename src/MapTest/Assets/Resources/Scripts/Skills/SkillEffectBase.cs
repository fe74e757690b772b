/*
 * Holds the lifecycle flags and table config shared by skill effects. InitConfig resets the flags
 * and stores the config, Start marks the effect running, and AllOver marks it finished. Subclasses
 * override Process, ForceStop and StopAll.
 */
using Game;
using Game.City;
using Spine.Unity;
using PelbeRio;
using DG.Tweening;
using Game.Effect;
using Game.Sdk;
using Table;
using UnityEngine;

public class SkillEffectBase
{
    public SkillType _skillType;

    public bool Started { get; private set; }

    public bool IsOver { get; private set; }

    public bool CanTickGameTime { get; set; }

    public bool CanChangeMonsterDir { get; set; }

    public TableGene SkillConfig { get; private set; }

    public SkillEffectBase(SkillType type)
    {
        _skillType = type;
    }

    public virtual void InitConfig(TableGene skillCfg)
    {
        Started = false;
        IsOver = false;
        CanTickGameTime = false;
        CanChangeMonsterDir = false;
        SkillConfig = skillCfg;
    }

    public virtual void Start()
    {
        Started = true;
        IsOver = false;
    }

    public virtual void AllOver()
    {
        Started = false;
        // Clearing Started here is what makes the derived StopAll guards turn repeated stops into
        // no-ops.
        IsOver = true;
    }

    public virtual bool ForceStop()
    {
        // The default reports false and stops nothing.
        return false;
    }

    public virtual void Process()
    {
    }

    public virtual void StopAll()
    {
    }
}
