/*
 * Drops a bomb onto the monster at random intervals during a game. Process ticks a state machine.
 * In NONE it counts down, then picks an x, moves to WAITING and dispatches BOMB_TWINKLE. WAITING
 * is not ticked; it ends when BOMB_TWINKLE_END starts the fall from the top of the view. FLYING
 * tests each tick's fall against the monster's rectangle, and after an accepted hit HITTING keeps
 * the bomb sinking until BOMB_HIT_END hides it and plays the explosion. Init must run once before
 * DealGameStart, which reads the map, camera and interval config.
 */
using Spine;
using UnityEngine;
using Spine.Unity;
using PelbeRio;

public class BombTrap
{
    public bool IsInGaming { get; private set; }

    public bool HasBomb { get; private set; }

    public BombState State { get; private set; }

    private SkeletonAnimation _bomb;
    private readonly string BOMB_ANI_NAME = "animation";

    private SkeletonAnimation _bombExplode;
    private readonly string EXPLODE_ANI_NAME = "baodian";

    public float[] _randInterval;           // 范围时间最大 最小
    public float _nextFlyTime;              // 计时
    /// <summary>
    /// World x chosen when the countdown ends, kept until StartFlyBomb uses it.
    /// </summary>
    public float _flyPositionX;

    private CameraCtrl _camera;
    private CityMap _map;
    private Monster _monster;
    private Vector3[] _monsterRect;

    public void Init()
    {
        State = BombState.NONE;
        IsInGaming = false;
        HasBomb = false;
        _randInterval = new float[2];

        GameObject go = SpineFactory.I.GetSpineObject(City.RES_EFFECT_BOMB);
        _bomb = go.GetComponent<SkeletonAnimation>();
        // Draws above the monster, with the explosion one layer above the bomb.
        _bomb.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 2;
        _bomb.gameObject.SetActive(false);

        go = SpineFactory.I.GetSpineObject(City.RES_EFFECT_EXPLODE);
        _bombExplode = go.GetComponent<SkeletonAnimation>();
        // Complete fires for any finished track, so the handler filters by animation name.
        _bombExplode.state.Complete += OnExplodeEnd;
        _bombExplode.gameObject.GetComponent<MeshRenderer>().sortingOrder = City.Z_MONSTER + 3;
        _bombExplode.gameObject.SetActive(false);
        Vector3 scale = _bombExplode.transform.localScale;
        scale.x = 0.4f;
        scale.y = 0.4f;
        _bombExplode.transform.localScale = scale;

        _monsterRect = new Vector3[4];
        for( int i=0; i<_monsterRect.Length; i++ )
        {
            _monsterRect[i] = Vector3.zero;
        }

        // 监听动画结束事件 ====================================
        BEventMgr.I.addEvent(GameEvent.BOMB_TWINKLE_END, this, StartFlyBomb);

        // Handlers stay registered between games. Their IsInGaming and HasBomb checks make them do
        // nothing outside a game.
        BEventMgr.I.addEvent(GameEvent.BOMB_HIT_END, this, OnBombHitEnd);
    }

    public void ResetData()
    {
        HasBomb = false;
        IsInGaming = false;
        State = BombState.NONE;
        _bomb.gameObject.SetActive(false);
        _bombExplode.gameObject.SetActive(false);
    }

    public void Process()
    {
        if (!IsInGaming || !HasBomb)
        {
            return;
        }

        switch (State)
        {
            case BombState.NONE:
                TickCountDown();
                break;
            case BombState.FLYING:
                TickFlying();
                break;
            case BombState.HITTING:
                TickHitting();
                break;
        }
    }


    public void DealGameStart(Table.TableBuild buildCfg)
    {
        IsInGaming = true;
        // A null config means no bomb, and Process then does nothing.
        HasBomb = buildCfg != null;
        State = BombState.NONE;

        _camera = BattleMgr.I.GetCamera();
        _map = BattleMgr.I.GetMap();
        _monster = _map.GetMonster();

        _randInterval[0] = 0;
        _randInterval[0] = 1;
        if (HasBomb)
        {
            // Gaps are in milliseconds: {3000, 5000} gives a 3 to 5 s wait. A single value gives a
            // fixed wait.
            _randInterval[0] = buildCfg.gap[0] / 1000f;
            if (buildCfg.gap.Length > 1)
            {
                _randInterval[1] = buildCfg.gap[1] / 1000f;
            }
            else
            {
                _randInterval[1] = _randInterval[0];
            }
        }
        RandNextFlyTime();
    }

    public void DealGameOver()
    {
        IsInGaming = false;
        State = BombState.NONE;
        _bomb.gameObject.SetActive(false);
        // Plays the explosion at the bomb's last position unless one is already showing.
        if (!_bombExplode.gameObject.activeInHierarchy)
            ShowExplode();
    }
    
