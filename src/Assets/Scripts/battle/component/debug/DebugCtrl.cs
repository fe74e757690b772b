/*
 * Maps keyboard and mouse input to test and cheat actions. CheckKeyOrMouseDown is the entry point.
 * Escape dispatches a reset and Space toggles pause; otherwise the code branches on whether the
 * battle is running. While running, it handles wheel scrolling, camera column switches and map
 * clicks. When not running, number and letter keys dispatch monster or city change events and
 * Enter starts a game. Each matched key returns early, so at most one of the key actions in a
 * chain fires per call.
 */
using PelbeRio;
using UnityEngine;

/***********************************************
 * 测试控制，为游戏添加作弊功能
 ***********************************************/
public class DebugCtrl
{
    /// <summary>
    /// Inits the Object.
    /// </summary>
    public DebugCtrl()
    {

    }

    /// <summary>
    /// 游戏开始回调
    /// </summary>
    public void OnGameStart()
    {

    }

    public void Process()
    {
        // Nothing to do.
    }

    public void CheckKeyOrMouseDown()
    {
        // Checked first, so Escape wins over any other key pressed in the same frame.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_RESET);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space)) {
            if (BattleMgr.I.IsPaused()) {
                BattleMgr.I.Resume();
            }
            else {
                BattleMgr.I.Pause();
            }

            return;
        }

        // Every remaining check depends on the battle state: map input only while running, setup
        // keys only otherwise.
        if (BattleMgr.I.IsRunning()) {
            CheckMapTouch();
        }
        else {
            CheckKeyChangeMonsterAndCity();
        }
    }

    //准备状态检查切换龙，测试切换城市
    private void CheckKeyChangeMonsterAndCity()
    {
        // The ids sent as event payloads are fixed per key, and the first matching key in the
        // chain is the only one handled.
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, 1001);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, 1002);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, 1003);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, 1004);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha5)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_MONSTER_CHANGE, 1005);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Q)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, 2001);
            return;
        }

        if (Input.GetKeyDown(KeyCode.W)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, 2008);
            return;
        }

        if (Input.GetKeyDown(KeyCode.E)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, 2003);
            return;
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, 2004);
            return;
        }

        if (Input.GetKeyDown(KeyCode.T)) {
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_CITY_CHANGE, 2005);
            return;
        }

        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
            // The start event carries the client's total game count as its payload.
            BSingleton<BEventMgr>.I.dispatchEvent(GameEvent.GAME_START, BSingleton<Game.User.ClientData>.I.GameTotalTimes);
        }
    }

    //战斗过程中检查滚轮移动地图
    private void CheckMouseWheel()
    {
        // Wheel scrolling works only while City.MAP_SCROLL_TEST is set.
        if (!City.MAP_SCROLL_TEST) {
            return;
        }

        var mouseScrollDis = Input.GetAxis("Mouse ScrollWheel");

        // A dead zone of ±0.01 ignores tiny axis values. For example, a scroll value of 0.1 moves
        // the map by 0.2.
        if (mouseScrollDis < 0.01f && mouseScrollDis > -0.01f) {
            return;
        }

        //滚轮上下滚动为摄像机垂直方向移动
        var map = BattleMgr.I.GetMap();
        map.MoveMap(mouseScrollDis * 2f);
    }

    //战斗过程中点击地图操作
    private void CheckMapTouch()
    {
        CheckMouseWheel();

        // These column switches run before the touch flag check, so they work even when
        // MAP_TOUCH_TEST is off.
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            BattleMgr.I.ChangeCameraSize(City.GRID_COL_MAX);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow)) {
            BattleMgr.I.ChangeCameraSize(City.GRID_COL);
        }

        // Clicks count only on the frame the left button goes down, and only while the touch test
        // flag is set.
        if (!City.MAP_TOUCH_TEST || !Input.GetMouseButtonDown(0)) {
            return;
        }

        var map = BattleMgr.I.GetMap();
        var cameraPara = BattleMgr.I.GetCamera();

        var stageRoot = map.GetStageRoot();
        //以屏幕左下角为源点，XZ平面空间
        var touchX = (Input.mousePosition.x / Screen.width) * cameraPara._width - cameraPara._width / 2;
        var touchY = (Input.mousePosition.y / Screen.height) * cameraPara._height - cameraPara._height / 2;
        //屏幕空间的位置再加上摄像机的位置
        touchY = touchY + Camera.main.transform.localPosition.y;

        //开启调试，点击的位置会自动播个爆炸
        if (City.DEBUG_DAMAGE_BUILDING) {
            // The building damage test takes priority over the monster placement test when both
            // flags are set.
            var stagePos = stageRoot.ChangeMapPosToStagePos(new Vector3(touchX, touchY));
            var stageId = stageRoot.GetStageIdFromStagePos(stagePos.x, stagePos.y);
            var stage = stageRoot.GetStageById(stageId);
            // No stage is found when the click falls outside every stage, and then nothing
            // happens.
            if (stage != null) {
                stage.DamageBuildingWithStagePos(stagePos.x, stagePos.y);
            }
        }
        else if (City.DEBUG_MONSTER_SET_POS) {
            var monster = map.GetMonster();
            // The position is captured before RunToPos, so the damage calculation gets the path
            // from the old position to the new one.
            var preBodyPos = monster.transform.localPosition;
            monster.RunToPos(touchX, touchY);
            map.CalcMonsterDamage(preBodyPos, monster.transform.localPosition);
            DrawPoly(stageRoot.gameObject, map.GetDamagePoly());
        }
    }

    public void DrawPoly(GameObject root, Vector2[] vertices)
    {
    }
}
