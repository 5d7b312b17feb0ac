/*
 * Dispatches named game events to handlers registered under a command name. Each command owns an
 * eventChain of named handlers. RegisterEvent adds a handler or replaces one with the same name,
 * and RemoveHandler disables one handler or drops the whole command. SendNotification passes its
 * arguments to every enabled handler in the order the names were first added.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameEventManager
{
    private static GameEventManager m_instance;
    public delegate void GameEventHandler(params object[] objs);
    /// <summary>
    /// One chain per command name, created on the first RegisterEvent for that name.
    /// </summary>
    private Dictionary<string, eventChain> eventMap = new Dictionary<string, eventChain>();

	public GameEventManager()
    {
       
    }

    public static GameEventManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameEventManager();
            }
            return m_instance;
        }
    }

    public void RegisterEvent(string cmdName, string funcName, GameEventHandler handler)
    {
        eventChain eChain = null;
        if (eventMap.ContainsKey(cmdName))
        {
            if (eventMap.TryGetValue(cmdName, out eChain))
            {
                eChain.AddEvent(funcName, handler);
            }
        }
        else
        {
            eChain = new eventChain();
            eChain.AddEvent(funcName, handler);
            eventMap.Add(cmdName, eChain);
        }
    }

    public void RemoveHandler(string cmdName, string funcName)
    {
        eventChain eChain = null;
        if (eventMap.ContainsKey(cmdName))
        {
            // A null or empty funcName removes the whole chain for cmdName, not a single handler.
            if (funcName == null || funcName == string.Empty)
            {
                eventMap.Remove(cmdName);
                return;
            }

            if (eventMap.TryGetValue(cmdName, out eChain))
            {
                eChain.RemoveEvent(funcName);
            }
        }
    }

    /// <summary>
    /// An unknown cmdName is ignored. Because the try wraps the whole chain, an exception in one
    /// handler stops the handlers after it and is logged together with the argument count and
    /// values.
    /// </summary>
    public void SendNotification(string cmdName, params object[] objs)
    {
        eventChain eChain = null;
        if (eventMap.ContainsKey(cmdName))
        {
            if (eventMap.TryGetValue(cmdName, out eChain))
            {
                try
                {
                    eChain.Invoke(objs);
                }
                catch (Exception e)
                {
                    string  str = "!!!!!Error: Game event handle error:" + cmdName + "objsCount:";
                    str += objs.Length.ToString();
                    foreach (object o in objs)
                    {
                        str =str+ " " + (o == null ? "null" : o.ToString());
                    }
                    Debug.LogError(str);
                    Debug.Log(e);
                }
            }
        }

    }

    public class eventData
    {
        public bool isValid = false;
        public string name = string.Empty;
        public GameEventHandler eventHandle;

        public eventData(string str, GameEventHandler handle)
        {
            name = str;
            eventHandle = handle;
            isValid = true;
        }
    }

    public class eventChain
    {

        /// <summary>
        /// Entries are never removed; RemoveEvent only marks them invalid, and AddEvent with the
        /// same name reuses the entry at its old position.
        /// </summary>
        private List<eventData> eventList;

        public eventChain()
        {
            eventList = new List<eventData>();
        }

        //触发函数
        public void Invoke(object[] objs)
        {
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].isValid && eventList[i].eventHandle != null)
                {
                    eventList[i].eventHandle(objs);
                }
            }

        }

        //增加Event
        public bool AddEvent(string func, GameEventHandler handle)
        {
            bool res = false;

            bool addedFlag = false;

            // Names are unique within a chain: a repeated func replaces the handler and re-enables
            // the entry instead of adding a second one.
            for (int i = 0; i < eventList.Count; i++)
            {
                if (eventList[i].name == func )
                {
                    eventList[i].eventHandle = handle;
                    eventList[i].isValid = true;
                    addedFlag = true;
                    break;
                }
            }

            if (addedFlag == false)
            {
                eventList.Add(new eventData(func, handle));
            }

            return res;
        }

        public void RemoveEvent(string func)
        {
            // Scans from the end and disables the first entry whose name matches; since AddEvent
            // keeps names unique, there is at most one.
            for (int i = eventList.Count; i > 0; i--)
            {
                if (eventList[i - 1].name == func)
                {
                    eventList[i - 1].isValid = false;
                    break;
                }
            }
        }

    }
}
