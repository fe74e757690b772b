/*
 * Runs a spring-trap jump that carries the monster forward. The body squashes, rises while scaling
 * up, stretches, falls back, and squashes again before settling to its original height. The shadow
 * grows and shrinks in step, delayed by intervals that match the body's squash and hold. Until the
 * effect is over, each Process call moves the monster by the controller speed scaled by a rate,
 * plus a fixed speed. When the animation ends the effect deals area damage with a shock effect,
 * restores the transforms and resumes running. ForceStop ends it immediately without damage or
 * resuming.
 */
using PelbeRio;
using DG.Tweening;
using Game;
using Game.City;
using Game.Effect;
using Game.Sdk;
using Table;
using UnityEngine;

public class SpringJump : SkillEffectBase
{
    private CityMap _map;
    private CameraCtrl _camera;
    private Monster _monster;
    private GameObject _body;
    private SpriteRenderer _shaddow;

    private Vector3 _bodyPrePos;
    private Vector3 _shaddowPrePos;
    private Vector3 _bodyPreScale;
    private Vector3 _shaddowPreScale;
    private Sequence _bodyAni;
    private Sequence _shaddowAni;
    private BattleCtrl _ctrl;
    private StageRoot _stage;
    private float speed;

    public SpringJump() : base(SkillType.TRAP_SPRING)
    {
    }

    public override void InitConfig(TableGene skillCfg)
    {
        base.InitConfig(skillCfg);
    }

    public override void Start()
    {
        base.Start();
        float time = City.SKILL_JUMP_UP_TIME + City.SKILL_JUMP_DOWN_TIME + City.SKILL_BEFORE_TIME;
        // Fixed travel per Process call is the jump distance over the summed phase times, e.g. 6 /
        // (0.4 + 0.4 + 0.2) = 6.
        speed = City.SKILL_JUMP_DISTANCE / time;
        _map = BattleMgr.I.GetMap();
        _camera = BattleMgr.I.GetCamera();
        _monster = _map.GetMonster();
        _body = _monster._body;
        _shaddow = _monster._shaddow;
        _ctrl = _map.GetBattleController();
        _stage = _map.GetStageRoot();
        _bodyPreScale = _body.transform.localScale;
        _shaddowPreScale = _shaddow.transform.localScale;
        _bodyPrePos = _body.transform.localPosition;
        _shaddowPrePos = _shaddow.transform.localPosition;
        _monster.StopAnimation();
        _bodyAni = DOTween.Sequence();
        _shaddowAni = DOTween.Sequence();
        // Sound and vibration fire once at launch, before the tweens begin.
        AudioMgr.I.PlaySound(City.MUSIC_TRAP_SPRINGJUMP, false);
        _map.Vibrate();
        OnAnimationStart();
    }

    private void OnAnimationStart()
    {
        RunBodyAction();
        RunShaddowAction();
    }
    private Vector3 DoTweenGetter() {  return _body.transform.localScale;}
        
    private void DoTweenSetter(Vector3 scale)
    {
        scale.x = _monster.GetFactScaleX(scale.x);
        _body.transform.localScale = scale;
    }
    
