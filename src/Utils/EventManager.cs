/*
 * Static event hub keyed by event type. The first Subscribe for a type creates one UnityEvent<T>
 * for it, and later broadcasts of that type invoke all its listeners. Struct events are one-way.
 * Class events go through SyncBroadcast, whose listeners may fill in the passed object, which is
 * then returned as the reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Assets.Scripts.Utils
{
	public class EventManager
	{
		/// <summary>
		/// Each value is an InternalEvent&lt;T&gt; stored as object, so every lookup casts it back
		/// to UnityEvent&lt;T&gt; with the same T as its key.
		/// </summary>
		private static readonly Dictionary<Type, object> eventDictionary = new Dictionary<Type, object>();

		private class InternalEvent<T> : UnityEvent<T>
		{
		}

		/// <summary>
		/// Pulls from the event table eventDictionary and adds the listener if the type exists. If it cannot find the type, add it to the dictionary
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="listener"></param>
		public static void Subscribe<T>(UnityAction<T> listener)
		{
		    if (eventDictionary.TryGetValue(typeof(T), out object existingEvent))
			    ((UnityEvent<T>)existingEvent).AddListener(listener);
		    else
		    {
			    var newEvent = new InternalEvent<T>();
			    newEvent.AddListener(listener);
			    eventDictionary.Add(typeof(T), newEvent);
		    }
		}

	    /// <summary>
	    /// If  UnityEvent exists in the dictionary remove the listener from that event, since the event type is unknown use object instead.
	    /// </summary>
	    /// <typeparam name="T"></typeparam>
	    /// <param name="listener"></param>
	    public static void Unsubscribe<T>(UnityAction<T> listener)
	    {
			if (eventDictionary.TryGetValue(typeof(T), out object existingEvent))
				((UnityEvent<T>)existingEvent).RemoveListener(listener);
        }

	    /// <summary>
	    /// Runs the Invoke the UnityEvent<> for this type
	    /// </summary>
	    /// <typeparam name="T"> T context is the context for what ever unity event this type of event is broadcast to</typeparam>
	    public static void Broadcast<T>(T context = default(T)) where T: struct
	    {
			// With no subscribers for T, the broadcast is dropped silently.
			if (eventDictionary.TryGetValue(typeof(T), out object existingEvent))
				((UnityEvent<T>)existingEvent).Invoke(context);
		}

		public static T SyncBroadcast<T>(T context) where T: class
		{
			if (eventDictionary.TryGetValue(typeof(T), out object existingEvent))
				((UnityEvent<T>)existingEvent).Invoke(context);

			// The same instance is returned whether or not any listener ran, so with no
			// subscribers the caller reads back the values it passed in.
			return context;
		}

		/// <summary>
		/// Removes all listeners;
		/// </summary>
		public static void CleanUp()
		{
			eventDictionary.Clear();
		}
	}
}
