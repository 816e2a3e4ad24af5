using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Contract.PhilipsHue;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.HueViewModel
{
    public class HueViewModel : ObservableObjectModel
    {
        #region Fields

        private readonly PhilipsHueHttpClient _philipsHueHttpClient;
        private readonly PhilipsHueClient _philipsHueClient;

        private LightingModel _getLighting;
        private string _ip;
        private PhilipsHueStatus _status;
        private EntertainmentGroup _selectedGroup;
        private ObservableCollection<EntertainmentGroup> _groups;
        private Bridge _bridge;

        /// <summary>
        /// value which dtermine if the operation done via the user has this value to be true.
        /// </summary>
        public volatile bool IsUICall = true;
        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public HueViewModel()
        {
            _philipsHueHttpClient = new PhilipsHueHttpClient();
            _groups = new ObservableCollection<EntertainmentGroup>();
            _getLighting = new LightingModel();
        }
        #endregion

        #region Properties
        public LightingModel GetLighting
        {
            get => _getLighting;
            set
            {
                _getLighting = value;
                OnPropertyChanged(nameof(GetLighting));
            }
        }

        /// <summary>
        /// NotConnectedBulbsCount property
        /// </summary>
        public int NotConnectedBulbsCount => SelectedGroup?.LightBulbs.Count(x => !x.IsON) ?? 0;

        /// <summary>
        /// Only true when the selected group has at least one bulb on. With no group selected it is
        /// false.
        /// </summary>
        public bool BrightnessSliderEnabled => ConnectedBulbsCount > 0;

        public int ConnectedBulbsCount => SelectedGroup?.LightBulbs.Count(x => x.IsON) ?? 0;

        public string IP
        {
            get => _ip;
            set
            {
                _ip = value;
                OnPropertyChanged(nameof(IP));
            }
        }

        public PhilipsHueStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public EntertainmentGroup SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
                OnPropertyChanged(nameof(NotConnectedBulbsCount));
                OnPropertyChanged(nameof(ConnectedBulbsCount));
                OnPropertyChanged(nameof(BrightnessSliderEnabled));
            }
        }

        public ObservableCollection<EntertainmentGroup> Groups
        {
            get => _groups;
            set
            {
                _groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        /// <summary>
        /// Gets or sets the bridge.
        /// </summary>
        public Bridge Bridge
        {
            get => _bridge;
            set
            {
                _bridge = value;

                OnPropertyChanged(nameof(Bridge));
                // IsBridgeLightingEnabled is derived from Bridge, so it is announced whenever the
                // bridge changes.
                OnPropertyChanged(nameof(IsBridgeLightingEnabled));
            }
        }

        /// <summary>
        /// Gets the value which determines if the the bridge lighting is enabled
        /// </summary>
        public bool IsBridgeLightingEnabled => Bridge?.IsBridgeLightingEnabled ?? true;

        #endregion

        #region Methods

        /// <summary>
        /// Gets JSON from bridge object and intilaize hue bridge object
        /// </summary>
        public bool GetBridge(PhilipsHueHttpClient client)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the Invoke runs the
            // call right there on that same thread.
            Dispatcher.CurrentDispatcher.Invoke(() => { Bridge = client.GetBridge(); });

            return Bridge != null;
        }

        /// <summary>
        /// This method updates the UI on the run time based on the state of the bridge. If got updated or plugged in or out, unplugged We need UI have to be realtime updated.
        /// </summary>
        public void SelectGroup(PhilipsHueStatus status)
        {
            // IsUICall stays false while this method runs, so changes made here can be told apart
            // from ones the user made. It is set back to true at the end, even if something in
            // between throws.
            IsUICall = false;
            try
            {
                // Fetches the bridge again when none is loaded, or after an IP timeout, or after
                // streaming stopped. Otherwise the bridge already held is reused.
                if (Bridge == null || status == PhilipsHueStatus.IpTimeOut || status == PhilipsHueStatus.StreamingStopped)
                {
                    Bridge = _philipsHueHttpClient?.GetBridge();
                }

                // With no bridge or no groups, Groups and SelectedGroup are left as they were.
                if (Bridge != null && Bridge.EntertainmentGroups.Count > 0)
                {
                    RzLogger.WriteLine("SelectGroup: Entertainment groups are:" + Bridge.EntertainmentGroups.Count);
                    // Groups is cleared and refilled in place, so bindings keep the same collection
                    // instance.
                    Groups.Clear();

                    EntertainmentGroup group = null;
                    foreach (var entertainmentGroup in Bridge.EntertainmentGroups)
                    {
                        Groups.Add(entertainmentGroup);
                        // If more than one group matches the active ID, the last match wins.
                        if (entertainmentGroup.ID.Equals(Bridge.ActiveEntertainmentGroupID))
                        {
                            group = entertainmentGroup;
                        }
                    }

                    if (group != null)
                    {
                        // Assigns the field directly, so the setter's notifications do not fire here.
                        // SelectedGroup and the bulb counts are announced once further down, after the
                        // bridge has been told.
                        _selectedGroup = group;
                    }
                    else
                    {
                        // Falls back to the first group when the bridge's active ID matches none.
                        SelectedGroup = _groups.FirstOrDefault();
                    }

                    RzLogger.WriteLine("SelectGroup: " + SelectedGroup);
                    if (status == PhilipsHueStatus.Connected 
                        || status == PhilipsHueStatus.StreamingStopped)
                    {
                        var selectedGroup = _selectedGroup;
                        if (selectedGroup != null)
                        {
                           // Tells the bridge about the choice on a worker thread, and only when the
                           // status is Connected or StreamingStopped. It sends the group chosen here,
                           // taken before the task is queued.
                           Task.Run(() =>
                           {
                               _philipsHueHttpClient?.SelectGroup(selectedGroup);
                           });

                        }
                    }

                    Dispatcher.CurrentDispatcher.Invoke(() => { OnPropertyChanged(nameof(SelectedGroup)); NotifyProperties(); });
                }
            }
            finally
            {
                IsUICall = true;
            }
        }

        /// <summary>
        /// This method notifies the property changes
        /// </summary>
        public void NotifyProperties()
        {
            // Call this when the bulbs' on/off state changes without the selected group changing,
            // so the counts and the slider update.
            OnPropertyChanged(nameof(NotConnectedBulbsCount));
            OnPropertyChanged(nameof(ConnectedBulbsCount));
            OnPropertyChanged(nameof(BrightnessSliderEnabled));
        }
        #endregion
    }
}
