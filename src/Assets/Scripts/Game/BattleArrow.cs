/*
 * Places an arrow at a fixed fraction of the screen height, then swings it each tick between
 * -City.ARROW_ROTATION and +City.ARROW_ROTATION, bouncing at the bounds. When the first guide is
 * unfinished, CheckGuideAnimation switches TickRotation to a scripted swing. That swing goes to
 * one bound, then the other, then back to zero, and dispatches SHOW_GUIDE_HAND. GetRotate reports
 * 0 while the guide runs. Show and ResetRotation restart the swing at 0, heading positive.
 */
using UnityEngine;
using DG.Tweening;
using PelbeRio;
using Game.User;

public class BattleArrow : MonoBehaviour
{
    public GameObject _arrowBg;
    public GameObject _arrow;

    private float _rotate;
    private int _dir;

    private bool _isInGuide;
    private int _guideStep;

    public void InitComponent()
    {

        Vector3 pos = Vector3.zero;        
        // Orthographic size is half the visible height, so len is the full height in world units.
        // rate turns the pixel position into a fraction of the screen: ARROW_POS 200 of 1000 gives
        // 0.2, placing the arrow 20% up from the bottom edge.
        float len = Camera.main.orthographicSize * 2;
        float rate = City.ARROW_POS * 1f / GameCfg.SCREEN_HEIGHT;
        pos = Vector3.zero;
        pos.y = -len / 2 + len * rate;
        this.gameObject.transform.localPosition = pos;

        Vector3 scale = this.gameObject.transform.localScale;
        scale.x = City.ARROW_SCALE;
        scale.y = City.ARROW_SCALE;
        this.gameObject.transform.localScale = scale;

        ResetRotation();
    }

    /// <summary>
    /// Reports 0 during the guide so callers never see the scripted swing angle.
    /// </summary>
    public float GetRotate()
    {
        if (_isInGuide)
            return 0;
        return _rotate;
    }

    public void ResetRotation()
    {
        _dir = 1;
        SetRotation(0, false);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        ResetRotation();
    }

    public void Hide()
    {
        _isInGuide = false;
        this.gameObject.SetActive(false);

    }

    public void TickRotation()
    {
        if (TickInGuide())
            return;

        // An overshoot snaps to the bound on the current side and flips direction: with limit 60,
        // angle 58 and step 5 the angle reaches 63, is snapped to 60, and _dir becomes -1.
        _rotate += City.DELTA_TIME * City.ARROW_SPEED * _dir;
        if (_rotate > City.ARROW_ROTATION || _rotate < -City.ARROW_ROTATION)
        {
            _rotate = City.ARROW_ROTATION * _dir;
            _dir = -_dir;
        }
        SetRotation(_rotate, false);
    }

    public void SetRotation(float rot, bool withTween=true)
    {
        _rotate = rot;

        Vector3 rotation = _arrow.transform.localEulerAngles;
        rotation.z = rot;
        if (withTween)
        {
            DOTween.To(() =>
            {
                return _arrow.transform.localEulerAngles;
            }, x =>
            {
                _arrow.transform.localEulerAngles = x;
            }, rotation, 0.016f);
        }
        else
        {
            _arrow.transform.localEulerAngles = rotation;
        }
         
    }

    /********************* 引导相关 ************************/

    public void CheckGuideAnimation()
    {
        _isInGuide = !ClientData.I.GuideOver && ClientData.I.GuideIndex == 0;
        if (!_isInGuide)
            return;
        _guideStep = 0;
        ResetRotation();
    }

    public bool TickInGuide()
    {
        if (!_isInGuide)
            return false;

        // Starting at 0 heading positive, step 0 ends at +bound and step 1 at -bound. Step 2 snaps
        // to 0 once the angle is within one frame's step. After that the angle stays frozen, and
        // returning true keeps the free swing off until Hide clears the flag.
        if (_guideStep < 3)
        {
            float rot = City.DELTA_TIME * City.ARROW_SPEED;
            _rotate += rot * _dir;
            if (_guideStep == 2)
            {
                float delta = Mathf.Abs(_rotate);
                if (delta < rot && delta > -rot)
                {
                    _rotate = 0;
                    _guideStep++;
                    OnGuideAnimationOver();
                }
            }
            else if (_rotate > City.ARROW_ROTATION || _rotate < -City.ARROW_ROTATION)
            {
                _guideStep++;
                _rotate = City.ARROW_ROTATION * _dir;
                _dir = -_dir;
            }

            SetRotation(_rotate, false);
        }

        return true;
    }

    public void OnGuideAnimationOver()
    {
        if (!_isInGuide)
            return;

        BEventMgr.I.dispatchEvent(GameEvent.SHOW_GUIDE_HAND);
    }
}
