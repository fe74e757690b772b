/*
 * Drives one reusable snowflake sprite. The constructor picks one of two sprite variants at
 * random, and Play restarts the flake at a position with random spin, lifetime, fall speed and
 * size. Each frame Process moves it down, drifts it sideways, spins it and steps its alpha through
 * fade-in, hold and fade-out. Reset hides the flake once it has faded or left the view, and
 * _isPlaying shows whether it is free for reuse.
 */
using UnityEngine;
using PelbeRio;

public class SnowDrop {

	public CameraCtrl _camera;
	public bool _isPlaying;

	public GameObject _obj;
	public SpriteRenderer _sp;

	public int _step;
	public float _lastsTime;
	public float _dropSpeed;
	public float _angleSpeed;
    public float _dir;
    public int _dirRand;
    public float _changeDirection;

    public SnowDrop()
	{
		_isPlaying = false;
		int rand = Util.RandomInt (0, 100);
		int index = 1;
		// Roughly even choice between variant 1 and 2.
		if (rand > 50) {
			index = 2;
		} 
		_obj = new GameObject ();
        _obj.name = "snow" + index;

        _sp = _obj.AddComponent<SpriteRenderer>();
        _sp.sprite = Utils.GetSpriteByName(City.RES_WEATHER_SNOW + index);
        _sp.sortingOrder = City.Z_TOP; 

        _camera = BattleMgr.I.GetCamera ();
	}
		
	public void OnAnimationOver()
	{
	
		if (!this._isPlaying)return;
		this._isPlaying = false;
		this._obj.SetActive (false);
	}

	public void Process()
	{
		if (!this._isPlaying)return;
		
		var pos = _obj.transform.localPosition;
		//飘出画面则回收
		if (pos.y < -this._camera._height / 2 || pos.x<-this._camera._width/2){
			Reset ();
			return;
		}

		//下落  +上升速度
		pos.y -= (_dropSpeed + _camera._lastDeltaY);
        //旋转与摆动	  
        if (_changeDirection > 0) {
            //方向改变 0.3秒平沉
            _changeDirection -= City.DELTA_TIME;
        }
        else {
            // _dir is set only to -1, so the drift goes toward negative x, matching the left-edge
            // exit check.
            pos.x += Util.RandomFloatSimple(0.003f, 0.006f) * _dir;
            _dirRand -= 1;
            // _dirRand drops by one each frame from 150, so a trigger only becomes possible after
            // about 50 frames; each trigger pauses drift for 0.3 seconds and restarts the count.
            if (Util.RandomInt(0, 100) > _dirRand) {
                _dirRand = 150;
                _dir = -1;
                _changeDirection = 0.3f;
            }
        }

        _obj.transform.localPosition = pos;
        var eulerAngle = _obj.transform.localEulerAngles;
        eulerAngle.z += _angleSpeed;
        _obj.transform.localEulerAngles = eulerAngle;


        //淡入淡出
        var color = this._sp.color;
        // Step 0 fades in until clamped at 1, step 1 holds for _lastsTime, and step 2 fades out
        // and resets at 0.
        switch (_step) {
            case 0:
                color.a += City.SNOW_FADE_SPEED;
                if (color.a > 1)
                {
                    color.a = 1;
                    _step++;
                }                
                break;
            case 1:
                _lastsTime -= City.DELTA_TIME;
                if (_lastsTime < 0) _step++;                
                break;
            case 2:
                color.a -= City.SNOW_FADE_SPEED;
                if (color.a < 0){
                    color.a = 0;
                    Reset ();
                }
                break;
        }

        this._sp.color = color;
    }

	public void Reset()
	{
		if (this._isPlaying) {
			this._isPlaying = false;
			this._obj.SetActive (false);
		}
	}

	public void Play(Vector3 pos)
	{
		this._step = 0;
		this._isPlaying = true;
        this._changeDirection = 0;
		this._obj.SetActive (true);
		this._obj.transform.localPosition = pos;

		this._angleSpeed = Util.RandomFloat (1.0f,5.0f,2);
		// Lifetime is within one second either side of SNOW_LASTS_TIME.
		this._lastsTime = Util.RandomFloatSimple (City.SNOW_LASTS_TIME -1.0f, City.SNOW_LASTS_TIME +1.0f);
        this._dropSpeed = Util.RandomFloatSimple (0.005f,0.025f);
        this._dirRand = 150;
        this._dir = -1;

        var color = _sp.color;
		color.a = 0;
		this._sp.color = color;

		// Size is between 0.5 and 1.0.
		float scale = PelbeRio.Util.RandomInt (50, 100) / 100.0f;
		var localScale = this._sp.transform.localScale;
		localScale.x = scale;
		localScale.y = scale;
		this._sp.transform.localScale = localScale;
	}
}
