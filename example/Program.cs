// Does a view's part for the view model: connects to the bridge at HUE_BRIDGE_URL, selects a group
// with the status named by the first argument (default Connected) and prints what a view would show.
using System;
using Contract.PhilipsHue;
using Ixtelin.Synapse3.HueViewModel;

var viewModel = new HueViewModel();
viewModel.PropertyChanged += (sender, e) => Console.WriteLine("PropertyChanged: " + e.PropertyName);
Console.WriteLine("GetBridge: " + viewModel.GetBridge(new PhilipsHueHttpClient()));
viewModel.SelectGroup(args.Length > 0 ? Enum.Parse<PhilipsHueStatus>(args[0]) : PhilipsHueStatus.Connected);
foreach (var group in viewModel.Groups)
{
    Console.WriteLine($"Group {group.ID}: {group.LightBulbs.Count} bulbs{(group == viewModel.SelectedGroup ? ", selected" : "")}");
}

Console.WriteLine($"On: {viewModel.ConnectedBulbsCount}, off: {viewModel.NotConnectedBulbsCount}");
Console.WriteLine($"BrightnessSliderEnabled: {viewModel.BrightnessSliderEnabled}, IsBridgeLightingEnabled: {viewModel.IsBridgeLightingEnabled}");
Console.WriteLine("Press Enter to exit.");
Console.ReadLine();
