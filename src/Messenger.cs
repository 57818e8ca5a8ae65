/*
 * Keeps one combined delegate per event name: AddListener chains handlers, RemoveListener unchains
 * them, and Broadcast calls the chain in the order handlers were added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus. Listeners run on the thread that broadcasts (the main loop: MessageHandler is
/// called from TelsavanSocket.Update).
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        // Combining with no earlier entry stores the handler alone; adding the same handler twice
        // makes it run twice.
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            d = Delegate.Remove(d, handler);
            // When the last handler goes, the key is removed so no empty entry is kept.
            if (d == null)
            {
                eventTable.Remove(eventType);
            }
            else
            {
                eventTable[eventType] = d;
            }
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        // A chain registered with other type arguments fails the cast, so the broadcast does
        // nothing; a throwing handler stops the later ones and reaches the broadcaster.
        Callback<T, U, V> callback = d as Callback<T, U, V>;
        if (callback != null)
        {
            callback(arg1, arg2, arg3);
        }
    }
}
