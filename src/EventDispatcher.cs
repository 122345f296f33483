/*
 * Keeps a list per event of callbacks, each tagged with an owner and a once flag. Dispatch walks a
 * copy of the list, so callbacks can add or remove listeners without disturbing the loop.
 * RemoveListener drops every listener of that owner for the event, matched by reference.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 游戏事件派发。监听按事件和所属对象登记，所属对象销毁时用 RemoveListener 移除
/// </summary>
public class EventDispatcher
{
    private class Listener
    {
        public Action<object> Callback;
        public object Owner;
        public bool Once;
    }

    private Dictionary<GameEventEnum, List<Listener>> listeners = new Dictionary<GameEventEnum, List<Listener>>();

    public void AddListener(GameEventEnum gameEvent, Action<object> callback, object owner, bool once)
    {
        if (!listeners.ContainsKey(gameEvent))
        {
            listeners.Add(gameEvent, new List<Listener>());
        }
        // Duplicates are not checked, so adding the same callback twice makes it run twice per
        // dispatch.
        listeners[gameEvent].Add(new Listener { Callback = callback, Owner = owner, Once = once });
    }

    public void RemoveListener(GameEventEnum gameEvent, object owner)
    {
        if (listeners.ContainsKey(gameEvent))
        {
            listeners[gameEvent].RemoveAll(l => l.Owner == owner);
        }
    }

    public void DispatchEvent(GameEventEnum gameEvent, object data)
    {
        if (!listeners.ContainsKey(gameEvent))
        {
            return;
        }
        // 回调里可能增删监听，先复制一份
        foreach (Listener l in listeners[gameEvent].ToArray())
        {
            if (l.Once)
            {
                // Removed before the call, so a dispatch of the same event from inside the
                // callback does not run it again.
                listeners[gameEvent].Remove(l);
            }
            l.Callback(data);
        }
    }
}
