 /*
  * A settings window for sound mute, shake disable and one- or two-touch control mode. Each
  * Update*BtnIcon method does two jobs: with btn false it copies the stored value into the UI when
  * the window is shown. With btn true, after a click, it saves the UI state or mode to BStorage
  * and applies it to audio or BattleMgr. Tapping the background twenty times, with twenty also
  * counted on CommonBack, turns on the debug button.
  */
 using PelbeRio;
using FairyGUI;
using UnityEngine;

public class SettingUI : UIWindow
{
    private GButton voiceBtn;
    private GButton shakeBtn;
    private GButton oneBtn;
    private GButton twoBtn;


    private Language selectLanguage;
    private Controller touchCtrl;
    /// <summary>
    /// Static, so taps accumulate across openings of the window; nothing here resets the count.
    /// </summary>
    public static int _debugTouchTimes;
        
    protected override void OnInit()
    {
        base.OnInit();
        voiceBtn = GetChildByName("btn_sound").asButton;
        shakeBtn = GetChildByName("btn_shake").asButton;
        oneBtn =GetChildByName("btn_onetouch").asButton;
        twoBtn = GetChildByName("btn_twotouch").asButton;
        touchCtrl = getController("ctrl");

        voiceBtn.onClick.Add(onCtrVoice);

        shakeBtn.onClick.Add(onCtrShake);
        oneBtn.onClick.Add(onTouchOne);
        twoBtn.onClick.Add(onTouchTwo);
        onClick.Add(OnTouchBg);

        AddButtonEvent("n27", () => { UIUtil.ShowUI(UIId.PolicyUI); });
    }

    private void OnTouchBg()
    {
        _debugTouchTimes++;
        // Both counters must reach 20, and from then on every further tap calls
        // SwitchDebugBtn(true) again.
        if (_debugTouchTimes>=20&&CommonBack._debugTouchTimes>=20)
        {
            DebugMgr.SwitchDebugBtn(true);
        } 
    }

    protected override void OnShown()
    {
        UpdateVoiceBtnIcon();
        UpdateShakeBtnIcon();
        UpdateOneBtnIcon();
        UpdateTwoBtnIcon();
    }

    private void onTouchCh()
    {
        selectLanguage = Language.CH;
    }

    private void onTouchEn()
    {
        selectLanguage = Language.EN;
    }
    
    private void onTouchOne()
    {
        // Page 1 is the one-touch state and page 0 the two-touch state, the same pages used when
        // stored modes 1 and 2 are shown.
        touchCtrl.SetSelectedIndex(1);
        UpdateOneBtnIcon(true);
    }

    private void onTouchTwo()
    {
        touchCtrl.SetSelectedIndex(0);
        UpdateTwoBtnIcon(true);
    }

    private void onCtrVoice()
    {
        UpdateVoiceBtnIcon(true);
    }

    private void onCtrShake()
    {
        UpdateShakeBtnIcon(true);
    }

    private void UpdateOneBtnIcon(bool btn = false )
    {
        int mode =  BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY, 0);

        if (!btn)
        {
            // Only mode 1 moves the controller here, so a stored default of 0 leaves the page as
            // the UI file set it.
            if (mode ==1)
            {
                touchCtrl.SetSelectedIndex(1);
            }
        }
        else
        {

            BSingleton<BStorage>.I.setInt(LocalKey.CONTROL_KEY, 1);
            // The mode is read back from storage after saving, so BattleMgr receives exactly the
            // stored value.
            BattleMgr.I.controlMode = BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY, 0);
        }
        
    }
    
    private void UpdateTwoBtnIcon(bool btn = false )
    {
        int mode =  BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY, 0);

        if (!btn)
        {
            // Mode 2 selects page 0; as with mode 0 above, any other value leaves the page alone.
            if (mode ==2 )
            {
                touchCtrl.SetSelectedIndex(0);
            }
        }
        else
        {

            BSingleton<BStorage>.I.setInt(LocalKey.CONTROL_KEY, 2);
            BattleMgr.I.controlMode = BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY, 0);
        }
        
    }

    private void UpdateVoiceBtnIcon(bool btn = false)
    {
        bool mute = BSingleton<BStorage>.I.getBool(LocalKey.MUTED);
        if (!btn)
        {
            voiceBtn.selected = mute;
        }
        else
        {
            // The click has already toggled the button, so its selected state is the new mute
            // flag; volume 0 also silences FairyGUI's UI sounds.
            BSingleton<BStorage>.I.setBool(LocalKey.MUTED, voiceBtn.selected);
            if (voiceBtn.selected)
            {
                GRoot.inst.soundVolume = 0;
            }
            else
            {
                GRoot.inst.soundVolume = 1.0f;
            }
        }

        // Runs on both paths, so simply showing the window also pushes the stored mute state to
        // AudioMgr.
        AudioMgr.I.setMuted(voiceBtn.selected);
        // Only unmuting by a click restarts the main background music.
        if (btn&&!voiceBtn.selected)
        {
            AudioMgr.I.PlayBGM(City.MUSIC_BGM_MAIN);
        }
    }

    private void UpdateShakeBtnIcon(bool btn = false)
    {
        bool disableShake = BSingleton<BStorage>.I.getBool(LocalKey.DISABLE_SHAKE);
        if (!btn)
        {
            // A selected shake button means shaking is disabled.
            shakeBtn.selected = disableShake;
        }
        else
        {
            BSingleton<BStorage>.I.setBool(LocalKey.DISABLE_SHAKE, shakeBtn.selected);
        }
    }
}
