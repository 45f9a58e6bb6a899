/// <summary>
/// Hands published messages on to their subscribers.
/// </summary>
public interface IEventAggregator
{
  void Subscribe<TMessage>(ISubscriber<TMessage> subscriber);
  void Publish<TMessage>(TMessage message);
}
