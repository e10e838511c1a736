/*
 * Tests drive NetworkRootViewModel over a temporary network file registered with CNetRoot.SetHost,
 * the same way the host program does. Load writes the file, attaches handlers that record moved
 * rows and host requests in the fields, and requires Initialize to succeed. Each test then checks
 * the flattened row list, read as "Name:TreeLevel" strings. Because CNetRoot is static, parallel
 * runs are switched off, so one test cannot replace another's host partway through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using CFEthNetworkUiWpf;
using CFEthNetworkUiWpfDataModel;
using NetworkHost;
using Xunit;

// CNetRoot is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CFEthNetworkUiWpf.Tests
{
    public class NetworkEditorTests
    {
        /// <summary>
        /// Temp file behind the current host; read back after ApplyModifications to check what was
        /// saved.
        /// </summary>
        private string mPath;
        /// <summary>
        /// Row indexes passed to DeviceMoved, in call order.
        /// </summary>
        private readonly List<int> mMovedRows = new List<int>();
        /// <summary>
        /// Host requests as "id.property" for SelectEntry or the subtype name for FilterBySubtype,
        /// in arrival order.
        /// </summary>
        private readonly List<string> mRequests = new List<string>();

        /// <summary>
        /// Joins a network file to the view model as the host and the page do.
        /// </summary>
        private NetworkRootViewModel Load(string aNetworkXml = null)
        {
            // GetTempFileName already creates an empty file, so the copy below must pass overwrite
            // true or File.Copy throws.
            mPath = Path.GetTempFileName();
            if (aNetworkXml == null)
            {
                // With no XML given, uses the network.xml beside the test binary, the same default
                // the host program falls back to.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "network.xml"), mPath, true);
            }
            else
            {
                File.WriteAllText(mPath, aNetworkXml);
            }
            CNetRoot.SetHost(new NetworkFile(mPath));

            NetworkRootViewModel lViewModel = new NetworkRootViewModel();
            // No-op and all-visible handlers give the view model's events a subscriber without
            // affecting the rows.
            lViewModel.DevicesModified += () => { };
            lViewModel.GetDeviceVisibility += aRowIndex => true;
            lViewModel.DeviceMoved += (aRowIndex, aVisible) => mMovedRows.Add(aRowIndex);
            lViewModel.SelectEntry += (aDeviceId, aPropertyName) => mRequests.Add(aDeviceId + "." + aPropertyName);
            lViewModel.FilterBySubtype += aSubtype => mRequests.Add(aSubtype.ToString());
            // Initialize reports false when no host is set, as the first test shows after
            // CNetRoot.Release.
            Assert.True(lViewModel.Initialize());
            return lViewModel;
        }

        private static string Rows(NetworkRootViewModel aViewModel)
        {
            // Rows in Devices order, e.g. "CPU_1:0 CRA_2:1", so one comparison checks both order
            // and depth.
            return string.Join(" ", aViewModel.Devices.Select(device => device.Name + ":" + device.TreeLevel));
        }

        private static DeviceViewModel Row(NetworkRootViewModel aViewModel, string aName)
        {
            // First throws when no row has the name, which fails the test.
            return aViewModel.Devices.First(device => device.Name == aName);
        }

        [Fact]
        public void Initialize_ShowsTheTreeWithRouteEntriesAndRoutedScanner()
        {
            NetworkRootViewModel lViewModel = Load();

            // The router's route entries sit at level 1 under Router_4, and Scanner_7 is nested
            // under Router->1; the unrouted Scanner_6 stays at level 0.
            Assert.Equal("CPU_1:0 CRA_2:1 CRA_3:1 Router_4:0 Switch_5:1 Router->1:1 Scanner_7:2 Router->2:1 Scanner_6:0", Rows(lViewModel));
            Assert.True(Row(lViewModel, "CPU_1").HasChildren);
            // RouterId is the router's Id: removing device "4" later removes Router_4.
            Assert.Equal("4", Row(lViewModel, "Scanner_7").RouterId);
            Assert.Equal("", Row(lViewModel, "Scanner_6").RouterId);

            CNetRoot.Release();
            // Once the host is released, a fresh view model can no longer initialize.
            Assert.False(new NetworkRootViewModel().Initialize());
        }

        [Fact]
        public void BeginningEdit_RefusesRouteEntriesAndReadOnlyProperties()
        {
            NetworkRootViewModel lViewModel = Load();
            bool lCancelled = false;

            // A route entry row refuses every edit: the cancel callback gets true and no edit
            // starts.
            lViewModel.BeginningEditCommand.Execute(new EditArgs(Row(lViewModel, "Router->1"), "IP_Address", aCancel => lCancelled = aCancel));
            Assert.True(lCancelled);
            Assert.False(lViewModel.IsEditing);

            lCancelled = false;
            // Name is read-only while Identifier can be edited, and only an accepted start sets
            // IsEditing.
            lViewModel.BeginningEditCommand.Execute(new EditArgs(Row(lViewModel, "Scanner_6"), "Name", aCancel => lCancelled = aCancel));
            Assert.True(lCancelled);

            lCancelled = false;
            lViewModel.BeginningEditCommand.Execute(new EditArgs(Row(lViewModel, "Scanner_6"), "Identifier", aCancel => lCancelled = aCancel));
            Assert.False(lCancelled);
            Assert.True(lViewModel.IsEditing);
        }

        [Fact]
        public void EditEnding_RefusesBadIdentifiersAndAddresses()
        {
            NetworkRootViewModel lViewModel = Load();
            DeviceViewModel lScanner = Row(lViewModel, "Scanner_6");
            // Sets IsEditing first because EditEnding clears it whether or not the value is
            // refused; returns whether the edit was cancelled.
            Func<string, string, bool> lIsRefused = (aPropertyName, aValue) =>
            {
                bool lCancelled = false;
                lViewModel.IsEditing = true;
                lViewModel.EditEndingCommand.Execute(new EditEndingArgs(lScanner, aPropertyName, aValue, aCancel => lCancelled = aCancel));
                Assert.False(lViewModel.IsEditing);
                return lCancelled;
            };

            // An empty identifier, one containing a space, and an address field above 255 are
            // refused.
            Assert.True(lIsRefused("Identifier", ""));
            Assert.True(lIsRefused("Identifier", "Scanner 6"));
            Assert.True(lIsRefused("GatewayAddress", "300.1.1.1"));
            Assert.False(lIsRefused("Identifier", "Scanner_6b"));
            Assert.False(lIsRefused("GatewayAddress", "192.168.30.1"));
        }

        [Fact]
        public void DragAndDrop_RoutesAScannerUnderRouter2AndBack()
        {
            NetworkRootViewModel lViewModel = Load();
            string lRowsBefore = Rows(lViewModel);

            // Routing, as MainWindow.DragAndDrop does it on a drop on Router->2
            DeviceViewModel lScanner = Row(lViewModel, "Scanner_6");
            DeviceViewModel lRoute = Row(lViewModel, "Router->2");
            // The router's address at index 2 becomes the scanner's gateway; the saved file shows
            // it as 192.168.30.1.
            lScanner.Device.GatewayAddress = lRoute.Device.IP_Address[2];
            lScanner.TreeLevel = lRoute.TreeLevel + 1;

            // Changing the gateway and level alone moves Scanner_6 under Router->2 at level 2 and
            // gives it RouterId 4.
            Assert.Equal("CPU_1:0 CRA_2:1 CRA_3:1 Router_4:0 Switch_5:1 Router->1:1 Scanner_7:2 Router->2:1 Scanner_6:2", Rows(lViewModel));
            Assert.Equal("4", Row(lViewModel, "Scanner_6").RouterId);
            // Edits stay in memory until ApplyModifications writes the file, and only then does
            // IsDataModified turn true.
            Assert.False(lViewModel.IsDataModified());
            CNetRoot.ApplyModifications();
            Assert.True(lViewModel.IsDataModified());
            XElement lSaved = XDocument.Load(mPath).Root.Elements("Device").First(device => (string)device.Attribute("Id") == "6");
            Assert.Equal("192.168.30.1", (string)lSaved.Attribute("GatewayAddress"));

            // Unrouting, as MainWindow.DragAndDrop does it on a drop outside the router's networks
            lScanner = Row(lViewModel, "Scanner_6");
            // A default EthAddressStruct clears the gateway; together with level 0 this restores
            // the original rows exactly.
            lScanner.Device.GatewayAddress = new EthAddressStruct();
            lScanner.TreeLevel = 0;

            Assert.Equal(lRowsBefore, Rows(lViewModel));
        }

        [Fact]
        public void TopoAddressChange_MovesTheDeviceAmongItsSiblings()
        {
            // Mask 255.15.15 with CRA siblings at 1.1.0, 1.2.0 and 1.10.0 and a switch at 1.11.0.
            NetworkRootViewModel lViewModel = Load(
                "<Network>" +
                "<Device Id='1' Name='CPU' Subtype='CPU' TopoAddress='1' TopologicalAddressMask='255.15.15' />" +
                "<Device Id='2' ParentId='1' Name='A' Subtype='CRA' TopoAddress='1.1.0' TopologicalAddressMask='255.15.15' />" +
                "<Device Id='3' ParentId='1' Name='B' Subtype='CRA' TopoAddress='1.2.0' TopologicalAddressMask='255.15.15' />" +
                "<Device Id='4' ParentId='1' Name='C' Subtype='CRA' TopoAddress='1.10.0' TopologicalAddressMask='255.15.15' />" +
                "<Device Id='5' ParentId='1' Name='D' Subtype='Switch' TopoAddress='1.11.0' TopologicalAddressMask='255.15.15' />" +
                "</Network>");

            // Not a CRA and not ready: the rows are rebuilt before the move
            Row(lViewModel, "D").TopoAddress = "1.0.0";
            // At 1.0.0, D sorts first among CPU's children.
            Assert.Equal("CPU:0 D:1 A:1 B:1 C:1", Rows(lViewModel));

            Row(lViewModel, "A").TopoAddress = "1.3.0";

            // At 1.3.0, A lands after B (1.2.0) and before C (1.10.0), so fields compare as
            // numbers, not text.
            Assert.Equal("CPU:0 D:1 B:1 A:1 C:1", Rows(lViewModel));
            // The reported indexes are each device's new row: D at 1, then A at 3.
            Assert.Equal(new[] { 1, 3 }, mMovedRows);
        }

        [Fact]
        public void HostRequests_ReachTheViewModel()
        {
            NetworkRootViewModel lViewModel = Load();

            // The new device under parent 5 appears right after Switch_5, one level deeper.
            CNetRoot.AddDevice(new Device { mId = "8", mParentId = "5", mName = "Drop_8", mSubtype = SubtypeEnum.CRA });
            Assert.Equal("Drop_8:2", Rows(lViewModel).Split(' ')[5]);

            CNetRoot.RemoveDevice("4");
            // Removing the router drops its subtree rows, and Scanner_7 returns to level 0 after
            // Scanner_6.
            Assert.Equal("CPU_1:0 CRA_2:1 CRA_3:1 Scanner_6:0 Scanner_7:0", Rows(lViewModel));

            CNetRoot.SelectEntry("6", "Identifier");
            CNetRoot.FilterBySubtype(SubtypeEnum.Scanner);
            // Both host requests reach the handlers in the order sent.
            Assert.Equal(new[] { "6.Identifier", "Scanner" }, mRequests);
        }
    }
}
