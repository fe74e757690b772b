/*
 * BattleMgr is a single shared battle controller that reacts to game events and drives the city
 * map frame by frame. The constructor subscribes its handlers to the event manager. InitScene
 * builds the map once, then applies the stored city, monster and camera size. Each Update reads
 * the first touch and, unless paused, runs one or more fixed-step Process calls that advance the
 * map, effects, the game-over countdown and the guide. During the guide, the monster nearing a
 * screen edge pauses the game, and a tap on the correct side resumes it.
 */
using PelbeRio;
using DG.Tweening;
using UnityEngine;
using Spine;


public class BattleMgr
{
    /// <summary>
    /// Seconds left before GameOver is sent; PrepareForOver sets it and zero means no countdown is
    /// running.
    /// </summary>
    private float _prepareOverTime = 0f;
    /// <summary>
    /// Ids of the city and monster last applied; ChangeCity and ChangeMonster ignore a request for
    /// the same id.
    /// </summary>
    private int _cityId = 0;
    private int _monsterId = 0;
    private Table.TableMap _cityCfg;
    private string _resPath;
    /// <summary>
    /// Created when the type initialises, so the constructor's event subscriptions exist before any
    /// event can be dispatched.
    /// </summary>
    public static readonly BattleMgr I = new BattleMgr();
    public BattleStatus Status { get; set; }
    private bool _paused = false;
    public bool IsPaused() { return _paused; }
    /// <summary>
    /// While true, Update returns before touch handling and Process, which holds the battle until
    /// OnPerfectEffectOver or a reset clears it.
    /// </summary>
    private bool _showingPerfectStart = false;
    public bool _isInGuide = false;
	public  bool clearGuide = false;

