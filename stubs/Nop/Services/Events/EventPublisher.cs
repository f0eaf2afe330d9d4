// Stand-in for nopCommerce: Nop.Core.Events.EventPublisher.

using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Events;
using Nop.Services.Logging;

namespace Nop.Core.Events;

/// <summary>
/// Represents the event publisher implementation: every IConsumer registered in the container gets the event
/// </summary>
public partial class EventPublisher : IEventPublisher
{
    #region Fields

    protected readonly ILogger _logger;
    protected readonly IServiceProvider _serviceProvider;

    #endregion

    #region Ctor

    public EventPublisher(ILogger logger,
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Publish event to consumers
    /// </summary>
    /// <typeparam name="TEvent">Type of event</typeparam>
    /// <param name="event">Event object</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task PublishAsync<TEvent>(TEvent @event)
    {
        //get all event consumers
        var consumers = _serviceProvider.GetServices<IConsumer<TEvent>>().ToList();

        foreach (var consumer in consumers)
        {
            try
            {
                //try to handle published event
                await consumer.HandleEventAsync(@event);
            }
            catch (Exception exception)
            {
                //a failing consumer does not stop the others; its error is logged
                await _logger.ErrorAsync(exception.Message, exception);
            }
        }
    }

    #endregion
}
