/*
 * Drives thunderstorm weather. A looping warning marker appears near the top of the camera view at
 * a random x, and when the monster enters the area above it, a lightning strike stuns the monster,
 * flashes the screen mask and may add a debuff. Process splits into an in-game tick, where strikes
 * come from the warning area, and an outside tick, where strikes hit the monster at random
 * intervals. Both ticks time the stun with the fixed City.DELTA_TIME and the inherited _passTime.
 * OnGameStart and ResetData re-arm the two pooled Spine objects, and CleanUp returns them to the
 * pool.
 */
using UnityEngine;
using PelbeRio;
using DG.Tweening;
using Spine.Unity;

public class WeatherThunder : WeatherBase
{
	SkeletonAnimation _spineWarning;
	SkeletonAnimation _spineLighting;
	readonly string ANI_LIGHTING = "animation";
	readonly string ANI_WARNING = "animation";
	readonly CameraCtrl _camera;
	readonly CityMap _map;
    readonly StageRoot _stage;
    readonly Monster _monster;
    private float _width = 0f;
	private float _height = 0f;
    /// <summary>
    /// Limits each warning to one strike; it is cleared when a new warning position is picked, at
    /// game start and on reset.
    /// </summary>
    private bool _alreadyShock = false;
    private bool _isShocking = false;
    private bool _isShowingWarning = false;
    /// <summary>
    /// Seconds left until the next random strike outside a game, counted down with City.DELTA_TIME.
    /// </summary>
    private float _outsideLeftLightingTime;

    public WeatherThunder() : base(WeatherType.THUNDER)
    {
		GameObject go = SpineFactory.I.GetSpineObject(City.RES_WEATHER_THUNDER_WARNING);
		this._spineWarning = go.GetComponent<SkeletonAnimation>();
		// The warning is drawn just below the monster layer and the lightning just above the
		// effect layer, so the marker sits under the monster while the bolt covers it.
		this._spineWarning.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER - 10;
		this._spineWarning.state.SetAnimation(0, ANI_WARNING, true);
        go = SpineFactory.I.GetSpineObject(City.RES_WEATHER_THUNDER_LIGHTING);
		this._spineLighting = go.GetComponent<SkeletonAnimation>();
        // The lightning animation plays once, and its completion event hides the object again.
        this._spineLighting.state.Complete += OnLightingOver;
        this._spineLighting.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_EFFECT + 10;

        this._camera = BattleMgr.I.GetCamera();
        this._map = BattleMgr.I.GetMap();
        this._stage = _map.GetStageRoot();
        this._monster = this._map.GetMonster();

        int w = City.THUNDER_AREA[0];
        int h = City.THUNDER_AREA[1];
        // THUNDER_AREA is given in grid cells; multiplying by GRID_SIZE and 0.01 turns it into
        // scene units, so 3 cells of size 100 give a width of 3.
        this._width = w * City.GRID_SIZE * 0.01f;
        this._height = h * City.GRID_SIZE * 0.01f;

        Color color = Color.white;
        color.a = 0f;
        // The mask starts fully transparent and stays so until a strike flashes it.
        _mask.color = color;
    }

    public override void Process()
    {
        if (_isGaming)
        {
            TickInGaming();
        }
        else
        {
            TickOutSideGaming();
        }
    }

    private void TickInGaming()
    {
        Vector3 warningPos = this._spineWarning.gameObject.transform.localPosition;
        Vector3 cameraPos = Camera.main.transform.localPosition;
        // A warning that has scrolled more than one camera height below the camera position is
        // moved back up instead of being tested for a hit.
        if (warningPos.y < cameraPos.y - _camera._height)
        {
            this.RandThunderPosition();
        }
        else
        {
            if (this.CheckMonsterInThunderArea() && this._map.CheckThunderAble())
            {
                this.StartLighting();
            }
        }
        //警告已经超过了怪物的位置，怪物无法躲避了，警告过时间了
        if (_isShowingWarning && this._monster.transform.localPosition.y > _spineWarning.gameObject.transform.localPosition.y)
        {
            // Clearing the flag makes this run once per warning: after the monster has moved past
            // the marker, listeners get a non-heavy weather change.
            _isShowingWarning = false;
            BEventMgr.I.dispatchEvent(GameEvent.WEATHER_CHANGE, new WeatherChangeStruct { type = _type, isHeavy = false });
        }

        if (_isShocking)
        {
            // The stun counts fixed ticks of City.DELTA_TIME, not frame time. Once it exceeds
            // WEATHER_THUNDER_SHOCK_LASTS, the monster resumes running in its previous direction
            // and TryToAddDebuff runs.
            _passTime += City.DELTA_TIME;
            if (_passTime > City.WEATHER_THUNDER_SHOCK_LASTS)
            {
                _passTime = 0f;
                _isShocking = false;
                _stopMonsterRun = false;
                _monster.StartToRun(_monster._dir);
                TryToAddDebuff();
            }
        }
    }

