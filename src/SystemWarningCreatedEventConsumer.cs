/*
 * Adds a licence warning to the admin system warnings whenever they are built: on each
 * system-warning event, the test data plugin is asked for its licence message, and a warning is
 * appended only if that message is non-empty.
 */
using Nop.Core.Events;
using Nop.Services.Events;
using Nop.Web.Areas.Admin.Models.Common;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Marketplace.Walmart
{
    /// <summary>
    /// Represents an admin event consumer
    /// </summary>
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        #region Fields

        private readonly TestDataPlugin _testDataPlugin;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        public SystemWarningCreatedEventConsumer(
            TestDataPlugin testDataPlugin
        )
        {
            _testDataPlugin = testDataPlugin;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handle system warning created event
        /// </summary>
        /// <param name="eventMessage">Event</param>
        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            var warning = await _testDataPlugin.GetMessageAboutLicenceAsync();
            // A null or empty message means there is nothing to report, so the event's warning
            // list is left unchanged.
            if (string.IsNullOrEmpty(warning))
                return;

            // The text is the plugin system name, then "] ", then the message, and is flagged not
            // to be encoded.
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.CopyrightRemovalKey,
                Text = PluginLog.SystemName + "] " + warning,
                DontEncode = true
            });
        }

        #endregion
    }
}
