/*
 * Base for the weather types. GetWeather maps a type to its subclass and resets it, returning null
 * for any other type. All instances share one static mask sprite, made on the first construction
 * under the main camera. While a game runs, Process alternates normal and heavy phases on a timer.
 * ChangeHeavy broadcasts WEATHER_CHANGE and then either fades the mask in and tries a debuff, or
 * fades it out and removes the debuff.
 */
using UnityEngine;
using PelbeRio;
using DG.Tweening;

public class WeatherBase {

	public WeatherType _type;
	public bool _isGaming;
    public static SpriteRenderer _mask;
    /// <summary>
    /// Static like the mask, so one fade runs at a time across all weather instances.
    /// </summary>
    public static Sequence _maskAni;
    public bool _stopMonsterRun;
    public bool _isHeavy;
    public float _passTime;

    public static WeatherBase GetWeather(WeatherType type)
    {
        WeatherBase weather = null;
        switch (type)
        {
            case WeatherType.RAIN:
                weather = new WeatherRain();
                break;
            case WeatherType.SNOW:
                weather = new WeatherSnow();
                break;
            case WeatherType.THUNDER:
                weather = new WeatherThunder();
                break;
        }
        if (weather != null)
        {
            weather.ResetData();
        }

        return weather;
    }

    public WeatherBase( WeatherType type)
	{
		_type = type;
        _stopMonsterRun = false;

        if (WeatherBase._mask == null)
        {
            var obj = Utils.NewSpriteObject(Camera.main.gameObject, City.RES_WHITE, City.Z_TOP,"weather_mask");
            WeatherBase._mask = obj.GetComponent<SpriteRenderer>();
            var scale = obj.transform.localScale;
            // Scaled up so the single sprite covers the view.
            scale.x = 50;
            scale.y = 50;
            obj.transform.localScale = scale;            
            Vector3 pos = new Vector3(0,0,3);
            obj.transform.localPosition = pos;           
        }
    }

	public virtual void Process()
	{
        CheckWeatherChangeHeavy();
    }

	//是否触发debuff？ 可能会触发！
	public virtual bool CheckDebuffAble()
	{		
		if (BattleMgr.I.GetMap().CheckAddDebuffAble())
		{
			var defense = BattleMgr.I.GetMap().GetSkillController().GetWeatherDefense(_type);
			float percent = City.WEATHER_PERCENT;
			// Defense divides the chance, e.g. WEATHER_PERCENT 30 with defense 50 gives 20,
			// compared with RandomInt(0, 100).
			percent = percent / (1 + defense/100.0f);
			if (Util.RandomInt(0, 100) < percent)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void CleanUp()
	{   
		_isGaming = false;
        _isHeavy = false;
        _stopMonsterRun = false;
        ClearMaskAnimation();
        ShowMaskEffect(false);
        // Drops every event listener registered against this instance.
        BEventMgr.I.removeAllEvent(this); 
	}

    public virtual void ResetData()
    {
        _passTime = 0;
        _isGaming = false;
        _isHeavy = false;
        //遮罩
        if (WeatherBase._mask != null)
        {
            Color color = WeatherBase._mask.color;
            color.a = 0;
            // Hides the mask at once, with no fade.
            WeatherBase._mask.color = color;
        }
    }

    public virtual void OnGameStart() {
        _isGaming = true;
    }

    public virtual void OnGameOver() {
        _isGaming = false;
        if (_isHeavy) {
            // Ending a heavy phase fades the mask out and removes any debuff.
            ChangeHeavy(false);
        }
    }

    public virtual void CheckWeatherChangeHeavy() {
        if (!this._isGaming) return;
        _passTime += City.DELTA_TIME;
        if (_isHeavy){
            // ChangeHeavy zeroes _passTime, so each phase is timed from its own start: heavy lasts
            // WEATHER_HEAVY_LASTS and normal lasts WEATHER_HEAVY_INTERVAL.
            if (_passTime >= City.WEATHER_HEAVY_LASTS){
                ChangeHeavy(false);
            }            
        }else {
            if (_passTime >= City.WEATHER_HEAVY_INTERVAL){
                ChangeHeavy(true);
            }
        }
    }
    
    public virtual void ChangeHeavy(bool isHeavy) {
        _passTime = 0;
        _isHeavy = isHeavy;
        BEventMgr.I.dispatchEvent(GameEvent.WEATHER_CHANGE, new WeatherChangeStruct() { type = _type,isHeavy = _isHeavy});
        if (_isHeavy) {           
            ShowMaskEffect(true);
            TryToAddDebuff();
        }else {
            ShowMaskEffect(false);
            BattleMgr.I.GetMap().GetMonster().RemoveDebuff();
        }
    }

	public virtual void TryToAddDebuff()
	{		
		if (CheckDebuffAble())
		{			
			var debuff = DebuffBase.GetDebuffByWeather(_type);
            if (debuff != null)
			    BattleMgr.I.GetMap().GetMonster().SetDebuff(debuff);
		}

	}

    public virtual void ClearMaskAnimation() {
        if (_maskAni != null)
        {
            _maskAni.Kill();
            _maskAni = null;
        }
    }

    public virtual void ShowMaskEffect(bool isIn) {
        ClearMaskAnimation();
        // Only the alpha target changes; the mask keeps the colour each subclass gave it.
        Color color = WeatherBase._mask.color;
        if (isIn) {
            color.a = City.WEATHER_MASK_ALPHA;
        }        
        else {
            color.a = 0;
        }
        _maskAni = DOTween.Sequence ();
        _maskAni.Append (DOTween.To (() => WeatherBase._mask.color, (c) => WeatherBase._mask.color = c, color,
            City.WEATHER_MASK_FADE));
    }
}
