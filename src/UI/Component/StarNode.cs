/*
 * A star rating display with one controller page per star count and one transition per level. It
 * listens for upgrade responses and plays the animation for the level the server reports.
 */
using PelbeRio;
using PelbeRio.Audio;
using DG.Tweening;
using FairyGUI;
using Newtonsoft.Json;
using Table;
using UnityEngine;
using LitJson;
using PelbeRio.Net;
using Game.User;

public class StarNode : GComponent
{
    private FairyGUI.Controller starCtr;
    private FairyGUI.Transition[] trans;
    public override void ConstructFromXML(FairyGUI.Utils.XML xml)
    {
        base.ConstructFromXML(xml);
        starCtr = GetController("star");
        // Transitions named t1 to tN fill slots 0 to N-1, so level L plays trans[L-1].
        trans = new Transition[GameCfg.MONSTER_MAX_LEVEL];
        for (int i = 0; i < GameCfg.MONSTER_MAX_LEVEL; i++)
        {
            trans[i] = GetTransition("t" + (i + 1));
        }
        // The handler is registered during construction with this component as owner.
        BSingleton<BEventMgr>.I.addEvent(GameEvent.NetUpgradeMonsterRep, this, OnUpgradeRep);
    }

    private void OnUpgradeRep(object data)
    {
        S2CUpgradeMonsterResponse msg = Util.NetObjToClient<S2CUpgradeMonsterResponse>(data);
        // The animation plays only when result is 0 and the level is positive.
        if (msg != null && msg.result == 0)
        {
            if (msg.level > 0)
            {
                PlayStarAction(msg.level);
            }
        }
    }

    public int Star
    {
        set
        {
            // Values outside 1 to MONSTER_MAX_LEVEL are ignored and the controller keeps its page;
            // the page index equals the star count.
            if (value > 0 && value <= GameCfg.MONSTER_MAX_LEVEL)
                starCtr.SetSelectedIndex(value);
        }
    }

    public void PlayStarAction(int level)
    {
        if (level > 0 && level <= GameCfg.MONSTER_MAX_LEVEL)
            trans[level - 1].Play();
    }
}
