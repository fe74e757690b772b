/*
 * Start-of-battle effect: Play shows the icon loader, runs the "ani" transition and hides the icon
 * when it completes, while Hide hides it at once.
 */
using PelbeRio;
using FairyGUI;
using UnityEngine;

public class BattleStartEffect : GButton
{
	GLoader startStateImg;
	Transition startEffect;

	public override void ConstructFromXML(FairyGUI.Utils.XML xml)
	{
		base.ConstructFromXML(xml);
		startStateImg = GetChild("icon").asLoader;
		startEffect = GetTransition("ani");
	}

	public void Play()
	{
		startStateImg.visible = true;
		startEffect.Play(delegate (){
			startStateImg.visible = false;
		});
	}

	public void Hide()
	{
		startStateImg.visible = false;
	}
}
