/*
 * City map window. A virtual list renders one CityCell per TableMap row in three columns, with
 * CalcCityIndex reversing every other row so the cities form a snake path. Touching a cell, or the
 * first auto-selection, shows that city in the info frame, and a successful change-city reply
 * closes the window. Cells are tracked as they render so OnHideEnd can stop their animations and
 * reset the shared selection flag.
 */
using System.Collections.Generic;
using Table;
using FairyGUI;
using FGUI.UI.Maps;
using PelbeRio;
using System;
using Game.User;

public class CityUI : UIWindow
{
    #region 对象
    private CityInfoFrame cityInfoFrame;

    private List<Table.TableMap> citys;
    private GList list;
    #endregion

    #region 属性
    private List<CityCell> cityList = new List<CityCell>();
    private int index;
    #endregion

    #region 继承
    protected override void OnInit()
    {
        base.OnInit();
        GComponent listComp = GetChildByName("listComp").asCom;
        list = listComp.GetChild("city_list").asList;
        cityInfoFrame = GetChildByName("city_info") as CityInfoFrame;
        citys=DataCache.GetTable<TableMap>();
    }

    protected override void OnShown()
    {
        AddCustomEvent(GameEvent.UIUpdateCity, UpdateCityList);
        AddCustomEvent(GameEvent.NetChangeCityRep, OnNetChangeRep);
        UpdateCityList();
    }

    private void RenderItem(int index, GObject item)
    {
        CityCell cell =item as CityCell;
        int tmpIndex = CalcCityIndex(index);
        cell.SetCityInfo(citys[tmpIndex], tmpIndex, OnTouchCell);
        // Virtual lists reuse cells, so each cell is recorded only once.
        if(!cityList.Contains(cell))
        cityList.Add(cell);
    }

    private int CalcCityIndex(int index)
    {
        int line = index / 3;
        //奇数行造成了错位，需要转换|0 1 |2 1| 3 0
        if (line % 2 == 0)
        {
            this.index = index;
        }
        else
        {
            // Odd lines run right to left: with 9 cities, position 3 maps to city 5 and position 5
            // maps to city 3.
            if (index % 3 == 0)
            {
                this.index = line * 3 + 2;
            }
            else if (index % 3 == 1)
            {
                this.index = line * 3 + 1;
            }
            else
            {
                this.index = line * 3;
            } 
            //最后一行不满3个时，在这一行里倒序
            this.index -= Math.Max(0, line * 3 + 3 - citys.Count);
        }
        return this.index;
    }

    private void UpdateCityList()
    {
        list.SetVirtual();
        list.itemRenderer = RenderItem;
        list.numItems = citys.Count;

        // Until a cell has auto-selected the current city, the frame shows that city and the list
        // scrolls to its table index.
        if (!CityCell.hasSelect) {
            TableMap curCity = DataCache.GetTableData<TableMap>((TableMap t) => { return t.id == BSingleton<ClientData>.I.CurCityId; });
            cityInfoFrame.UpdateCityInfo(curCity);
            int index = DataCache.GetItemIndex<TableMap>((TableMap t) => { return t.id == BSingleton<ClientData>.I.CurCityId; });
            list.ScrollToView(index);
        }

    }
    #endregion

    #region 响应
    public void OnTouchCell(object cell)
    {
        cityInfoFrame.UpdateCityInfo(cell as TableMap);
    }

    #endregion

    #region 网络
    private void OnNetChangeRep(object data)
    {
        S2CChangeCityResponse rep = Util.NetObjToClient<S2CChangeCityResponse>(data);
        // Only a reply with result 0 closes the window.
        if (rep != null && rep.result == 0) {
            BSingleton<UIManager>.I.UIBack();
        }
    }

    #endregion

    #region 销毁
    protected override void OnHideEnd()
    {
        foreach (CityCell cell in cityList)
        {
            cell.OnHide();
        }
        cityList.Clear();
        // Clearing the flag lets the next show auto-select the current city again.
        CityCell.hasSelect = false;
    }


    #endregion


}
