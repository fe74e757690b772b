/*
 * Egg slot button that shows one EggInfo through its state and new controllers. When its incubate
 * button is tapped, it sends the start-incubation and read-mail requests for the stored egg id.
 */
using PelbeRio;
using Games.Data;
using FairyGUI;
using FairyGUI.Utils;
using Table;
using Game.Config;
using Game.User;

// 孵蛋单元格
public class EggCell:GButton
{
    //[[蛋状态状态机
    Controller stateCtr;
    Controller newCtr;
    //]]
    public int eggId;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        GObject incubateBtn = GetChild("btn_incubate");
        stateCtr = GetController("state");
        newCtr = GetController("new");
        incubateBtn.onClick.Add(OnTouchIncubate);
    }

    // controller方案
    public void UpdateEggCell(EggInfo data)
    {
        // Reset first because cells are reused; only a new egg sets it back to 1.
        this.newCtr.SetSelectedIndex(0);
        if(data != null)
        {
            this.icon = GameCfg.EGG_ICON_PATH + data.id;
            this.eggId = data.id;
            // State index 1 is grown, 0 is any other state, and 2 is an empty slot (null data).
            if(data.state == EggState.Grown)
            {
                this.stateCtr.SetSelectedIndex(1);
            }
            else
            {
                this.stateCtr.SetSelectedIndex(0);
            }
            if(data.isNew)
            {
                this.newCtr.SetSelectedIndex(1);
            }
        }
        else
        {
            // 开启状态
            this.stateCtr.SetSelectedIndex(2);
        }
    }
	private void OnTouchIncubate()
	{
		// Flag the egg guide before hiding the guide window and reporting the guide step.
		if (ClientData.I.CheckGuideEgg())
		{
			EggContainer.isGuideEgg = true;
		}
		UIUtil.HideUI(UIId.Guide);
		NetUtils.Guide(GuideType.Egg);
        // 请求收取怪物蛋
        NetUtils.SendOpeEgg(EggOpeType.Start, eggId);
        NetUtils.SendReadMail(eggId, MsgType.Egg);
	}
}
