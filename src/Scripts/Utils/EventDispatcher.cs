/*
 * Maps event names to UnityEvent objects so callers can subscribe, unsubscribe and raise
 * parameterless events by string. An event's UnityEvent is created on the first AddEventListener
 * for its name and is kept afterward. Removing or dispatching a name that was never added does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A custom event dispatcher keyed by event name
/// </summary>
public class EventDispatcher
{
    /// <summary>
    /// Keys use the default string comparison, which is case-sensitive, so "Open" and OPEN are
    /// separate events.
    /// </summary>
    Dictionary<string, UnityEvent> eventDictionary;

    // event strings
    public const string OPEN = "open";
    public const string CLOSE = "close";
    public const string COMPLETE = "complete";
    public const string UPDATE = "update";
    public const string CHANGE = "change";
    public const string INIT = "init";
    public const string CLICK = "click";
    public const string CANCEL = "cancel";
    public const string NEXT = "next";
    public const string PREV = "prev";


    public EventDispatcher()
    {
        eventDictionary = new Dictionary<string, UnityEvent>();
    }

    public void AddEventListener( string eventName, UnityAction listener )
    {
        UnityEvent thisEvent = null;
        if ( eventDictionary.TryGetValue( eventName, out thisEvent ) )
        {
            thisEvent.AddListener( listener );
        }
        else
        {

            thisEvent = new UnityEvent();
            thisEvent.AddListener( listener );
            eventDictionary.Add( eventName, thisEvent );
        }
    }

    public void RemoveEventListener( string eventName, UnityAction listener )
    {
        UnityEvent thisEvent = null;
        if ( eventDictionary.TryGetValue( eventName, out thisEvent ) )
        {
            // The entry stays in the dictionary even after its last listener is removed.
            thisEvent.RemoveListener( listener );
        }
    }


    public void DispatchEvent( string eventName )
    {
        UnityEvent thisEvent = null;

        if ( eventDictionary.TryGetValue( eventName, out thisEvent ) )
        {
            thisEvent.Invoke();
        }
    }
}