    private void RunBodyAction()
    {
        float bodyScale =City.SKILL_JUMP_BODY_SCALE;
        Vector3 bodyTgtScale =new Vector3(_bodyPreScale.x * bodyScale, _bodyPreScale.y * bodyScale, _bodyPreScale.z * bodyScale);
        float upTime = City.SKILL_JUMP_UP_TIME;
        Sequence upSeq = DOTween.Sequence();
       var upScale=DOTween.To(DoTweenGetter, DoTweenSetter, bodyTgtScale, upTime)
            .SetEase(Ease.OutQuint);
        upSeq.Append(upScale);
        Tweener moveY = _body.transform.DOLocalMoveY( City.SKILL_JUMP_HEIGHT, upTime)
            .SetEase(Ease.OutQuint);
        // Insert at 0 makes the rise to SKILL_JUMP_HEIGHT run alongside the scale-up over the same
        // upTime.
        upSeq.Insert(0f,moveY);
        Sequence downSeq = DOTween.Sequence();
        var downScale=DOTween.To(DoTweenGetter, DoTweenSetter, _bodyPreScale, City.SKILL_JUMP_DOWN_TIME)
            .SetEase(Ease.InQuint);
        downSeq.Append(downScale);
        moveY = _body.transform.DOLocalMoveY(0f, City.SKILL_JUMP_DOWN_TIME).SetEase(Ease.InQuint);
        downSeq.Insert(0f, moveY);
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.SKILL_BEFORE_SCALE, City.SKILL_BEFORE_TIME));
        _bodyAni.Append(upSeq);
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.SKILL_Y_SCALE, City.SKILL_Y_TIME));
        _bodyAni.Append(downSeq);
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y * City.SKILL_FINALLY_SCALE,
            City.SKILL_FINALLY_TIME));
        // A short final tween returns the Y scale to its saved value before the callback, so the
        // body is already upright when the effect ends.
        _bodyAni.Append(_body.transform.DOScaleY(_bodyPreScale.y, 0.05f));
        _bodyAni.AppendCallback(OnAnimationEnd);
    }

    private void RunShaddowAction()
    {
        float shadowScale = City.SKILL_JUMP_SHADDOW_SCALE;
        Vector3 shadowTgtScale = new Vector3(_shaddowPreScale.x * shadowScale, _shaddowPreScale.y * shadowScale,
            _shaddowPreScale.z * shadowScale);
        Sequence upSeq = DOTween.Sequence();
        var upScale=_shaddow.transform.DOScale(shadowTgtScale, City.SKILL_JUMP_UP_TIME)
            .SetEase(Ease.OutQuint);
        upSeq.Append(upScale);
        Sequence downSeq = DOTween.Sequence();
        var downScale = _shaddow.transform.DOScale(_shaddowPreScale, City.SKILL_JUMP_DOWN_TIME)
            .SetEase(Ease.InQuint);
        downSeq.Append(downScale);
        // The intervals match the body's squash and Y-stretch durations, keeping the shadow's grow
        // and shrink aligned with the rise and fall.
        _shaddowAni.AppendInterval(City.SKILL_BEFORE_TIME);
        _shaddowAni.Append(upSeq);
        _shaddowAni.AppendInterval(City.SKILL_Y_TIME);
        _shaddowAni.Append(downSeq);
    }

    private void CalcDamage()
    {
        if (SkillConfig != null)
        {
            // The shock effect is played at the monster's world position, while the damage uses
            // its local position.
            EffectManager.I.PlayShock(_monster.transform.position, 0.75f, SkillConfig.effect);
            Vector3 monsterPos = _monster.transform.localPosition;
            // The area is widened by twice the skill value, e.g. _areaY 2 and value 1 give h = 4.
            int w = _monster._areaX + SkillConfig.value * 2;
            int h = _monster._areaY + SkillConfig.value * 2;
            _map.CalcAreaDamage(monsterPos, w, h);
        }
    }
    
    private void OnAnimationEnd()
    {
        if (!IsOver)
        {
            // Damage is dealt before StopAll, and running resumes only after the transforms are
            // restored; StopAll's AllOver also sets IsOver, which halts Process movement.
            CalcDamage();
            StopAll();
            _monster.StartToRun(_monster._dir);
        }
    }

    public override void Process()
    {
        base.Process();
        // After the effect finishes, Process no longer moves the monster.
        if (IsOver)
        {
            return;
        }

        // Movement combines the controller's current speed scaled by SKILL_JUMP_RATE with the
        // fixed jump speed from Start.
        float moveDis = _ctrl._curSpeed * City.SKILL_JUMP_RATE + speed;
        _map.MoveMonster(moveDis, 0f, false);
    }

    public override bool ForceStop()
    {
        // Unlike the natural end, this path deals no damage and does not restart running.
        StopAll();
        return true;
    }
    public override void StopAll()
    {
        if (!Started)
        {
            return;
        }

        if (_bodyAni != null)
        {
            _bodyAni.Kill();
            _bodyAni = null;
        }

        if (_shaddowAni != null)
        {
            _shaddowAni.Kill();
            _shaddowAni = null;
        }

        _body.transform.localPosition = _bodyPrePos;
        _body.transform.localScale = _bodyPreScale;
        _shaddow.transform.localPosition = _shaddowPrePos;
        _shaddow.transform.localScale = _shaddowPreScale;
        AllOver();
    }
}
