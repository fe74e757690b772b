/*
 * Guide overlay that, on each SHOW_GUIDE_CTRL event, either resets its controller to state 0 and
 * hides the spine, or plays the guide spine and selects the state given by BattleMgr's
 * guideStatus.
 */
using FairyGUI;
using PelbeRio;

public class BattleGuide : GComponent
{
	CommonSpine spineObj;
	public Controller guideCtrl;

	public override void ConstructFromXML(FairyGUI.Utils.XML xml)
	{
		base.ConstructFromXML(xml);
		guideCtrl = GetController("guidestate");
		spineObj = GetChild("commonSpine") as CommonSpine;
		// Registered once at construction, so AddCtrlGuide reruns on every dispatch.
		BEventMgr.I.addEvent(GameEvent.SHOW_GUIDE_CTRL, this, AddCtrlGuide);

	}
    private void AddCtrlGuide()
    {
		if(!BattleMgr.I._isInGuide||BattleMgr.I.clearGuide)
		{
			guideCtrl.SetSelectedIndex(0);
			spineObj.Hide();
			return;
		}
		spineObj.ShowSpine(City.RES_SPINE_GUIDE, 100, null, true);
		spineObj.Play("animation");
		spineObj.SetUnscaledByGlobalTimeScale(true);
		guideCtrl.SetSelectedIndex((int)(BattleMgr.I.guideStatus));
    }
}
