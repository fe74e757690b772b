/*
 * One skill slot that shows energy for a single skill type. UpdateSkillData binds a skill, resets
 * the bar and state, or hides the slot when there is no skill. UpdateEnergy handles
 * GAME_SKILL_ENERGY events for the bound type: it plays the step transition for the clamped energy
 * and marks the slot full at City.SKILL_ENERGY. When energy is added, it asks BattleMainUI,
 * through the SetParent reference, for an icon flying from the world position to this slot.
 */
using PelbeRio;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

public class SkillEnergy : GComponent
{
	SkillType skType;
	Transition[] skillSteps;
	GLoader bar;
	Controller skillCtrl;
	Controller stateCtrl;
	GLoader skillIcon;
	BattleMainUI battleParent;

	public override void ConstructFromXML(XML xml)
	{
		base.ConstructFromXML(xml);
		bar = GetChild("bar") as GLoader;
		skillCtrl = GetController("skill");
		stateCtrl = GetController("state");
		skillIcon = GetChild("icon") as GLoader;
		skillSteps = new Transition[4];
		// The clamped energy indexes these four transitions, so City.SKILL_ENERGY has to stay at 3
		// or below.
		for(int i=0;i<4;i++){
			skillSteps[i] = GetTransition("step" + i);
		}
		BEventMgr.I.addEvent(GameEvent.GAME_SKILL_ENERGY, this, UpdateEnergy);
	}

	public void UpdateSkillData(SkillStruct data)
	{
		skType = SkillType.NONE;
		if(data == null){
			this.visible = false;
			return;
		}else{
			this.visible = true;
		}
		bar.height = 0;
		skType = data.skType;
		stateCtrl.selectedIndex = 0;
		switch(skType)
		{
			case SkillType.GIANT:
				skillCtrl.selectedPage = "giant";
			break;
			case SkillType.Z_RUSH:
				skillCtrl.selectedPage = "zrush";
			break;
		}
	}

	public void UpdateEnergy(object data)
	{
		SkillEnergyUpdateInfo info = data as SkillEnergyUpdateInfo;
		// Both slots hear the same event, so each one ignores events for a skill type other than
		// its own, and an unbound slot ignores all of them.
		if(skType == SkillType.NONE || skType != info.skType)return;
		int energy = info.energy;
		// Energy is clamped into 0..City.SKILL_ENERGY; with a maximum of 3, an input of 5 plays
		// step 3 and sets the full state.
		energy = energy<0?0:energy;
		energy = energy>City.SKILL_ENERGY? City.SKILL_ENERGY:energy;
		skillSteps[energy].Play();
		if(energy == City.SKILL_ENERGY)
		{
			stateCtrl.selectedIndex = 1;
		}else{
			stateCtrl.selectedIndex = 0;
		}

		if(info.isAdd)
		{
			ShowAddEnergyEffect(info.worldPos);
		}
	}

	public void SetParent(BattleMainUI p)
	{
		battleParent = p;
	}

	private void ShowAddEnergyEffect(Vector3 worldPos)
	{
		string iconUrl = skillIcon.url;
		// The icon position is converted to global coordinates here, and ItemEffect.SkillEffect
		// converts it back into GRoot-local space.
		Vector2 toVec = LocalToGlobal(new Vector2(skillIcon.x, skillIcon.y));
		battleParent.SkillEffect(worldPos, toVec, iconUrl);
	}
}
