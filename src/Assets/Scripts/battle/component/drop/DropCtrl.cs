/*
 * Decides which items drop as the player covers distance. The constructor builds distance
 * thresholds with chances and parses per-game scripted drop lists from City config.
 * SetDropAbleList must be called before each game: early games covered by a scripted list switch
 * to fixed mode, while later games reset the threshold flags and build a weighted pool from the
 * given ids. TryDrop then either hands out the next scripted item or rolls once per newly passed
 * threshold, picking a weighted item through Drop. Every dropped id is collected in _curDrops.
 */
using System.Collections.Generic;
using PelbeRio;

/***********************************************
 * 掉道具
 ***********************************************/
public class DropCtrl
{
    /// <summary>
    /// One entry per distance threshold; state marks a threshold already rolled in this game.
    /// </summary>
    public DropState[] _dropState;      //状态表
    public List<DropWeight> _dropAbles; //可以掉落的列表和对应的权重
    public List<int> _curDrops;         //到底部层之前的已掉落的道具
    private bool _isFixedDrop;
    private List<List<FixedDropStruct>> _fixedCfgList;
    private List<FixedDropStruct> _usingFixedList;
    public DropCtrl()
    {
        _curDrops = new List<int>();
        _dropAbles = new List<DropWeight>();
        _fixedCfgList = new List<List<FixedDropStruct>>();

        // DROP_DISTANCE is read with the same index, so it needs at least as many entries as
        // DROP_CHANCE.
        var totalDrop = City.DROP_CHANCE.Length;
        _dropState = new DropState[totalDrop];
        for (int i = 0; i < totalDrop; i++) {
            _dropState[i] = new DropState {
                distance = City.DROP_DISTANCE[i],
                dropChance = City.DROP_CHANCE[i] / 10f,
                state = false
            };
        }

        for (int i = 0, searchLen = City.DROP_FIXED_ITEMS.Length; i < searchLen; i++) {
            var cfgStr = City.DROP_FIXED_ITEMS[i];
            var curCfgList = new List<FixedDropStruct>();
            // The list is added even for empty config, so index i stays matched to game i + 1. An
            // empty list makes FixedDrop return false for that whole game.
            _fixedCfgList.Add(curCfgList);
            if ((cfgStr == null) || (cfgStr.Length <= 0)) {
                continue;
            }

            // Entries are comma separated, and an entry that parses to null is skipped.
            var infoList = cfgStr.Split(',');
            foreach (var info in infoList) {
                var fixedStruct = FixedDropStruct.ParseFromString(info);
                if (fixedStruct != null) {
                    curCfgList.Add(fixedStruct);
                }
            }
        }
    }

    public void SetDropAbleList(int gameTimes, List<int> ids)
    {
        BLog.Log("开始第 " + gameTimes + " 局游戏");
        _isFixedDrop = false;
        _curDrops.Clear();
        // Fixed mode applies whenever gameTimes is no more than the number of lists. Game 1 uses
        // index 0, and gameTimes 0 also maps to index 0. Example: with 3 lists, game 3 uses index
        // 2 and game 4 uses random mode.
        if (_fixedCfgList.Count >= gameTimes) {
            _isFixedDrop = true;
            _usingFixedList = _fixedCfgList[gameTimes == 0 ? gameTimes : gameTimes - 1];
            foreach (var info in _usingFixedList) {
                // Clearing the flags lets each scripted entry drop once per game.
                info.state = false;
            }
            // In fixed mode, the weighted pool and the threshold flags are left as they were.
            return;
        }

        // The pool is rebuilt from ids each game, which discards weights that Drop halved in the
        // previous game.
        _dropAbles.Clear();
        foreach (var t in _dropState) {
            t.state = false;
        }

        foreach (var id in ids) {
            _dropAbles.Add(new DropWeight(id));
        }
    }

    //按距离取卡片
    public bool TryDrop(int distance, out int itemId)
    {
        itemId = 0;
        if (_isFixedDrop) {
            return FixedDrop(distance, out itemId);
        }

        // Can not find any sources.
        if (_dropAbles.Count <= 0) {
            return false;
        }

        //在该距离下已经随机过，直接放弃
        DropState state = null;
        // Each passed, unused threshold gets exactly one roll, and a failed roll still uses it up.
        // A large distance jump can roll several thresholds in one call, and the call stops at the
        // first success.
        for (int i = 0; i < _dropState.Length; i++) {
            state = _dropState[i];
            if (state.distance <= distance && !state.state) {
                state.state = true;
                //100以放大概率
                if (Util.RandomFloatSimple(0, 100) < state.dropChance) {
                    itemId = Drop();
                    // Drop returns 0 when nothing was chosen, and that is reported as no drop.
                    return (itemId > 0);
                }
            }
        }

        return false;
    }

    ///随机抽取道具
    public int Drop()
    {
        int totalWeight = 0;

        //计算总权重
        for (int i = 0; i < _dropAbles.Count; i++) {
            totalWeight += _dropAbles[i].weight;
        }

        // Example: weights 10 and 6 give a total of 16. With randWeight 12, the first item fails
        // (12 < 10 is false) and curWeight becomes 10. Then 12 - 10 = 2 < 6 picks the second item.
        int randWeight = Util.RandomInt(0, totalWeight);
        int curWeight = 0;
        int dropId = 0;

        for (int i = 0; i < _dropAbles.Count; i++) {
            var curDrop = _dropAbles[i];
            if ((randWeight - curWeight) < curDrop.weight) {
                dropId = curDrop.id;
                // Integer halving turns a weight of 1 into 0, after which that item can no longer
                // be picked in this game.
                curDrop.weight /= 2;   //不能频繁出现

                //Used.
                _curDrops.Add(dropId);
                break;
            }

            curWeight += curDrop.weight;
        }

        return dropId;
    }

    public bool FixedDrop(int distance, out int itemId)
    {
        itemId = 0;
        if ((_usingFixedList == null) || (_usingFixedList.Count <= 0)) {
            return false;
        }

        FixedDropStruct fixedInfo = null;
        // Only the first unused entry whose distance is reached drops; other passed entries drop
        // on later calls.
        for (int i = 0, searchLen = _usingFixedList.Count; i < searchLen; i++) {
            fixedInfo = _usingFixedList[i];
            if ((fixedInfo.distance <= distance) && !fixedInfo.state) {
                fixedInfo.state = true;
                itemId = fixedInfo.id;
                _curDrops.Add(itemId);
                return (itemId > 0);
            }
        }

        return false;
    }
}
