/*
 * Reads and changes a Hue bridge's state over HTTP. GetBridge fetches the /groups and /lights
 * documents, keeps only groups of type Entertainment and builds a Bridge from them. SelectGroup
 * sends a PUT that turns on streaming for one group. Both block on async calls with .Result and
 * build URLs from the setting read when the client is constructed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Ixtelin.Synapse3.Logging;
using Newtonsoft.Json.Linq;

namespace Contract.PhilipsHue
{
    /// <summary>
    /// Client of the Hue bridge's REST API (version 1) at HUE_BRIDGE_URL, the API root with the
    /// app's user name.
    /// </summary>
    public class PhilipsHueHttpClient
    {
        /// <summary>
        /// One HttpClient shared by every instance of this class.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Read once per instance, so a later change to HUE_BRIDGE_URL only reaches clients created
        /// after it.
        /// </summary>
        private readonly string _url = Environment.GetEnvironmentVariable("HUE_BRIDGE_URL");

        /// <summary>
        /// Reads the bridge's entertainment groups and lights; null when it can't.
        /// </summary>
        public Bridge GetBridge()
        {
            try
            {
                if (_url == null)
                {
                    throw new InvalidOperationException("HUE_BRIDGE_URL is not set");
                }

                var groups = JObject.Parse(_httpClient.GetStringAsync(_url + "/groups").Result);
                var lights = JObject.Parse(_httpClient.GetStringAsync(_url + "/lights").Result);
                // True if any light's state.on is true; with no lights at all it is false.
                var bridge = new Bridge { IsBridgeLightingEnabled = lights.SelectTokens("*.state.on").Any(on => (bool)on) };
                foreach (var group in groups.Properties().Where(g => (string)g.Value["type"] == "Entertainment"))
                {
                    var entertainmentGroup = new EntertainmentGroup { ID = group.Name };
                    foreach (var light in group.Value["lights"])
                    {
                        // A light ID missing from /lights yields null through ?. and the bulb
                        // counts as off.
                        entertainmentGroup.LightBulbs.Add(new LightBulb { IsON = (bool?)lights[(string)light]?.SelectToken("state.on") == true });
                    }

                    // When several groups report an active stream, the last one in document order
                    // wins.
                    if ((bool?)group.Value.SelectToken("stream.active") == true)
                    {
                        bridge.ActiveEntertainmentGroupID = group.Name;
                    }

                    bridge.EntertainmentGroups.Add(entertainmentGroup);
                }

                return bridge;
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the AggregateException that .Result throws, so the log
                // shows the underlying HTTP or parse error.
                RzLogger.WriteLine("GetBridge: " + e.GetBaseException().Message);
                return null;
            }
        }

        /// <summary>
        /// Tells the bridge to stream to the group.
        /// </summary>
        public void SelectGroup(EntertainmentGroup group)
        {
            var body = new StringContent("{\"stream\":{\"active\":true}}", Encoding.UTF8, "application/json");
            var reply = _httpClient.PutAsync(_url + "/groups/" + group.ID, body).Result;
            RzLogger.WriteLine("SelectGroup: " + reply.Content.ReadAsStringAsync().Result);
        }
    }
}
