/// <summary>
/// Marks a class that subscribes to EventAggregator messages.
/// </summary>
public interface ISubscriber
{
}

/// <summary>
/// Receives the messages of type T that are published on the EventAggregator.
/// </summary>
public interface ISubscriber<T>
{
  void HandleMessage(T message);
}
