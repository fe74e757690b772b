/*
 * Shows the upgrade panel for four evolution types, one per tab. The selected tab's level, bonus
 * and cost come from TableUpgrade rows matched by type and level, and a tip on each tab marks an
 * upgrade the player can afford. UpdateNode is the single refresh path: it runs on show, on tab
 * change, on gold updates and after a successful evolution response. It also stores propType,
 * which the upgrade button sends to the server.
 */
using UnityEngine;

using Table;

using FairyGUI;

using PelbeRio;

using Game.User;
	public class BottomNode : GComponent
	{
		GButton btnNext;
		GTextField txtCost;
		GTextField txtLv;
		GTextField txtValue;
		
		GList listTab;
		
		int curIndex;
		int propType;
		Controller lvCtr;
		
		GObject[] tips;
		
		override public void ConstructFromXML(FairyGUI.Utils.XML xml) {
			base.ConstructFromXML(xml);
			
			btnNext = GetChild("btn_next").asButton;
			txtCost = GetChild("txt_cost").asTextField;
			txtLv = GetChild("txt_lv").asTextField;
			txtValue = GetChild("txt_value").asTextField;
			listTab = GetChild("list_tab").asList;
			lvCtr = GetController("lv");
			
			// One tip object per tab child, indexed like the tabs and like
			// GetPropTypeFromTagIndex.
			tips = new GImage[listTab.numChildren];
			for(int i=0; i<listTab.numChildren; i++) {
				GComponent com = listTab.GetChildAt(i).asCom;
				tips[i] = com.GetChild("tip");
			}

			BEventMgr.I.addEvent(GameEvent.UIUpdateGold, this, UpdateNode);
			BEventMgr.I.addEvent(GameEvent.NetEvolutionRep, this, OnNetBack);
			
			listTab.onClickItem.Add(OnTouchItem);
			btnNext.onClick.Add(OnTouchUpgrade);
		}
		
		public void OnShow() {
			UpdateNode();
		}
		
		void OnTouchItem() {
			if(curIndex == listTab.selectedIndex) return;
			curIndex = listTab.selectedIndex;
			UpdateNode();
		}

		void OnTouchUpgrade() {
			NetUtils.UpgradeEvolution((EvolutionType)propType, false);
			if(!ClientData.I.GuideOver) {
				NetUtils.Guide(GuideType.Normal);
			}
		}

		/// <summary>
		/// Level 0 is checked as level 1. A tip shows when both the current and the next level rows
		/// exist and gold covers the current row's cost. For example, at level 3 it needs rows 3
		/// and 4 and gold of at least row 3's cost.
		/// </summary>
		void CheckTips() {
			for(int i=0; i<tips.Length; i++) {
				int type = (int)GetPropTypeFromTagIndex(i);
				
				int lv = ClientData.I.GetUpgradeLevel(type);
				if(lv ==0) {
					lv = 1;
				}
				TableUpgrade tabCur = DataCache.GetTableData<TableUpgrade>( (t) => {
					return t.level == lv && t.type == type;
				});
				TableUpgrade tab = DataCache.GetTableData<TableUpgrade>( (t) => {
					return t.level == (lv+1) && t.type ==type;
				});
				tips[i].visible = tab != null && tabCur != null && ClientData.I.Gold >= tabCur.cost;
			}
		}

		public void UpdateNode() {
			propType = (int)GetPropTypeFromTagIndex(curIndex);
			int lv = ClientData.I.GetUpgradeLevel(propType);
			
			lvCtr.SetSelectedIndex(0);
			
			TableUpgrade tab;
			// Not yet upgraded: shows level 0 and +0% with the level 1 row's cost.
			if(lv == 0) {
				tab = DataCache.GetTableData<TableUpgrade>( (t) => {
					return t.level == 1 && t.type == propType;
				});
				txtLv.text = "0";
				txtValue.text = "+0%";
				if(tab != null) {
					txtCost.text = Util.NumberToString(tab.cost);
				}
			} else {	
				tab = DataCache.GetTableData<TableUpgrade>( (t) => {
					return t.level == lv && t.type == propType;
				});
				
				if(tab != null) {
					txtCost.text = Util.NumberToString(tab.cost);
					txtLv.text = tab.level.ToString();
					txtValue.text = "+" + tab.value + "%";
				}
				
				var next = DataCache.GetTableData<TableUpgrade>( (t) => {
					return t.level == (lv+1) && t.type == propType;
				});
				// No row for the next level means the maximum is reached, so the lv controller
				// switches to page 1.
				if(next == null) {
					lvCtr.SetSelectedIndex(1);
				}
			}
			CheckTips();
		}


		/// <summary>
		/// Tab order is fixed, and any other index falls back to Strength.
		/// </summary>
		public EvolutionType GetPropTypeFromTagIndex(int idx) {
			switch(idx) {
				case 0:
					return EvolutionType.Speed;
				case 1:
					return EvolutionType.Strength;
				case 2:
					return EvolutionType.Gold;
				case 3:
					return EvolutionType.Offline;
				default:
					return EvolutionType.Strength;		
			}
		}
		
		void OnNetBack(object msg) {
			if(msg != null) {
				var ret = Util.NetObjToClient<S2CEvolutionResponse>(msg);
				if(ret.result == 0) {
					UpdateNode();
				}
			}
		}
	}
