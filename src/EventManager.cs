using System;
using System.Collections.Generic;

/// <summary>
/// Typed publish/subscribe: a listener registers for one event class and is called with every
/// event of that class raised afterwards, in registration order.
/// </summary>
public class EventManager
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	private static EventManager m_instance;

	private Dictionary<Type, Delegate> m_delegates = new Dictionary<Type, Delegate>();

	public static EventManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new EventManager();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Adding the same method twice makes it called twice.
	/// </summary>
	public void AddListener<T>(EventDelegate<T> _listener) where T : GameEvent
	{
		Delegate current;
		m_delegates.TryGetValue(typeof(T), out current);
		m_delegates[typeof(T)] = Delegate.Combine(current, _listener);
	}

	/// <summary>
	/// Removes one registration of the method; removing one that is not registered does nothing.
	/// </summary>
	public void RemoveListener<T>(EventDelegate<T> _listener) where T : GameEvent
	{
		Delegate current;
		if (m_delegates.TryGetValue(typeof(T), out current))
		{
			current = Delegate.Remove(current, _listener);
			if (current == null)
			{
				m_delegates.Remove(typeof(T));
			}
			else
			{
				m_delegates[typeof(T)] = current;
			}
		}
	}

	/// <summary>
	/// Calls the listeners registered when Raise starts; a listener added or removed by one of them
	/// takes effect from the next Raise.
	/// </summary>
	public void Raise<T>(T _event) where T : GameEvent
	{
		Delegate current;
		if (m_delegates.TryGetValue(typeof(T), out current))
		{
			((EventDelegate<T>)current)(_event);
		}
	}
}
