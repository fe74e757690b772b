/*
 * Rain made of frame animations at random points across the camera view. Each frame Process
 * discards finished drops and tops the rest up toward a cap: one new drop per frame in normal
 * rain, five in heavy. Heavy rain raises the cap, halves the rate passed to new drops and plays a
 * sound. The constructor makes the shared mask black, so the heavy fade darkens the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelbeRio;

public class WeatherRain : WeatherBase
{
	private int _maxDrops;
	private List<FrameAnimature> _rainDrops = new List<FrameAnimature> ();

	public WeatherRain():base( WeatherType.RAIN)
	{
        _maxDrops = City.RAIN_COUNT_NORMAL;
        Color color = Color.black;
        color.a = 0;
        WeatherBase._mask.color = color;
    }
	public override void Process()
	{
        base.Process();
		// Iterates backwards so RemoveAt does not skip entries.
		for (var i= _rainDrops.Count-1;i>=0;i--) {
			if (!_rainDrops [i].isPlaying) {
				_rainDrops [i].RemoveSelf ();
				_rainDrops.RemoveAt (i);
			}
		}

		if (_rainDrops.Count < _maxDrops) {
            int count = 1;
            if (_isHeavy) {
                count = 5;              
            }
            for (var i = 0; i < count; i++){
			    CreateOneDrop ();
            }
		}
	}
    
    public override void CleanUp() {
        base.CleanUp();
		foreach (var item in _rainDrops) {
			item.RemoveSelf();
		}
		_rainDrops.Clear();
        _maxDrops = City.RAIN_COUNT_NORMAL;
    }

    public override void ResetData() {
        base.ResetData();
        _maxDrops = City.RAIN_COUNT_NORMAL;
    }
      
	public void CreateOneDrop()
	{
		string aniName = City.RES_WEATHER_RAIN_NAME_1;
		int frameSize = 4;
        if (PelbeRio.Util.RandomInt(0, 100) > 50)
        {
            aniName = City.RES_WEATHER_RAIN_NAME_2;
            frameSize = 6;
        }
        
        var cameraCtrl = BattleMgr.I.GetCamera ();		
		var camera = Camera.main;

        Vector3 pos = Vector3.zero;
		// Centred on zero and spanning the full camera width and height.
		pos.x = PelbeRio.Util.RandomFloat (0,cameraCtrl._width,2) - cameraCtrl._width/2;
		pos.y = PelbeRio.Util.RandomFloat(0,cameraCtrl._height,2) - cameraCtrl._height/2;
        pos.z = 2;

		// Heavy rain halves this, from 1/12 to 1/24.
		float rate = 1 / 12f;
		if (this._isHeavy) {
			rate = rate / 2;
		}

		var anim = FrameAnimateFactory.I.GetFrameAnimate (City.RES_WEATHER_RAIN, aniName, frameSize, camera.gameObject);
        anim.render.sortingOrder = City.Z_TOP;
		anim.transform.localPosition = pos;

        anim.SetFrameRate(rate); 
		// Finished drops stay in the list until Process removes them.
		anim.SetAutoRemove (false);
		anim.Play (false, true);		

		_rainDrops.Add (anim);
	}


    public override void ChangeHeavy(bool isHeavy) {
        base.ChangeHeavy(isHeavy);
        if (_isHeavy) {         
            _maxDrops = City.RAIN_COUNT_HEAVY;
            BMonoSingleton<AudioMgr>.I.PlaySound(City.MUSIC_WEATHER_RAIN);
        }else {
            _maxDrops = City.RAIN_COUNT_NORMAL;
        }
    }
}
