using System;
using System.Threading.Tasks;

namespace WorkflowForms
{
    /// <summary>
    /// Keeps the time zone of the logged-on user.
    /// </summary>
    public static class TimeZoneHelper
    {
        /// <summary>
        /// The device's time zone until InitializeUserTimeZoneInfo has read the user's from the engine.
        /// </summary>
        public static TimeZoneInfo UserTimeZoneInfo { get; private set; } = TimeZoneInfo.Local;

        /// <summary>
        /// Reads the time zone of the user just logged on as userName: the engine answers for the user of
        /// the connection's session.
        /// </summary>
        public static async Task InitializeUserTimeZoneInfo(string userName)
        {
            var response = await EngineConnection.Client.GetInformation("UserTimeZone");
            UserTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(Convert.ToString(response.Result));
        }
    }
}
