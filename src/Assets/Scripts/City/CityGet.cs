/*
 * A FairyGUI button that shows one city slot, or a gift entry when its id is negative, and reacts
 * to clicks. UpdateCityInfo stores the id and sets the icon, label, title and "open" controller.
 * OnTouchCity reads that stored id and controller, so ConstructFromXML must have run before
 * either.
 */
using FairyGUI;
using FairyGUI.Utils;
using Table;
using Define;
using Game.User;
using PelbeRio;
using UnityEngine;


public class CityGet : GButton
{
    private readonly string icon_gift = "icon/gift/icon_gift";
    private Controller ctr;
    private GTextField textGift;
    private int cityId;

    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);

        // The controller and the "n3" field are looked up only after base construction has created
        // the children.
        this.onClick.Add(OnTouchCity);
        ctr = GetController("open");
        textGift = GetChild("n3").asTextField;
    }

    private void OnTouchCity()
    {
        // Clicks do nothing unless the controller is at index 0, which is set for the gift entry
        // and for cities that have a CityInfo. Clicking the current city closes pop and normal
        // UIs, and a negative id opens the gift UI.
        if (ctr.selectedIndex == 0)
        {
            if (cityId == ClientData.I.CurCityId)
            {
                UIManager.I.HideAllUIByType(UIType.Pop);
                UIManager.I.HideAllUIByType(UIType.Normal, true);
                UIUtil.PlayMainShowAction();
            }
            else
            {
                if(cityId < 0)
                {
                    UIUtil.ShowUI(UIId.Gift);
                }
                else
                {
                    NetUtils.ChangeCity(cityId);
                }
            }
        }
    }
    public void SetCityInfo(int cityId)
    {
        UpdateCityInfo(cityId);
    }
    //设置城市信息
    public void UpdateCityInfo(int cityId)
    {
        this.cityId = cityId;
        if (cityId < 0)
        {
            //是礼物拉
            icon = icon_gift;
            textGift.text = "   礼物";
            title = "";
            ctr.SetSelectedIndex(0);
            return;
        }
        var cityData = DataCache.GetTableData<TableMap>((t) => { return t.id == cityId; });
        if (cityData != null)
        {
            this.icon = GameCfg.CITY_ICON_PATH + cityData.unlock;
            // The title is the row's position in TableMap plus one, so a match at position 2 shows
            // "3".
            int index = DataCache.GetItemIndex<TableMap>((t) => { return t.id == cityId; }) + 1;
            textGift.text = "No";
            title = index.ToString();
            //是否已解锁
            this.visible = true;
            // Index 0 marks a city with a CityInfo; index 1 marks one without, which makes clicks
            // on this button do nothing.
            CityInfo info = ClientData.I.GetCityInfo(cityData.id);
            if (info != null)
            {
                ctr.SetSelectedIndex(0);
            }
            else
            {
                ctr.SetSelectedIndex(1);
            }
        }
        else
        {
            PelbeRio.BLog.Log("城市id 为空 ：" + cityId);
            icon = "";
            title = "";
            this.visible = false;
        }
    }
}