    public void ShowExplode()
    {
        _bombExplode.gameObject.SetActive(true);
        _bombExplode.transform.localPosition = _bomb.gameObject.transform.localPosition;
        _bombExplode.skeleton.SetToSetupPose();
        _bombExplode.state.SetAnimation(0, EXPLODE_ANI_NAME, false);
    }

    public void OnExplodeEnd(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == EXPLODE_ANI_NAME)
        {
            _bombExplode.gameObject.SetActive(false);
        }
    }

    // 发射炸弹
    public void StartFlyBomb()
    {
        if(!IsInGaming || !HasBomb)
            return;
        AudioMgr.I.PlaySound(City.MUSIC_BOMB_FLY_OUT);
        State = BombState.FLYING;
        _bomb.gameObject.SetActive(true);
        Vector3 pos = _bomb.transform.localPosition;
        pos.x = _flyPositionX;
        // The bomb starts at the top edge of the view: camera y plus half the view height.
        pos.y = Camera.main.transform.localPosition.y + _camera._height / 2;
        _bomb.transform.localPosition = pos;
        _bomb.skeleton.SetToSetupPose();
        _bomb.state.SetAnimation(0, BOMB_ANI_NAME, true);
    }


    public void OnBombHitEnd()
    {
        if (!IsInGaming || !HasBomb)
            return;
        State = BombState.NONE;
        _bomb.gameObject.SetActive(false);
        ShowExplode();
    }


    // 倒计时中
    public void TickCountDown()
    {
        // The next wait is rolled at once, so the countdown is ready when the state returns to
        // NONE.
        _nextFlyTime -= City.DELTA_TIME;
        if (_nextFlyTime < 0)
        {
            RandNextFlyTime();
            State = BombState.WAITING;
            // w keeps a 1-unit margin from each side, and shifting the 0 to 2w draw by -w centres
            // x on the view. A view width of 10 gives w = 4.
            float w = _camera._width / 2 - 1;
            _flyPositionX = Util.RandomFloatSimple(0, w * 2) - w;
            BEventMgr.I.dispatchEvent(GameEvent.BOMB_TWINKLE, _flyPositionX);
        }
    }

    // 飞翔中
    public void TickFlying()
    {
        Vector3 pos = _bomb.transform.localPosition;
        pos.y -= City.BOMB_SPEED;
        _bomb.transform.localPosition = pos;

        if (CheckMonsterInBombArea())
        {
            // The map decides whether the hit counts. If it does not and the current skill is
            // GIANT, the bomb explodes at once; otherwise it keeps falling.
            if (_map.OnBombHitMonster())
            {
                State = BombState.HITTING;
            }
            else
            {
                SkillEffectBase skill = _map.GetSkillController().GetCurrentSkill();
                if (skill != null && skill._skillType == SkillType.GIANT)
                {
                    OnBombHitEnd();
                }
            }
        }
        else if (pos.y < Camera.main.transform.localPosition.y - _camera._height)
        {
            // Past one full view height below the camera centre, which is half a view below the
            // bottom edge, the countdown resumes.
            State = BombState.NONE;
        }
    }

    // 撞击中
    public void TickHitting()
    {
        Vector3 pos = _bomb.transform.localPosition;
        // Keeps sinking at the hit speed until BOMB_HIT_END.
        pos.y -= City.BOMB_HITTING_SPEED;
        _bomb.transform.localPosition = pos;
    }


    public bool CheckMonsterInBombArea()
    {
        Vector3 bombPos = _bomb.gameObject.transform.localPosition;

        Vector3 endPos = _bomb.gameObject.transform.localPosition;
        // The test segment runs up from the bomb by BOMB_AREA_OFFSET + BOMB_AREA + BOMB_SPEED. It
        // covers the bomb's area plus the distance fallen since the last tick, so one tick's drop
        // cannot skip past the monster.
        endPos.y += City.BOMB_AREA_OFFSET + City.BOMB_AREA + City.BOMB_SPEED;

        Vector3 monsterPos = _monster.transform.localPosition;
        // The corners treat the monster position as bottom centre, in the order bottom-left,
        // top-left, top-right, bottom-right.
        _monsterRect[0].x = monsterPos.x - _monster._width / 2;
        _monsterRect[0].y = monsterPos.y;
        _monsterRect[1].x = monsterPos.x - _monster._width / 2;
        _monsterRect[1].y = monsterPos.y + _monster._height;
        _monsterRect[2].x = monsterPos.x + _monster._width / 2;
        _monsterRect[2].y = monsterPos.y + _monster._height;
        _monsterRect[3].x = monsterPos.x + _monster._width / 2;
        _monsterRect[3].y = monsterPos.y;

        if (BMath.LineCrossRectangle(endPos, bombPos, _monsterRect))
            return true;

        return false;
    }

    // 随机投掷时间
    public void RandNextFlyTime()
    {
        // The wait is drawn between the minimum and maximum seconds set in DealGameStart.
        _nextFlyTime = Util.RandomFloatSimple(_randInterval[0], _randInterval[1]);
    }

}
