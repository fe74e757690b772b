/*
 * Left-side menu with monster, egg and share buttons and two tip markers. On show it scans
 * ClientData for any new monster or egg; after that, the tip events set each marker directly from
 * their payload.
 */
using UnityEngine;

using FairyGUI;
using Game.User;

using PelbeRio;

	public class LeftNode : GComponent
	{
		
		Controller monsterTipCtr;
		Controller eggTipCtr;
		
		GButton monsterBtn;
		GButton eggBtn;
		GButton shareBtn;
		
		override public void ConstructFromXML(FairyGUI.Utils.XML xml) {
			base.ConstructFromXML(xml);
			
			monsterTipCtr = GetController("monster");
			eggTipCtr = GetController("egg");

			monsterBtn = GetChild("btn_monster").asButton;
			eggBtn = GetChild("btn_egg").asButton;
			shareBtn = GetChild("btn_share").asButton;

			monsterBtn.onClick.Add(OnClickMonster);
			eggBtn.onClick.Add(OnClickEgg);
			shareBtn.onClick.Add(OnClickShare);
			
			BEventMgr.I.addEvent(GameEvent.UIMonsterTip, this, CheckMonsterTip);
			BEventMgr.I.addEvent(GameEvent.UIEggTip, this, CheckEggTip);
			BEventMgr.I.addEvent(GameEvent.UIEggFinishTip, this, CheckEggTip);
		}
		
		public void OnShow() {
			CheckTip();
		}

		/// <summary>
		/// Each loop stops at the first entry flagged new, and empty collections leave the tip at
		/// page 0.
		/// </summary>
		void CheckTip() {
			bool flagMonster = false;
			bool flagEgg = false;
			foreach(MonsterInfo info in ClientData.I.monsterDic.Values){
				if(info.isNew) {
					flagMonster = true;
					break;
				}
			}
			
			foreach(EggInfo info in ClientData.I.eggList) {
				if(info.isNew) {
					flagEgg = true;
					break;
				}
			}
			SetMonsterTip(flagMonster);
			SetEggTip(flagEgg);
		}

		/// <summary>
		/// Page 1 of the controller when flagged, page 0 otherwise, and the same holds for
		/// SetEggTip.
		/// </summary>
		void SetMonsterTip(bool state) {
			if(state) {
				monsterTipCtr.SetSelectedIndex(1);
			} else {
				monsterTipCtr.SetSelectedIndex(0);
			}
		}

		void SetEggTip(bool state) {
			if(state) {
				eggTipCtr.SetSelectedIndex(1);
			} else {
				eggTipCtr.SetSelectedIndex(0);
			}
		}
		
		void OnClickMonster() {
			UIUtil.ShowUIByHideMain (UIId.Monster);
		}
		
		void OnClickEgg() {
			UIUtil.ShowUIByHideMain (UIId.Egg);
		}
		
		void OnClickShare() {
			BMonoSingleton<SdkMgr>.I.shareApp();
		}

		/// <summary>
		/// The payload must stringify to true or false; null or any other text makes bool.Parse
		/// throw.
		/// </summary>
		void CheckMonsterTip(object data) {
			SetMonsterTip(bool.Parse(data.ToString()));
		}

		/// <summary>
		/// Both UIEggTip and UIEggFinishTip route here, so either event overwrites the egg marker.
		/// </summary>
		void CheckEggTip(object data) {
			SetEggTip(bool.Parse(data.ToString()));
		}
	}
