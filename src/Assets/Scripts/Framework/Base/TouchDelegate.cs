/*
 * Tracks fingers (here, mouse button 0 standing in as finger 0) for on-screen listeners and fires
 * their down, move and up callbacks. Each TouchDelegate claims up to touchNumLimit fingers that
 * start inside its touchArea and keeps their positions in reusable TouchStruct slots. TouchManager
 * holds a static, sorted list of delegates, which each delegate joins from its constructor. Its
 * Update turns mouse state into a Touch and passes it to the delegates in list order. A press
 * stops travelling down the list at the first delegate that accepts it and has swallow set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchDelegate {
	public int id;
	public int priority;
	public bool touchAble  = true;
	/// <summary>
	/// Maximum number of fingers tracked at once; it also sets the length of touches.
	/// </summary>
	public int touchNumLimit;
	public Rect touchArea;
    public bool swallow = false;

    /// <summary>
    /// Number of occupied slots; checkTouchDown refuses new fingers once this reaches
    /// touchNumLimit.
    /// </summary>
    public int curTouchNum = 0;
	/// <summary>
	/// A slot counts as free while its fingerId is negative: addTouch looks for that, and
	/// checkTouchUp writes -1 to release it.
	/// </summary>
	public TouchStruct[] touches;
	/// <summary>
	/// Indexed by (int)TouchHandlerType, so the four entries line up with that enum's values; a
	/// null entry means no callback.
	/// </summary>
	public TouchEventHandler[] handlers;

    public TouchDelegate(int limitNum = 1, int prio = 0) {
        priority = prio;
        touchNumLimit = limitNum;
        // The area defaults to the whole screen as sized at construction time, in the same pixel
        // space as Touch.position.
        touchArea = new Rect(0, 0, Screen.width, Screen.height);
        touches = new TouchStruct[limitNum];
        handlers = new TouchEventHandler[4];

        // Runs before registration so every slot exists; checkTouchMove and checkTouchUp read
        // touches[i] without a null check.
        reset();
        // Registration happens here, so a new delegate gets input at once until it is passed to
        // TouchManager.removeListener.
        TouchManager.registerTouchListener(this);
    }

	public void setHandler(TouchHandlerType tp, TouchEventHandler handler) {
		handlers[(int)tp] = handler;
	}

    /// <summary>
    /// Fills any null slots, resets every slot and zeroes the count; tracked fingers are dropped
    /// without an OnTouchUp call.
    /// </summary>
    public void reset() {
        curTouchNum = 0;
		for (int i = 0; i < touches.Length; i++) {
			if (touches[i] == null) {
				touches[i] = new TouchStruct();
			}

			touches[i].reset();
		}
    }

    public void setTouchEnable(bool able) {
        touchAble = able;
        // Enabling or disabling also forgets every finger currently held.
        reset();
    }

    public void setTouchArea(float x, float y, float width, float height) {
        touchArea.x = x;
        touchArea.y = y;
        touchArea.width = width;
        touchArea.height = height;
    }

	public bool checkTouchDown(Touch touch) {
        if (!touchAble)
            return false;

        if (curTouchNum >= touchNumLimit)
            return false;

        Vector2 touchPos = touch.position;
        // Edges are inclusive. With an area of (0,0,100,50), the point (100,50) is accepted and
        // (100.5,50) is rejected.
        if (touchPos.x < touchArea.x || touchPos.x > (touchArea.x + touchArea.width) || touchPos.y < touchArea.y || touchPos.y > (touchArea.y + touchArea.height))
            return false;

        return addTouch(touch);
	}

	public bool checkTouchUp(Touch touch) {
        if (!touchAble)
            return false;

        for (int i = 0; i < touches.Length; i++) {
            if (touches[i].fingerId == touch.fingerId) {
                // Position and delta are refreshed before the slot is freed, so the up handler
                // sees the final movement.
                updateTouchData(touches[i], touch);
                touches[i].fingerId = -1;
                curTouchNum--;

				if (handlers [(int)TouchHandlerType.OnTouchUp] != null)
					handlers [(int)TouchHandlerType.OnTouchUp].Invoke (touches [i]);
                return true;
            }
        }

        return false;
	}
    public bool checkTouchMove(Touch touch) {
        if (!touchAble)
            return false;

		for (int i = 0; i < touches.Length; i++) {
			if (touches[i].fingerId == touch.fingerId) {
				updateTouchData(touches[i], touch);
				if (handlers [(int)TouchHandlerType.OnTouchMove] != null)
					handlers [(int)TouchHandlerType.OnTouchMove].Invoke (touches [i]);
				return true;
			}
		}

        return false;
    }

	/// <summary>
	/// The delta is measured from the last stored position. If x was 10 and the finger is now at
	/// 25, deltaX becomes 15 and x becomes 25.
	/// </summary>
	public void updateTouchData(TouchStruct data, Touch touch) {
		Vector2 pos = touch.position;
		data.deltaX = pos.x - data.x;
		data.deltaY = pos.y - data.y;
		data.x = pos.x;
		data.y = pos.y;
	}

	public bool addTouch(Touch touch) {
		TouchStruct data;
		for (int i = 0; i < touches.Length; i++) {
			data = touches [i];
			// The first free slot wins; start and current positions are both set to the press
			// point and deltas are zeroed.
			if (data.fingerId < 0) {
				Vector2 pos = touch.position;
				data.fingerId = touch.fingerId;
				data.x = pos.x;
				data.y = pos.y;
				data.startX = pos.x;
				data.startY = pos.y;
				data.deltaX = 0.0F;
				data.deltaY = 0.0F;

				curTouchNum++;

				if (handlers [(int)TouchHandlerType.OnTouchDown] != null)
					handlers [(int)TouchHandlerType.OnTouchDown].Invoke (data);

				return true;
			}
		}

		// Every slot is occupied, so the finger is not tracked.
		return false;
	}
}


public class TouchManager {
    /// <summary>
    /// Incremented before use, so delegate ids start at 1 and follow registration order.
    /// </summary>
    static int _touchIds = 0;
    static List<TouchDelegate> targets = new List<TouchDelegate>();

    public static void registerTouchListener(TouchDelegate target) {
        if (checkTargetExists(target)) return;

        target.id = ++_touchIds;
        targets.Add(target);
        // Sorted ascending by id + priority*1000. With a = id 3, priority 0 (key 3) and b = id 1,
        // priority 1 (key 1001), a is dispatched first.
        targets.Sort(delegate(TouchDelegate a, TouchDelegate b) {
            return (a.id + a.priority*1000)-(b.id + b.priority * 1000);
        });
    }

    public static void removeListener(TouchDelegate target) {
        targets.Remove(target);
    }

    /// <summary>
    /// Only mouse input is routed here.
    /// </summary>
    public static void Update() {
        MousePick(); 
    }

    /// <summary>
    /// Maps touch phases onto the down, up and move handlers; Stationary touches are ignored.
    /// </summary>
    static void MobilePick() {
        Touch[] touches = Input.touches;
        foreach (Touch touch in touches) {
            if (touch.phase == TouchPhase.Began) {
                onMouseDown(touch);
            }

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                onMouseUp(touch);
            }

            if (touch.phase == TouchPhase.Moved) {
                onMouseMove(touch);
            }
        }
    }

    static void MousePick() {
        // Only one event is sent per frame, so the frame that presses or releases the button sends
        // no move.
        if (Input.GetMouseButtonDown(0)) {
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = Input.mousePosition;
            onMouseDown(t);
            return;
        }

        if (Input.GetMouseButtonUp(0)) {
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = Input.mousePosition;
            onMouseUp(t);
            return;
        }

        if (Input.GetMouseButton(0)) {
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = Input.mousePosition;
            onMouseMove(t);
            return;
        }
    }

    static void onMouseDown(Touch touch) {
        // Iterates over a copy, so callbacks can add or remove listeners without disturbing the
        // loop.
        foreach (var item in targets.ToArray()) {
			// Propagation stops only when this delegate both accepted the press and swallows it.
			if (item.checkTouchDown (touch) && item.swallow)
				break;
        }
    }

	static void onMouseMove(Touch touch) {
        // Every delegate is offered the move; each reacts only if it holds a slot with this
        // fingerId.
        foreach (var item in targets.ToArray()) {
			item.checkTouchMove (touch);
        }
    }

    static void onMouseUp(Touch touch) {
		foreach (var item in targets.ToArray()) {
			item.checkTouchUp (touch);
		}
    }
    static bool checkTargetExists(TouchDelegate target) {
        // Compares by reference, so the same instance is never added twice.
        foreach (TouchDelegate item in targets) {
            if (item == target) return true;
        }
        return false;
    }
}
