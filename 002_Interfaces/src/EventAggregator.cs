/*
 * Routes each published message to the objects subscribed for its compile-time type, using one
 * lazily created shared instance. Subscribe files each subscriber under typeof(TMessage), and
 * Publish calls HandleMessage on every subscriber filed under that type, in subscription order.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventAggregator : IEventAggregator
{
	private Dictionary<System.Type, List<object>> _subscribers;

	private static EventAggregator _instance;

	private EventAggregator()
	{
		_subscribers = new Dictionary<System.Type, List<object>>();
	}

	public static EventAggregator Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new EventAggregator();
			}

			return _instance;
		}
	}

	public void Subscribe<TMessage>(ISubscriber<TMessage> subscriber)
	{
		var messageType = typeof(TMessage);
		if (!_subscribers.ContainsKey(messageType))
		{
			_subscribers[messageType] = new List<object>();
		}
		// Duplicates are not checked, so an object subscribed twice receives each message twice.
		_subscribers[messageType].Add(subscriber);
	}

	public void Publish<TMessage>(TMessage message)
	{
		var messageType = typeof(TMessage);
		
		if(_subscribers.ContainsKey(messageType))
		{
			var subscribers = _subscribers[messageType];
			foreach (var subObject in subscribers)
			{
				// The cast holds because Subscribe only stores ISubscriber<TMessage> objects under
				// typeof(TMessage).
				var subscriber = (ISubscriber<TMessage>)subObject;
				subscriber.HandleMessage(message);
			}
		}
	}
}
