/*
 * Keeps a player's message inbox as a numbered list. Add stamps each message with the next counter
 * value, and Parse restores the counter and list from JSON. GetMsgListSend returns only messages
 * newer than the last batch it handed out. Parse and FreshOnLogin reset lastSendId, so stored
 * messages are returned again after a load or login. Read removes normal messages, or passes
 * monster and egg ids to those components and pushes refreshed client data when they report a
 * change.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using PelbeRio;

public class CompMessage : IUserComp
{
    public int messageId;
    public int lastSendId;
    public List<DataMsgInfo> msgs;

    public CompMessage()
    {
        messageId = 0;
        lastSendId = 0;
        msgs = new List<DataMsgInfo>();
    }

    //解码数据库解析生成临时存储实例
    public override void Parse(LocalUser self, string data)
    {
        CompMessage comp = null;
        try
        {
            comp = JsonConvert.DeserializeObject<CompMessage>(data);
        }
        catch (Exception e)
        {
            Debug.Log(string.Format("parse CompMessage error! -- {0} : {1}", data, e.Message));
        }

        //如果解析异常或为空则重置数据
        if (comp == null)
        {
            // When parsing fails or yields null, the current fields are kept as they are.
            return;
        }

        this.lastSendId = 0;
        this.messageId = comp.messageId;
        this.msgs = comp.msgs;
    }

    public override void SetDefaultData(LocalUser self)
    {
        this.messageId = 0;
        this.lastSendId = 0;
        this.msgs = new List<DataMsgInfo>();
    }

    public override void FreshOnLogin(LocalUser self)
    {
        this.lastSendId = 0;
    }

    //提供一个主动增加消息方法
    public void Add(DataMsgInfo info)
    {
        // The pre-increment makes ids start at 1, so a lastSendId of 0 never hides a message; with
        // the counter at 3, the new message gets id 4.
        info.id = ++messageId;
        msgs.Add(info);
    }

    //阅读消息
    public void Read(LocalUser self, int id, MsgType type)
    {
        //普通消息
        if (type == MsgType.Normal)
        {
            for (int i = 0; i < msgs.Count; i++)
            {
                if (msgs[i].id == id)
                {
                    // Removes only the first match and stops; ids from Add are unique.
                    msgs.RemoveAt(i);
                    return;
                }
            }
        }
        //新解锁怪兽
        else if (type == MsgType.Monster)
        {
            CompMonster compMonster = self._extra.GetComp<CompMonster>();
            if (compMonster.LookMonster(id))
            {
                self.ChangedProperty(PropertyType.Monster, compMonster.GetClientInfo());
            }
        }
        //新解锁怪兽蛋
        else if (type == MsgType.Egg)
        {
            CompEgg compEgg = self._extra.GetComp<CompEgg>();
            if (compEgg.LookEgg(id))
            {
                self.ChangedProperty(PropertyType.Egg, compEgg.GetClientInfo());
            }
        }
    }

    public List<DataMsgInfo> GetMsgListSend(LocalUser self)
    {
        // Returns null rather than an empty list when nothing newer exists.
        if (lastSendId >= messageId)
        {
            return null;
        }

        List<DataMsgInfo> result = new List<DataMsgInfo>();
        for (int i = 0; i < msgs.Count; i++)
        {
            // With ids ascending as Add makes them, lastSendId 2 and ids 1, 3, 4 returns 3 and 4
            // and leaves lastSendId at 4.
            if (msgs[i].id > lastSendId)
            {
                lastSendId = msgs[i].id;
                result.Add(msgs[i]);
            }
        }

        return result;
    }
}
