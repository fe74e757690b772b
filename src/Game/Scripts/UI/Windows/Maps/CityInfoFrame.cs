/*
 * Displays one city entry: it binds its text, state controller and wreck button when built.
 * UpdateCityInfo records the city id, sets the icon and the 1-based list position, and picks a
 * state page from client city data. The button sends a change request for the recorded id.
 */
using Table;
using FairyGUI;
using FairyGUI.Utils;
using PelbeRio;
using Game.User;

public class CityInfoFrame : GLabel {

    private GTextField txtIndex;
    private Controller state;
    private GButton btnWreck;
    private int cityId;
    public override void ConstructFromXML(XML xml)
    {
        base.ConstructFromXML(xml);
        txtIndex = GetChild("txt_index").asTextField;
		state = GetController("state");
		btnWreck = GetChild("btn_wreck").asButton;
		btnWreck.onClick.Add(OnWreck);
    }

	protected void OnWreck()
    { 
        // cityId comes from the last UpdateCityInfo call and is 0 before any call.
        NetUtils.ChangeCity(cityId);
    }


    public void UpdateCityInfo(TableMap cfg)
    {
        cityId = cfg.id;
        CityInfo info = BSingleton<ClientData>.I.GetCityInfo(cfg.id);
        icon = GameCfg.CITY_ICON_PATH+cfg.pic; 
        // Zero-based index of the first table row with this id, plus one; index 2 shows "3".
        txtIndex.text = (DataCache.GetItemIndex<TableMap>((TableMap t)=> { return t.id == cfg.id; }) + 1)+"";

        // Page 0 for a city with no client info, 1 for the current city, 2 for any other known
        // city.
        if (info == null)
        {
            state.SetSelectedIndex(0);
        }
        else
        {
            if (info.id == BSingleton<ClientData>.I.CurCityId)
            {
                state.SetSelectedIndex(1);
            }
            else
            {
                state.SetSelectedIndex(2);
            }
        }
    }
}
