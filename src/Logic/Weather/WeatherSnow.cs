/*
 * Runs a snow effect that keeps up to a cap of live drops around the camera. Each Process call
 * advances every drop, moves finished ones into a static pool shared by all instances, then spawns
 * at most one drop, so the count climbs gradually to the cap. ChangeHeavy switches between the
 * normal and heavy caps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PelbeRio;

public class WeatherSnow : WeatherBase
{
	private int _maxDrops;
	private List<SnowDrop> _drops = new List<SnowDrop> ();
	private static Queue<SnowDrop> _freeList = new Queue<SnowDrop> ();

	public WeatherSnow():base( WeatherType.SNOW)
	{
        _maxDrops = City.SNOW_COUNT_NORMAL;
        Color color = Color.black;
        color.a = 0;
        WeatherBase._mask.color = color;
    }

    public override void Process()
	{
        base.Process();
        // Walks backwards so RemoveAt does not skip the element after a removed one.
        for (var i = _drops.Count - 1; i>=0; i--){
			_drops [i].Process ();
			if (!_drops [i]._isPlaying) {
				_freeList.Enqueue (_drops [i]);
				_drops.RemoveAt (i);
			}
		}

		if (_drops.Count < _maxDrops) {
				CreateOneDrop ();
		}			
	}

    public override void CleanUp() {
        base.CleanUp();
		foreach (var drop in _drops) {
			drop.Reset ();
			_freeList.Enqueue (drop);
		}
		_drops.Clear ();
        _maxDrops = City.SNOW_COUNT_NORMAL;
    }

    public override void ResetData()
    {
        base.ResetData();
        _maxDrops = City.SNOW_COUNT_NORMAL;
    }

    public void CreateOneDrop()
	{
		
			var cameraCtrl = BattleMgr.I.GetCamera();
			var camera = Camera.main;
			Vector3 pos = Vector3.zero;
			// A random value within the camera width, shifted by half that width so drops centre
			// on the camera.
			pos.x = PelbeRio.Util.RandomFloatSimple (1.0f, cameraCtrl._width) - cameraCtrl._width / 2;
			pos.y = PelbeRio.Util.RandomFloatSimple (1.0f, cameraCtrl._height) - cameraCtrl._height / 2;
			pos.z = 1;

			SnowDrop drop;
			if (_freeList.Count > 0) {
				drop = _freeList.Dequeue ();
			} else {
				drop = new SnowDrop ();
				// Only new drops get parented here; pooled drops keep their earlier parent.
				drop._obj.transform.parent = camera.gameObject.transform;
			}

			drop.Play (pos);
			_drops.Add (drop);
		
	}


    public override void ChangeHeavy(bool isHeavy) {
        base.ChangeHeavy(isHeavy);
        if (_isHeavy) {
            _maxDrops = City.SNOW_COUNT_HEAVY;
            BMonoSingleton<AudioMgr>.I.PlaySound(City.MUSIC_WEATHER_SNOW);
        }
        else {
            _maxDrops = City.SNOW_COUNT_NORMAL;
        }
    }
}