    private void TickOutSideGaming()
    {
        if (!BattleMgr.I.IsOutSide()) return;

        _outsideLeftLightingTime -= City.DELTA_TIME;
        if (_outsideLeftLightingTime < 0)
        {
            // A new random delay between THUNDER_OUTSIDE_TIME[0] and [1] is drawn before each
            // strike, so strikes keep coming while outside.
            _outsideLeftLightingTime = Util.RandomFloatSimple(City.THUNDER_OUTSIDE_TIME[0], City.THUNDER_OUTSIDE_TIME[1]);
            StartLighting();
        }
         
        if (_isShocking)
        {
            _passTime += City.DELTA_TIME;
            if (_passTime > City.WEATHER_THUNDER_SHOCK_LASTS)
            {
                _passTime = 0f;
                _isShocking = false;
                // Outside a game the stun ends by restoring the animation only; no run is resumed
                // and no debuff is added.
                _monster.ResetAnimation();
            }
        }
    }

    public override void OnGameStart()
    {
        base.OnGameStart();
        _passTime = 0f;
        _alreadyShock = false;
        _stopMonsterRun = false;
        _isShocking = false;
        _isShowingWarning = false;

        //确保烂掉之后，重新打开还是有效果

        _spineWarning.gameObject.SetActive(true);
        // Both Spine objects go back to their setup pose: the warning loops again, and the
        // lightning is cleared and hidden. ResetData or an earlier strike may have left them
        // inactive or mid-animation.
        _spineWarning.skeleton.SetToSetupPose();
        _spineWarning.state.SetAnimation(0, ANI_WARNING, true);
        _spineLighting.skeleton.SetToSetupPose();
        _spineLighting.state.ClearTracks();
        _spineLighting.gameObject.SetActive(false);

        this.RandThunderPosition();
    }

    public override void CleanUp()
    {
        base.CleanUp();
        if (_spineWarning != null)
        {
            // The Spine objects return to the factory pool and their references are nulled, which
            // OnLightingOver checks for.
            SpineFactory.I.RecoveryToPool(_spineWarning.gameObject);
            _spineWarning = null;
        }
        if (_spineLighting != null)
        {
            _spineLighting.skeleton.SetToSetupPose();
            _spineLighting.state.ClearTracks();
            SpineFactory.I.RecoveryToPool(_spineLighting.gameObject);
            _spineLighting = null;
        }
    }

    public override void ResetData()
    {
        base.ResetData();
        _isShocking = false;
        _alreadyShock = false;

        _spineWarning.gameObject.SetActive(false);
        _spineWarning.state.ClearTracks();
        _spineLighting.state.ClearTracks();
        _spineLighting.gameObject.SetActive(false);

        // Both markers are parked on the monster until a game start or a strike moves them.
        SetLightingPosition(this._monster.transform.localPosition);

        _outsideLeftLightingTime = Util.RandomFloatSimple(City.THUNDER_OUTSIDE_TIME[0], City.THUNDER_OUTSIDE_TIME[1]);
    }

    public void SetLightingPosition(Vector3 pos)
    {
        _spineWarning.transform.localPosition = pos;
        _spineLighting.transform.localPosition = pos;
    }

