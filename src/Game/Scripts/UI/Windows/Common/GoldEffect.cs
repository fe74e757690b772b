/*
 * A flying coin effect: a pooled gold Spine animation inside a Common/GoldEffect component, placed
 * on GRoot above other UI. fly first tweens the node to the start point over half a second, then
 * builds a queue of path points toward the target, and each Update call moves the node to the next
 * point. When the queue empties, ActionOver turns true, which kills the tween, removes the node
 * and unregisters the effect from EffectManager.
 */
using PelbeRio;
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

//金币移动
public class GoldEffect
{
    GComponent guiNode;
    float fromX;
    float fromY;
    float toX;
    float toY;
    Queue<Vector2> posArr;
    Sequence goldAni;
    Vector2 curPos;
    bool _actionOver;
    public GoldEffect(float x = 0, float y = 0)
    {
        guiNode = UIPackage.CreateObject("Common", "GoldEffect").asCom;
        guiNode.SetXY(x, y);
        guiNode.sortingOrder = 1000;
        // The field already defaults to false, so this assignment triggers none of the setter's
        // cleanup.
        this.ActionOver = false;
        GGraph node = guiNode.GetChild("node").asGraph;
        GameObject spineObj = BSingleton<SpineFactory>.I.GetSpineObject(City.RES_SPINE_GOLD);
        spineObj.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "animation", true);
        GoWrapper wrapper = new GoWrapper(spineObj);
        wrapper.SetScale(100, 100);
        node.SetNativeObject(wrapper);
    }

    public void SetPosition(float x,float y)
    {
        ActionOver = false;
        guiNode.SetXY(x, y);
        // Adding to GRoot on every move keeps the node on screen whenever it is positioned,
        // including after ActionOver removed it.
        GRoot.inst.AddChild(guiNode);
    }

    private void runAction()
    {
        //更加精确的控制位移，并将数据记录到arr
        if (posArr == null)
        {
            Vector2 from = new Vector2(fromX, fromY);
            Vector2 mid = new Vector2((fromX + toX)*0.5f, (fromY + toY)*0.5f);
            Vector2 end = new Vector2(toX, toY);
            // This gives one point per frame at about 1000 px per second for the current frame
            // time: a 500 px flight at deltaTime 0.0167 gives ceil(0.5 / 0.0167) = 30 points.
            int count = (int)Mathf.Ceil(0.001f * PelbeRio.Utils.GetDis(toX,toY,fromX,fromY) / Time.deltaTime);
            posArr = PelbeRio.Utils.GetBezierQueue(from, mid, end, count);
        }
    }


    
    public void fly(float fromX, float fromY, float toX, float toY)
    {
        this.fromX = fromX;
        this.fromY = fromY;
        this.toX = toX;
        this.toY = toY;

        goldAni = DOTween.Sequence();
        // The tween uses -fromY because the transform's y axis points the opposite way from the
        // UI's y.
        var t1 = guiNode.displayObject.gameObject.transform.DOLocalMove(new Vector2(fromX, -fromY), 0.5f, false);
        t1.SetEase(Ease.OutQuint);
        goldAni.Append(t1);
        // The point queue exists only after the tween ends, so Update does nothing for the first
        // 0.5 s.
        goldAni.AppendCallback(runAction);
    }
    public  bool ActionOver { get { return _actionOver; } set {
            // The setter acts only on a change, so setting true again does no second cleanup.
            if (_actionOver != value) {
                _actionOver = value;
                if (value) { // change to true
                    posArr = null;
                    if (goldAni != null)
                    {
                        goldAni.Kill();
                        goldAni = null;
                    }
                    GRoot.inst.RemoveChild(guiNode);
                    BSingleton<EffectManager>.I.RemoveGold(this);
                }
            }
        }
    }
    public void Update(float dt)
    {
        if (ActionOver) {
            return;
        }

        if (posArr != null) { 
            if (posArr.Count > 0)
            {
                curPos = posArr.Dequeue();
                SetPosition(curPos.x, curPos.y);
            }
            else
            {
                ActionOver = true;
            }
        }
    }
}
