/*
 * Offline gold collect button showing the accrued offline gold and a circular bar that fills once
 * per GameCfg.OFFLINE_SPACE; each completed cycle adds the offline addition locally between server
 * updates. A click claims directly while the time since the last collection is under
 * City.COLLECT_TIME, and past it opens the NewMonsterTip window with the amount. A successful
 * offline response flies a coin effect to the main UI.
 */
using UnityEngine;

using Game.User;
using Game.Equip;
using FairyGUI;
using PelbeRio;
using Table;
	public class CollectBtn : GButton
	{
		GImage imgCircle;
		float leftTime;
		long curValue;
		int baseGold;
		// 金币位置
		GObject goldIcon;
		
		int CollectionTime;
		public Controller tipVisible;
		
		override public void ConstructFromXML(FairyGUI.Utils.XML xml) {
			base.ConstructFromXML(xml);

			tipVisible = GetController("visble");
			tipVisible.SetSelectedIndex(0);

			imgCircle = GetChild("img_circle").asImage;

			onClick.Add(OnTouchCollect);
			imgCircle.fillAmount = 0;
			goldIcon = GetChild("icon");

			CollectionTime = City.COLLECT_TIME;

			BEventMgr.I.addEvent(GameEvent.UIUpdateOffline, this, UpdateUI);
			BEventMgr.I.addEvent(GameEvent.NetOfflineRep, this, OnNetBack);
			
		}
		
		public void OnShow () {
			UpdateUI();
		}
		
		void OnTouchCollect() {
			if(!BattleMgr.I.IsOutSide() || !MainUI.actionOver) {
				return;
			}
			if(!ClientData.I.GuideOffline) {
				BEventMgr.I.dispatchEvent(GameEvent.CLICK_OFFLINE);
				tipVisible.SetSelectedIndex(2);
				NetUtils.Guide(GuideType.Offline);
			}
			double diff = Util.GetDiffSeconds(ClientData.I.LastCollectTime);
			// When the elapsed time exactly equals CollectionTime, neither branch runs.
			if(curValue > 0) {		
				if(diff < CollectionTime) {
					BLog.Log( diff.ToString() + "普通领取");
					NetUtils.GetOfflineGold(false);
				} else if(diff > CollectionTime) {
					DataMsgInfo dataInfo = new DataMsgInfo();
					dataInfo.id = -1;
					dataInfo.proType = PropertyType.Offline;
					dataInfo.currentV = (int)curValue;
					
					BLog.Log( diff.ToString() + "双倍领取");
					UIUtil.ShowUI (UIId.NewMonsterTip, dataInfo);
				}
			}
		}
		
		void OnNetBack(object msg) {
			if(msg != null) {
				var ret = Util.NetObjToClient<S2COfflineResponse>(msg);
				if(ret.result == 0) {
					BSingleton<EffectManager>.I.Fly(goldIcon.LocalToGRoot(), MainUI.COIN_POS);
				}
			}
		}

		void UpdateUI() {
			// 计算增量
			baseGold = ClientData.I.GetOfflineAddition();
			// baseGold refreshes on every call, but the counter and bar resync only when the
			// server value changes. For example, 130.7 seconds since the last collect with an
			// OFFLINE_SPACE of 60 gives leftTime 130 % 60 = 10 and a fill of 10/60.
			if(curValue == ClientData.I.OfflineGold) return;
			curValue = ClientData.I.OfflineGold;
			title = Util.NumberToString(curValue);
			
			double diff = Util.GetDiffSeconds(ClientData.I.LastCollectTime);
			leftTime = (int)diff % GameCfg.OFFLINE_SPACE;
			imgCircle.fillAmount = leftTime / GameCfg.OFFLINE_SPACE;
		}


		/// <summary>
		/// Each full cycle resets leftTime to zero, adds baseGold and broadcasts the new total.
		/// This local total can differ from ClientData.I.OfflineGold until UpdateUI next sees a
		/// changed value.
		/// </summary>
		public void Update(float dt) {
			leftTime += dt;
			if(leftTime >= GameCfg.OFFLINE_SPACE) {
				leftTime = 0;
				curValue += baseGold;
				title = Util.NumberToString(curValue);
				BEventMgr.I.dispatchEvent(GameEvent.UIRefreshOfflineGold, curValue);
			}
			imgCircle.fillAmount = leftTime / GameCfg.OFFLINE_SPACE;
		}
	}