    public void RandThunderPosition()
    {
        _alreadyShock = false;
        // x is half the width left over once the area is subtracted from the map width, so the
        // area stays within half the map width either side of x 0. For example, 8 columns of size
        // 100 and a width of 3 give x = 2.5, so centres fall in [-2.5, 2.5].
        float x = (City.GRID_COL * City.GRID_SIZE * 0.01f - this._width) / 2f;
        Vector3 pos = Vector3.zero;
        pos.x = Util.RandomFloatSimple(-x, x);
        pos.y = Camera.main.transform.localPosition.y + this._camera._height / 2f;
        this.SetLightingPosition(pos);
        this._spineWarning.gameObject.SetActive(true);

        _isShowingWarning = true;
        // isHeavy true tells listeners that a warning is active; it turns false once the monster
        // passes the warning.
        BEventMgr.I.dispatchEvent(GameEvent.WEATHER_CHANGE, new WeatherChangeStruct { type = _type, isHeavy = true });
    }

    public bool CheckMonsterInThunderArea()
    {
        // No hit is possible once this warning has already struck, or before the battle controller
        // reports _rushOver.
        if(_alreadyShock)
        {
            return false;
        }

        if(!_map.GetBattleController()._rushOver)
        {
            return false;
        }

        Vector3 pos = this._monster.transform.localPosition;
        //增加怪物的宽度
        pos.y += City.GRID_SIZE * this._monster._areaY * 0.01f / 2;
        Vector3 tPos = this._spineWarning.gameObject.transform.localPosition;
        // The area spans width/2 on either side of the warning's x and extends height upward from
        // its y. The bounds are strict, so a monster exactly on an edge counts as outside.
        if(pos.x > tPos.x - this._width/2 && pos.x < tPos.x + this._width/2 && pos.y > tPos.y && pos.y < tPos.y + this._height)
        {
            return true;
        }
        return false;
    }

    public void StartLighting()
    {
        _passTime = 0f;
        //先要开始减速
        _stopMonsterRun = true;
        // _stopMonsterRun halts the monster for the stun, and _alreadyShock blocks further hits
        // until a new warning is placed.
        _alreadyShock = true;
        _passTime = 0f;
        _isShocking = true;
        _monster.ChangeAnimation(Monster.ANIMATION_LIGHT, true);
        _spineWarning.gameObject.SetActive(false);
        Vector3 pos = this._monster.transform.localPosition;
        // The bolt lands on the monster's current position, not on the warning marker.
        this._spineLighting.gameObject.transform.localPosition = pos;
        this._spineLighting.gameObject.SetActive(true);
        _spineLighting.skeleton.SetToSetupPose();
        this._spineLighting.state.SetAnimation(0, ANI_LIGHTING, false);
        this.ShowMaskEffect(true);
        // The map shakes only while the battle is running.
        if (BattleMgr.I.IsRunning())
        {
            _map.Vibrate();
        }
     
        AudioMgr.I.PlaySound(City.MUSIC_WEATHER_THUNDER, false);
        BEventMgr.I.dispatchEvent(GameEvent.WEATHER_THUNDER_LIGHTING);
    }

    public void OnLightingOver(Spine.TrackEntry trackEntry)
    {
        if (_spineLighting != null)
        {
            _spineLighting.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Turning the mask off sets it fully transparent at once, with no tween. Turning it on clears
	/// any running mask animation, then after 0.1 s fades to the thunder alpha and back
	/// WEATHER_THUNDER_FLASH_COUNT times. With 2 flashes at 0.1 s per step, it lasts 0.1 + 4 × 0.1
	/// = 0.5 s.
	/// </summary>
	public override void ShowMaskEffect(bool isIn) {
		//不要有过渡动画
		if(!isIn)
			{
				Color color = Color.black;
				color.a = 0;
				_mask.color = color;
				return;
			}
		
		ClearMaskAnimation();
		Color white = Color.white;
		white.a = City.WEATHER_THUNDER_MASK_ALPHA;
		Color clear = Color.white;
		clear.a = 0f;
		float time = City.WEATHER_THUNDER_FLASH_TIME;

		_maskAni = DOTween.Sequence();
		_maskAni.SetDelay(0.1f);
		for (int i = 0; i < City.WEATHER_THUNDER_FLASH_COUNT; ++i)
			{
				// Each tween reads _mask.color when it starts, so every fade begins from the
				// colour left by the previous step.
				_maskAni.Append(DOTween.To(() => _mask.color, delegate(Color c)
					{
						_mask.color = c;
					}, white, time));
				_maskAni.Append(DOTween.To(() => _mask.color, delegate(Color c)
					{
						_mask.color = c;
					}, clear, time));
			}
	}
}
