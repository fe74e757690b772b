/*
 * Drives the right-hand main-screen panel: it binds its controllers, gift transition, gift icon
 * and three buttons from the loaded layout, then wires click handlers and subscribes to the gift
 * reply and upgrade-tip events. The gift button starts hidden and is shown only by a successful
 * gift reply. A new gift switches the gift tip on, and clicking the gift button switches it off.
 * The upgrade tip follows the boolean carried by its event.
 */
using UnityEngine;
using FairyGUI;

using PelbeRio;

using Game.User;
	public class RightNode : GComponent
	{
		Controller upgradeTipCtr;
		Controller giftTipCtr;
		
		Transition giftAni;
		Transition shakeAni;
		
		GImage giftIcon;
		
		
		GButton upgradeBtn;
		GButton shopBtn;
		GButton giftBtn;
		override public void ConstructFromXML(FairyGUI.Utils.XML xml) {
			base.ConstructFromXML(xml);
			
			upgradeTipCtr = GetController("upgrade");
			giftTipCtr = GetController("gift");
			
			giftAni = GetTransition("giftani");
			giftIcon = GetChild("gift_icon").asImage;

			upgradeBtn = GetChild("btn_upgrade").asButton;
			shopBtn = GetChild("btn_shop").asButton;
			giftBtn = GetChild("btn_gift").asButton;

			upgradeBtn.onClick.Add(OnClickUpgrade);
			shopBtn.onClick.Add(OnClickShop);
			giftBtn.onClick.Add(OnClickGift);
			
			BEventMgr.I.addEvent(GameEvent.NetCheckGiftRep, this, OnCheckGiftBack);
			
			BEventMgr.I.addEvent(GameEvent.UIMonsterUpgradeTip, this, CheckUpgradeTip);
			// Hidden until OnCheckGiftBack receives a successful reply.
			giftBtn.visible = false;
		}
		
		public void OnShow() {

		}
		
		void OnCheckGiftBack(object data) {
			var ret = Util.NetObjToClient<S2CGiftResponse>(data);
			// Success needs a non-null reply whose result is 0; every other case hides the button
			// and icon.
			if(ret != null && ret.result == 0) {
				if(ret.isNew) {
					giftTipCtr.SetSelectedIndex(1);
				}
				giftBtn.visible = true;
				giftIcon.visible = true;
				if(giftAni != null)
					giftAni.Play();
			} else {
				// Plays the animation in reverse only when the button was showing, so a repeated
				// failure does not replay it.
				if(giftBtn.visible) {
					giftAni.PlayReverse();
				}
				giftIcon.visible = false;
				giftBtn.visible = false;
			}
		}
		
		
		
		void OnClickUpgrade() {
			UIUtil.ShowUIByHideMain (UIId.Upgrade);
		}
		
		void OnClickShop() {
			UIUtil.ShowUIByHideMain (UIId.Shop);
		}
		
		void OnClickGift() {
			// Clicks do nothing unless the battle manager reports being outside and the main UI's
			// action has finished.
			if(!BattleMgr.I.IsOutSide() || !MainUI.actionOver) {
				return;
			}

			giftTipCtr.SetSelectedIndex(0);
			UIUtil.ShowUI (UIId.Gift);
		}
		
		void CheckUpgradeTip(object data) {
			// Parses the payload's string form, so only "True" or "False" in any letter case is
			// accepted; other text makes bool.Parse throw.
			if(bool.Parse(data.ToString())) {
				upgradeTipCtr.SetSelectedIndex(1);
			} else {
				upgradeTipCtr.SetSelectedIndex(0);
			}
		}
	}
