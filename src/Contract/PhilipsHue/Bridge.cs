using System.Collections.Generic;

namespace Contract.PhilipsHue
{
    public enum PhilipsHueStatus
    {
        Connected,
        IpTimeOut,
        StreamingStopped
    }

    /// <summary>
    /// What the bridge holds: its entertainment groups, the one that streams and whether any light is on.
    /// </summary>
    public class Bridge
    {
        public List<EntertainmentGroup> EntertainmentGroups { get; } = new List<EntertainmentGroup>();

        public string ActiveEntertainmentGroupID { get; set; }

        public bool IsBridgeLightingEnabled { get; set; }
    }

    public class EntertainmentGroup
    {
        public string ID { get; set; }

        public List<LightBulb> LightBulbs { get; } = new List<LightBulb>();
    }

    public class LightBulb
    {
        public bool IsON { get; set; }
    }

    /// <summary>
    /// Type of a field of the view model that nothing uses.
    /// </summary>
    public class PhilipsHueClient
    {
    }
}
