using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Contract.PhilipsHue;
using Ixtelin.Synapse3.HueViewModel;
using Xunit;

namespace Tests
{
    public class HueViewModelTests
    {
        /// <summary>
        /// Newtonsoft accepts the single quotes. Group 1 is a Room and is dropped, leaving
        /// entertainment groups 2 (light 1 on, light 2 off) and 3 (light 3, streaming); light 1
        /// being on makes bridge lighting enabled.
        /// </summary>
        private const string Json = "{'lights':{'1':{'state':{'on':true}},'2':{'state':{'on':false}},'3':{'state':{'on':false}}},"
            + "'groups':{'1':{'type':'Room','lights':['1','2']},'2':{'type':'Entertainment','lights':['1','2'],'stream':{'active':false}},"
            + "'3':{'type':'Entertainment','lights':['3'],'stream':{'active':true}}}}";

        /// <summary>
        /// Names expected in any order after a group change, and in exactly this order from
        /// NotifyProperties.
        /// </summary>
        private static readonly string[] Counts =
        {
            nameof(HueViewModel.NotConnectedBulbsCount),
            nameof(HueViewModel.ConnectedBulbsCount),
            nameof(HueViewModel.BrightnessSliderEnabled)
        };

        [Fact]
        public void BulbCountsAndBrightnessSliderFollowSelectedGroup()
        {
            var viewModel = new HueViewModel();
            Assert.Equal(0, viewModel.ConnectedBulbsCount);
            Assert.Equal(0, viewModel.NotConnectedBulbsCount);
            Assert.False(viewModel.BrightnessSliderEnabled);

            var announced = Record(viewModel);
            var group = new EntertainmentGroup();
            // One bulb on and two left at the default off give 1 connected and 2 not connected.
            group.LightBulbs.AddRange(new[] { new LightBulb { IsON = true }, new LightBulb(), new LightBulb() });
            viewModel.SelectedGroup = group;
            Assert.Equal(1, viewModel.ConnectedBulbsCount);
            Assert.Equal(2, viewModel.NotConnectedBulbsCount);
            Assert.True(viewModel.BrightnessSliderEnabled);
            Assert.All(Counts, name => Assert.Contains(name, announced));

            announced.Clear();
            viewModel.NotifyProperties();
            Assert.Equal(Counts, announced);
        }

        [Fact]
        public void GetBridgeReadsEntertainmentGroupsOrReturnsFalse()
        {
            var viewModel = Connect(8761, Json);
            Assert.True(viewModel.GetBridge(new PhilipsHueHttpClient()));
            Assert.Equal(new[] { "2", "3" }, viewModel.Bridge.EntertainmentGroups.Select(g => g.ID));
            Assert.Equal(new[] { true, false }, viewModel.Bridge.EntertainmentGroups[0].LightBulbs.Select(b => b.IsON));
            Assert.Equal("3", viewModel.Bridge.ActiveEntertainmentGroupID);
            Assert.True(viewModel.IsBridgeLightingEnabled);

            Environment.SetEnvironmentVariable("HUE_BRIDGE_URL", "http://127.0.0.1:8762/api/test");
            Assert.False(viewModel.GetBridge(new PhilipsHueHttpClient()));
            Assert.Null(viewModel.Bridge);
        }

        [Fact]
        public void SelectGroupSelectsActiveGroupOrTellsBridgeOfFirst()
        {
            var viewModel = Connect(8763, Json);
            var announced = Record(viewModel);
            viewModel.SelectGroup(PhilipsHueStatus.Connected);
            Assert.Equal(new[] { "2", "3" }, viewModel.Groups.Select(g => g.ID));
            Assert.Equal("3", viewModel.SelectedGroup.ID);
            Assert.All(Counts, name => Assert.Contains(name, announced));

            viewModel = Connect(8764, Json.Replace("'active':true", "'active':false"));
            viewModel.SelectGroup(PhilipsHueStatus.Connected);
            Assert.Equal("2", viewModel.SelectedGroup.ID);
            var client = new PhilipsHueHttpClient();
            for (var i = 0; i < 50 && client.GetBridge().ActiveEntertainmentGroupID != "2"; i++)
            {
                Thread.Sleep(100);
            }

            Assert.Equal("2", client.GetBridge().ActiveEntertainmentGroupID);
        }

        [Fact]
        public void SelectGroupResetsIsUICallWhenHandlerThrows()
        {
            var viewModel = new HueViewModel();
            // Every notification throws, so the exception escapes SelectGroup; IsUICall is still
            // expected to be true afterwards.
            viewModel.PropertyChanged += (sender, e) => throw new InvalidOperationException();
            Assert.Throws<InvalidOperationException>(() => viewModel.SelectGroup(PhilipsHueStatus.Connected));
            Assert.True(viewModel.IsUICall);
        }

        /// <summary>
        /// Starts a stand-in bridge with the data on the port and points the setting at it.
        /// </summary>
        private static HueViewModel Connect(int port, string json)
        {
            HueBridge.Program.Start($"http://127.0.0.1:{port}/", json);
            // Set before any PhilipsHueHttpClient is built, since each client reads it only in its
            // field initializer.
            Environment.SetEnvironmentVariable("HUE_BRIDGE_URL", $"http://127.0.0.1:{port}/api/test");
            return new HueViewModel();
        }

        private static List<string> Record(HueViewModel viewModel)
        {
            var announced = new List<string>();
            viewModel.PropertyChanged += (sender, e) => announced.Add(e.PropertyName);
            return announced;
        }
    }
}
