/*
 * Announces a cleared city named by the message's etcId. The city's row index from the map table
 * plus one is shown as its number; when no row matches, the clearance controller goes to page 1,
 * otherwise page 0 shows the following number and plays the new-city spine. The go button moves
 * the player to the city after the current one.
 */
using PelbeRio;
using FairyGUI;
using Game.User;
using Table;

public class NewCityTip : UIWindow
{
    private GTextField cityId;
    private GTextField unlockCity;
    private Controller clearance;
    private GLoader iconCity;
    private CommonSpine bgSpine;


    protected override void OnInit()
    {
        base.OnInit();
        cityId = GetTextField("txt_white_id");
        unlockCity = GetTextField("txt_gray_id");
        clearance = getController("c1");
        iconCity = GetLoader("icon_city");
        bgSpine = GetChildByName("commonSpine") as CommonSpine;
        AddButtonEvent("btn_go", OnTouchGo);
    }

    protected void OnTouchGo()
    {
        if (bgSpine!=null)
        {
            bgSpine.Hide();
        }        
        // The target is the current city id plus one, not the id carried in the message.
        NetUtils.ChangeCity(BSingleton<ClientData>.I.CurCityId+1);
        CloseSelf();
    }

    protected override void OnShown()
    {
        var selectIdMsg = _initParam as DataMsgInfo;
        var tableCity = DataCache.GetTableData<TableMap>((t) =>
        {
            return t.id == selectIdMsg.etcId;
        });
        var cityIndex = DataCache.GetItemIndex<TableMap>((t) =>
        {
            return t.id == selectIdMsg.etcId;
        })+1;
        cityId.text = cityIndex.ToString();
        if (tableCity == null)
        {
            clearance.SetSelectedIndex(1);
        }
        else
        {
            clearance.SetSelectedIndex(0);
            unlockCity.text = (1+cityIndex).ToString();
            bgSpine.ShowSpine(City.RES_SPINE_NEWCITY,false,null,true);
            bgSpine.Play("animation");
        }
        // The icon comes from the map row whose id is one past the message's id, using that row's
        // unlock picture.
        var curTableCity = DataCache.GetTableData<TableMap>(
            (t) => { return t.id == selectIdMsg.etcId + 1; });
        if (curTableCity!=null)
        {
            iconCity.icon = GameCfg.CITY_ICON_PATH +  curTableCity.unlock;
        }
       
        ClientData.I.ReadMsg(selectIdMsg.id);
    }
}
