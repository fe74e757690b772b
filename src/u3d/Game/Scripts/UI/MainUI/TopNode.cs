/*
 * Drives the main screen's top bar with a settings button, a city button and a shared back node.
 * Whenever the bar is shown, and on either city-change event, it looks up the current city in the
 * map table. It then sets the city button's icon and a level number taken from the row's position
 * in that table.
 */
using UnityEngine;
using FairyGUI;
using PelbeRio;
using Table;

using Game.User;
	public class TopNode : GComponent
	{
		GButton btnSetting;
		GButton btnCity;
		CommonBack commonBack;
		
		// 关卡
		Controller tipCtr;
		GTextField txtCity;
		
		override public void ConstructFromXML(FairyGUI.Utils.XML xml) {
			base.ConstructFromXML(xml);
			
			btnSetting = GetChild("btn_setting").asButton;
			btnCity = GetChild("btn_build").asButton;
			tipCtr = GetController("mark");
			
			txtCity = GetChild("txt_mission").asTextField;
			
			commonBack = GetChild("node") as CommonBack;

			commonBack.SetBtnVisible(false, true, false);
			
			btnSetting.onClick.Add(onTouchSetting);
			btnCity.onClick.Add(onTouchCity);

			BEventMgr.I.addEvent(GameEvent.NetChangeCityRep, this, OnChangeCity);
			// The network reply and the UI update event share one refresh, which ignores any event
			// payload.
			BEventMgr.I.addEvent(GameEvent.UIUpdateCity, this, OnChangeCity);
		}
		
		public void OnShow() {
			commonBack.OnShow();
			OnChangeCity();
		}
		
		void onTouchSetting() {
			// Uses the same gate as the gift button: outside battle and with the main UI's action
			// finished.
			if(!BattleMgr.I.IsOutSide() || !MainUI.actionOver) {
				return;
			}
			UIUtil.ShowUI(UIId.Setting);
		}
		
		void onTouchCity() {
			UIUtil.ShowUIByHideMain(UIId.City);
		}
		
		void OnChangeCity() {
			int cityId = ClientData.I.CurCityId;
			TableMap tab = DataCache.GetTableData<TableMap>((t) => {
				return t.id == cityId;
			});
			
			// The level is the matching row's index plus one, so the third row gives 2 + 1 = 3.
			int lvl = DataCache.GetItemIndex<TableMap>((t) => {
				return t.id == cityId;
			}) + 1;
			// If no row matches, the icon and text keep their previous values.
			if(tab != null) {
				btnCity.icon = GameCfg.CITY_ICON_PATH + tab.head;
				txtCity.text = lvl.ToString();
			}
		}
	}
