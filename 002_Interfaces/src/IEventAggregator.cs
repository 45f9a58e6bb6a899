/// <summary>
/// Hands published messages on to their subscribers.
/// </summary>
public interface IEventAggregator
{
}
