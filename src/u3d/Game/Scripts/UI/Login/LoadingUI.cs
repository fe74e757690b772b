/*
 * Drives the login screen: a progress bar fills over SUM_TIME in Update while resources load, and
 * resLoadSuccess picks the login mode only after both the timer and the LOAD_END event have
 * arrived. The start button then logs in through a debug account field, the certification SDK,
 * QuickSDK or a plain account login, chosen by debug and GameCfg flags. A successful NetLoginRep
 * response closes the window, and a relogin parameter calls resLoadSuccess at once.
 */
using UnityEngine;

using FairyGUI;
using PelbeRio;

using Game.Equip;
using Game.User;
using Table;
	public class LoadingUI : UIWindow
	{
		int SUM_TIME = 1;
		
		GImage bar;
		Controller ctr;
		float time;
		
		/// <summary>
		/// Set once the bar is full, after which Update returns immediately.
		/// </summary>
		bool timeOK;
		bool resourceLoadEnd;
		GButton startBtn;
		
		GTextInput txtInput;
		bool isRelogin;
		GButton visitorBtn;
		
		protected override void OnInit() {
			base.OnInit();
			bar = GetImage("bar");
			ctr = getController("visible");
			txtInput = GetChildByName("txt_input").asTextInput;
			startBtn = GetButton("btn_start");
			visitorBtn = AddButtonEvent("n23", () => {
				AuthorSDK.I.Login(true);
			});
		}
		
		protected override void OnShown() {

			if(!GameCfg.OpenCertification) {
				visitorBtn.visible = false;
			}
			DebugMgr.SwitchDebugBtn(false);

			// The init parameter must stringify to true or false, or bool.Parse throws.
			if(_initParam != null) {
				isRelogin = bool.Parse(_initParam.ToString()); 
			}
			if(isRelogin) {
				resLoadSuccess();
			} else {
				resourceLoadEnd = false;
				ctr.SetSelectedIndex(1);	
			}

			startBtn.onClick.Add(onTouchStart);
			AddCustomEvent(GameEvent.NetLoginRep, loginBack);
			AddCustomEvent(GameEvent.LOAD_END, OnLoadEnd);
		}
		
		void loginBack(object result) {
			if(result != null) {
				var ret = Util.NetObjToClient<S2CLoginResponse>(result);
				if (ret.result == 0) {
					CloseSelf();
				}
			}
		}
		
		void onTouchStart() {
			if(DebugMgr.CheckDebug(DebugType.InputAccount)) {
				if(string.IsNullOrEmpty(txtInput.text)) {
					UIUtil.ShowTip("请输入账号");
					return;
				}
				BStorage.I.setString(LocalKey.ACCOUNT, txtInput.text);
				NetUtils.AccountLogin(txtInput.text);
			} else {
				if(GameCfg.OpenCertification) {
					AuthorSDK.I.Login(false);
				} else {
					if(GameCfg.UseQuickSDK) {
						QuickMgr.I.Login();
					} else {
						NetUtils.AccountLogin("");
					}
				}
			}
		}
		
		void resLoadSuccess() {

			if(DebugMgr.CheckDebug(DebugType.InputAccount)) {
				ctr.SetSelectedIndex(2);
				string account = BStorage.I.getString(LocalKey.ACCOUNT, "");
				if(!string.IsNullOrEmpty(account)) {
					txtInput.text = account;
				}
			} else {
				if(!QuickMgr.I.AutoLogin()) {
					ctr.SetSelectedIndex(3);
				}
			}
		}
		
		/// <summary>
		/// Whichever of timeOK and resourceLoadEnd becomes true second triggers resLoadSuccess, so
		/// it runs once both hold. With SUM_TIME 1 and frames of 0.25, the bar reads 0.25, 0.5,
		/// 0.75 and then 1.
		/// </summary>
		public override void Update(float dt, float now, int frame) {
			if(timeOK) return;
			time += dt;
			if(time >= SUM_TIME) {
				time = SUM_TIME;
				timeOK = true;
				bar.fillAmount = 1.0f;
				if (resourceLoadEnd) {
					resLoadSuccess();
				}
			} else {
				bar.fillAmount = time / SUM_TIME ;
			}
		}
		
		public void OnLoadEnd() {
			resourceLoadEnd = true;
			if (timeOK) {
				resLoadSuccess();
			}
		}
	}