	public  GuideStatus guideStatus = GuideStatus.NULL;
	public enum GuideStatus {
		NULL, LEFT, RIGHT
	}
	/// <summary>
	/// Correct guide taps still required; GuideTouch counts it down and the guide ends at zero, and
	/// Start sets it back to 2.
	/// </summary>
	public int _guideStep = 2;
    public int controlMode = 0;
    public BattleMgr()
    {
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_START, this, Start);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_RESET, this, ResetData);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_CITY_CHANGE, this, ChangeCity);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_MONSTER_CHANGE, this, ChangeMonster);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_FINAL_RUSH_OVER, this, PrepareForOver);
        BSingleton<BEventMgr>.I.addEvent(GameEvent.GAME_SKILL_START, this, OnSkillStart);
    }

    private CityMap _map;
    private DebugCtrl _debugCtrl;
    private CameraCtrl _cameraCtrl;

    public CityMap GetMap()
    {
        return _map;
    }

    public CameraCtrl GetCamera()
    {
        return _cameraCtrl;
    }

    /// <summary>
    /// The first call creates the effect cache, controllers and map; later calls only re-run the
    /// map's guide setup.
    /// </summary>
    public void InitScene()
    {
        if (_map == null)
        {
            BSingleton<GameEffectFactory>.I.PrepareAllEffectCache();

            _debugCtrl = new DebugCtrl();
            _cameraCtrl = new CameraCtrl();

            var obj = PrefabFactory.createFromPrefab("CityMap");
            obj.name = "CityMap";
            obj.transform.localPosition = Vector3.zero;
            _map = obj.transform.GetComponent<CityMap>();
            _map.InitComponent();
        }
        else
        {
            _map.InitGuide();
        }

        controlMode = BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY);

        // A stored value of 0 is treated as unset, so SingleTouch is saved as the default and read
        // back.
        if (controlMode == 0)
        {
            BSingleton<BStorage>.I.setInt(LocalKey.CONTROL_KEY, (int)ControlMode.SingleTouch);
            controlMode = BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY);
        }

        var cityId = BSingleton<Game.User.ClientData>.I.CurCityId;
        var monsterId = BSingleton<Game.User.ClientData>.I.CurMonsterId;

        _map.GetArrow().CheckGuideAnimation();

        // This must run before Start, which reads _cityCfg.id.
        ChangeCity(cityId);
        ChangeMonster(monsterId);
        ChangeCameraSize(City.GRID_COL, true);
    }

    public bool IsRunning()
    {
        return !_paused && _map != null && Status == BattleStatus.RUNNING;
    }

    public bool IsOutSide()
    {
        return Status == BattleStatus.PREPARE;
    }

    /// <summary>
    /// Both guards make repeated Pause or Resume calls no-ops; timeScale and audio change only on a
    /// real state change.
    /// </summary>
    public void Pause()
    {
        if (_map == null || _paused)
        {
            return;
        }
        _paused = true;
        Time.timeScale = 0;
        BMonoSingleton<AudioMgr>.I.PauseAll(0);
    }

    public void Resume()
    {
        if (_map == null || !_paused)
        {
            return;
        }
        _paused = false;
        Time.timeScale = 1;
        BMonoSingleton<AudioMgr>.I.ResumeAll();
    }

    private void Start(object data)
    {
        controlMode = BSingleton<BStorage>.I.getInt(LocalKey.CONTROL_KEY);

        _showingPerfectStart = false;
        _isInGuide = false;
        // A non-null payload must parse as an int, otherwise the stored total game count is used.
        int times = data != null ? int.Parse(data.ToString()) : BSingleton<Game.User.ClientData>.I.GameTotalTimes;
        _map.StartGame(times);
        _debugCtrl.OnGameStart();
        Status = BattleStatus.RUNNING;

        var showGuide = !BSingleton<Game.User.ClientData>.I.GuideOver;
        if (showGuide)
        {
            _guideStep = 2;
            guideStatus = GuideStatus.NULL;
            if (controlMode == (int)ControlMode.SingleTouch)
            {
                _isInGuide = true;
            }
        }

        // Clears any pause left over from the guide or a menu before play begins.
        if (_paused)
            Resume();

        BSingleton<Game.User.ClientData>.I.GetCityInfo(_cityCfg.id);

        BattleUIParam uiParam = new BattleUIParam();
        uiParam.startMode = _map.GetBattleController()._startMode;
        uiParam.skillList = _map.GetSkillController().GetMonsterSkillList();
        BSingleton<UIManager>.I.ShowUI(UIId.Battle, uiParam);


        // The skeleton's timeScale is set to 0 and _showingPerfectStart stops Update, so the
        // battle stays frozen until the effect's callback fires.
        if (uiParam.startMode == GameStartMode.PERFECT)  //完美开局
        {
            _showingPerfectStart = true;
            var monster = _map.GetMonster();
            monster._skeleton.timeScale = 0f;  //先暂停
            monster.ShowEffect(MonsterEffectType.PERFECT, false, OnPerfectEffectOver);
        }
    }

    private void GameOver()
    {
        NetUtils.SendGameOver(_map.GetResult());
    }

    private void ResetData()
    {
        if (_map == null)
        {
            return;
        }

        if (_paused)
        {
            Resume();
        }
        Status = BattleStatus.PREPARE;
        _prepareOverTime = 0;
        _showingPerfectStart = false;

        BSingleton<GameEffectFactory>.I.ResetAll();
        _map.ResetData();
        ChangeCameraSize(City.GRID_COL, true);

        // A guide cut short by a reset is closed, and the guide UI is told to refresh.
        if (_isInGuide)
        {
            _isInGuide = false;
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.SHOW_GUIDE_CTRL);
        }
    }

    public void Update()
    {
        if (_map == null)
        {
            return;
        }
        _debugCtrl.Process();

        if (_showingPerfectStart)
        {
            return;
        }

        // Touches are read before the pause check because guide taps must arrive while the game is
        // paused.
        CheckTouch();

        if (_paused)
        {
            return;
        }

        // With debug speed-up on, the whole fixed step repeats several times in one frame.
        int times = 1;
        if (City.DEBUG_SPEED_UP)
        {
            times = City.DEBUG_SPEED_UP_TIMES;
        }

        for (int i = 0; i < times; i++)
        {
            Process();
        }
    }

    public void Process()
    {
        _map.Process();

        // Time moves by the fixed City.DELTA_TIME per call, not by frame time. For example, a wait
        // of 2 with a step of 0.02 ends after 100 Process calls.
        float dTime = City.DELTA_TIME;

        // 游戏结束
        if (_prepareOverTime > 0)
        {
            // GameOver fires once, because after the value drops to zero or below the outer check
            // no longer passes.
            _prepareOverTime -= dTime;
            if (_prepareOverTime <= 0)
            {
                GameOver();
            }
        }

        if (Status != BattleStatus.PREPARE)
        {
            BSingleton<GameEffectFactory>.I.Process(_map);
        }

        ProcessGuide();
    }

    public string GetCityPath()
    {
        return _resPath;
    }

    public void ChangeMonster(object data)
    {
        // The payload is parsed before the map check, so a non-numeric payload throws even before
        // the scene exists.
        var cfgID = int.Parse(data.ToString());
        if (_map == null || cfgID == _monsterId)
        {
            return;
        }
        _monsterId = cfgID;

        var monsterCfg = Table.DataCache.GetTableData<Table.TableMonster>((m) => { return m.id == cfgID; });
        if (monsterCfg != null)
        {
            _map.SetMonster(monsterCfg);
        }
    }

    public void ChangeCity(object data)
    {
        var cfgID = int.Parse(data.ToString());
        if (_map == null || cfgID == _cityId)
        {
            return;
        }
        _cityId = cfgID;
        _cityCfg = Table.DataCache.GetTableData<Table.TableMap>((c) => { return c.id == cfgID; });
        // GetCityPath returns this scene path with a trailing slash.
        _resPath = _cityCfg.scenepath + "/";

        _map.SetCity(_cityCfg);
    }

    public void PrepareForOver()
    {
        _map.OnFinalRushOver();
        Status = BattleStatus.OVER;
        _prepareOverTime = City.GAME_OVER_WAITING;
    }

    /// <summary>
    /// With isReset the camera is reset to the column count, otherwise it is moved to that column;
    /// the map edges are updated in either case.
    /// </summary>
    public void ChangeCameraSize(int col, bool isReset = false)
    {
        _map.OnEdgeSizeChange(col);

        if (isReset)
        {
            _cameraCtrl.Reset(col);
        }
        else
        {
            _cameraCtrl.SetCameraColumn(col);
        }
    }

    /// <summary>
    /// Only the first touch is read, and only on the frame it begins.
    /// </summary>
    private void CheckTouch()
    {
        if (Input.touchCount > 0)
        {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                OnTouch(touch.position.x, touch.position.y);
            }
        }
    }

    /// <summary>
    /// Guide handling runs first. Normal steering applies only while running and outside the guide.
    /// </summary>
    public void OnTouch(float px, float py)
    {
        GuideTouch(px, py);

        if (IsRunning() && !_isInGuide)
        {
            // In SingleTouch mode the half of the screen tapped sets the direction, using integer
            // division (width 1080 splits at 540). The other mode reverses the current direction
            // by negating _dir.
            if (controlMode == (int)ControlMode.SingleTouch)
            {
                if (px > Screen.width / 2)
                    _map.FlipMonsterDirection((int)MonsterDir.Right);
                else
                    _map.FlipMonsterDirection((int)MonsterDir.Left);
            }
            else
            {
                _map.FlipMonsterDirection(-_map.GetMonster()._dir);
            }
        }
    }

    /// <summary>
    /// Acts only while the guide has paused the game. A right-half tap counts only when the monster
    /// is left of x=0, and a left-half tap only when it is right of x=0. A counted tap resumes,
    /// turns the monster and uses up one step. The guide UI is refreshed on every tap made while
    /// paused.
    /// </summary>
    public void GuideTouch(float px, float py)
    {
        if (_isInGuide && _paused)
        {
            if (px > Screen.width / 2)
            {
                if (_map.GetMonster().transform.localPosition.x < 0)
                {
                    Resume();
                    _map.FlipMonsterDirection((int)MonsterDir.Right);
                    _guideStep--;
                    clearGuide = true;
                }
            }
            else
            {
                if (_map.GetMonster().transform.localPosition.x > 0)
                {
                    Resume();
                    _map.FlipMonsterDirection((int)MonsterDir.Left);
                    _guideStep--;
                    clearGuide = true;
                }
            }
            if (_guideStep <= 0)
            {
                _isInGuide = false;
            }
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.SHOW_GUIDE_CTRL);
        }

    }

    /// <summary>
    /// The screen x values at one quarter and three quarters of the width are converted to world x
    /// (width 1080 gives 270 and 810). Passing either one pauses the game and shows the prompt.
    /// guideStatus stops the same side from pausing again until the other side has triggered.
    /// </summary>
    private void ProcessGuide()
    {
        if(!_isInGuide)
        {
            return;
        }

        var monsterPos = _map.GetMonster().transform.localPosition;
        var quarterWidth = Screen.width / 4;
        var worldLeft = Camera.main.ScreenToWorldPoint(new Vector2(quarterWidth * 3, 0));
        if (monsterPos.x > worldLeft.x )
        {
            
            if (guideStatus != GuideStatus.LEFT)
            {
                clearGuide = false;
                guideStatus = GuideStatus.LEFT;
                BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.SHOW_GUIDE_CTRL);
                Pause();
            }
        }
        else if(monsterPos.x < Camera.main.ScreenToWorldPoint(new Vector2(quarterWidth, 0)).x )
        {
            if (guideStatus != GuideStatus.RIGHT)
            {
                clearGuide = false;
                guideStatus = GuideStatus.RIGHT;
                BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.SHOW_GUIDE_CTRL);
                Pause();
            }
        } 
    }

    /// <summary>
    /// A skill start removes the monster's debuff once the map exists.
    /// </summary>
    public void OnSkillStart(object data)
    {
        if (_map != null)
        {
            _map.GetMonster().RemoveDebuff();
        }
    }

    /// <summary>
    /// Ignored when the battle is no longer running. Otherwise the block on Update is lifted and
    /// the monster starts running in its current direction.
    /// </summary>
    public void OnPerfectEffectOver(TrackEntry trackEntry)
    {
        if (!IsRunning())
        {
            return;
        }

        _showingPerfectStart = false;
        var monster = _map.GetMonster();
        monster.StartToRun(monster._dir);
        //播放一次加速动画
        BSingleton<GameEffectFactory>.I.PlaySpeedEffect();
    }
}
