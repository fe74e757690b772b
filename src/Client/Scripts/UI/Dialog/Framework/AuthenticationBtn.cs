/*
 * Button that opens AuthenticationUI when clicked. While visible, its title shows the remaining
 * visitor time, which is GameCfg.VisitorTime minus the SDK's OnlineTime, formatted by sec_to_hms.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
using PelbeRio;

public class AuthenticationBtn : GButton {
    public override void ConstructFromXML(XML xml) {
        base.ConstructFromXML(xml);
        onClick.Add(() => {
            UIUtil.ShowUI(UIId.AuthenticationUI);
        });
    }

    public void Update(float dt) {
        if (!visible)
            return;
        this.title = AuthorSDK.sec_to_hms(GameCfg.VisitorTime - AuthorSDK.I.OnlineTime);
    }
}
