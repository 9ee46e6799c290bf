/*
 * Keeps a global first-in, first-out queue of tagged text events: PushEvent appends, PopEvent
 * takes from the front, and ReturnEvent puts the last popped event back. count follows the queue
 * length for callers that wait for it to empty, and Close clears all of it.
 */
using System.Collections.Generic;
using UnityEngine;
public static class GameEvent
{
    public class Event
    {
        //事件类型
        public string eventTag;
        //事件内容
        public string context;
    }
    //事件数量
    public static int count = 0;
    //所有事件
    private static List<Event> events;
    //返回的最后事件的 用作记录
    private static List<Event> lastEvents;
    //推送事件
    public static void PushEvent(string eventTag,string context)
    {
        if (events==null)
        {
            events = new List<Event>();
        }

        events.Add(new Event() { eventTag = eventTag,context = context });
        count++;
    }

    //取出事件
    public static Event PopEvent()
    {
        if (events == null)
        {
            events = new List<Event>();
        }

        if (events.Count > 0)
        {
            count--;
            // The copy is taken before removal, so lastEvents[0] is the event being returned.
            lastEvents = new List<Event>(events.ToArray());
            int temp = 0;
            Event theEvent = events[temp];
            events.RemoveAt(temp);
            return theEvent;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Puts the last popped event back at the head of the queue; events pushed since stay.
    /// </summary>
    public static void ReturnEvent()
    {
        if (lastEvents!=null)
        {
            events.Insert(0, lastEvents[0]);
            count++;
        }
    }

    public static void Close()
    {
        // The lists are created again by the next push or pop.
        events = null;
        lastEvents = null;
        count = 0;
    }
}
