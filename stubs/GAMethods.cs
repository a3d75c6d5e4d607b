// Stand-in for the GA analytics client, which is not rebuilt: sendAnalyticsCheck answers false, so
// the program never posts usage.
using System.Collections.Generic;
using System.Net.Http;

namespace GA
{
    public static class GAMethods
    {
        public static bool sendAnalyticsCheck()
        {
            return false;
        }

        /// <summary>
        /// The form content of one usage hit, built from its arguments.
        /// </summary>
        public static HttpContent getHTTPvalue(string version, string trackingID, string hitType, string appStandard, string appName, string appVersion, string screenName)
        {
            return new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "v", version },
                { "tid", trackingID },
                { "t", hitType },
                { "aiid", appStandard },
                { "an", appName },
                { "av", appVersion },
                { "cd", screenName }
            });
        }
    }
}
