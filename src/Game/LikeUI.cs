/*
 * A rating prompt: showing it reports the Like guide step, liking closes it and opens store
 * scoring at GameCfg.GP_URL, and disliking only closes it.
 */
using PelbeRio;

public class LikeUI : UIWindow
{
    protected override void OnInit()
    {
        base.OnInit();
        AddButtonEvent("btn_like", OnClickLike);
        AddButtonEvent("btn_dislike", OnClickDislike);
    }


    protected override void OnShown()
    {
        NetUtils.Guide(GuideType.Like);
    }

    private void OnClickLike()
    {
        CloseSelf();
        BLog.Log("跳转评价界面");
        DeviceMgr.MakeScore(GameCfg.GP_URL);
    }

    private void OnClickDislike()
    {
        CloseSelf();
    }
}
