/*
 * Tests the standalone rules: converting a topological address to a sort number, the comparer
 * built on it, Ethernet address validation, unique column values and column name lookup.
 */
using CFEthNetworkUiWpfDataModel;
using Xunit;

namespace CFEthNetworkUiWpf.Tests
{
    public class RuleTests
    {
        [Fact]
        public void TopoOrder_ReadsTheFieldsUnderTheMask()
        {
            uint lDividerCount;
            // With mask 255.15.15 the two low fields take 4 bits each: 1.2.3 gives 1*256 + 2*16 +
            // 3 = 291, with 2 dividers.
            Assert.Equal(291u, TopoAddTopoOrderConv.Convert("1.2.3", "255.15.15", out lDividerCount));
            Assert.Equal(2u, lDividerCount);
            // A single field still lands in the top position: 1 gives 256, with 0 dividers.
            Assert.Equal(256u, TopoAddTopoOrderConv.Convert("1", "255.15.15", out lDividerCount));
            Assert.Equal(0u, lDividerCount);
            // 1.10.0 gives 256 + 160 = 416, so it comes after 1.2.3 numerically; 2.0.0 gives 512.
            Assert.True(TopoAddTopoOrderConv.Convert("1.10.0", "255.15.15", out lDividerCount) > 291u);
            Assert.True(TopoAddTopoOrderConv.Convert("2.0.0", "255.15.15", out lDividerCount) > TopoAddTopoOrderConv.Convert("1.10.0", "255.15.15", out lDividerCount));
        }

        private static DeviceViewModel Drop(string aTopoAddress)
        {
            // A device with only an address and the shared mask is enough for the comparer.
            return new DeviceViewModel(new Device { mTopoAddress = aTopoAddress, mTopologicalAddressMask = "255.15.15" });
        }

        [Fact]
        public void Comparer_OrdersNullsFirstThenByTopology()
        {
            DeviceViewModelTopoAddressComp lComparer = new DeviceViewModelTopoAddressComp();
            // Two nulls are equal and a null sorts before any device.
            Assert.Equal(0, lComparer.Compare(null, null));
            Assert.Equal(-1, lComparer.Compare(null, Drop("1.1.0")));
            Assert.Equal(1, lComparer.Compare(Drop("1.1.0"), null));
            Assert.Equal(0, lComparer.Compare(Drop("1.1.0"), Drop("1.1.0")));
            Assert.Equal(-1, lComparer.Compare(Drop("1.2.0"), Drop("1.10.0")));
            Assert.Equal(1, lComparer.Compare(Drop("2.0.0"), Drop("1.10.0")));
        }

        [Fact]
        public void AddressRule_TakesFourFieldsOf0To255()
        {
            // Valid only with exactly four fields, each from 0 to 255; empty and negative fields
            // fail.
            Assert.True(EthAddressValidationRule.IsValid("0.0.0.0"));
            Assert.True(EthAddressValidationRule.IsValid("255.255.255.255"));
            Assert.False(EthAddressValidationRule.IsValid("192.168.1"));
            Assert.False(EthAddressValidationRule.IsValid("192.168.1.1.1"));
            Assert.False(EthAddressValidationRule.IsValid("192.168.1.256"));
            Assert.False(EthAddressValidationRule.IsValid("192.168..1"));
            Assert.False(EthAddressValidationRule.IsValid("192.168.-1.1"));
        }

        [Fact]
        public void UniqueValues_KeepFirstSeenOrderWithoutRepeats()
        {
            NetworkRootViewModel lViewModel = new NetworkRootViewModel();
            foreach (SubtypeEnum lSubtype in new[] { SubtypeEnum.Router, SubtypeEnum.CPU, SubtypeEnum.Router, SubtypeEnum.None })
            {
                // Devices is filled directly, without a host or Initialize.
                lViewModel.Devices.Add(new DeviceViewModel(new Device { mSubtype = lSubtype }));
            }
            // The repeated Router is kept once at its first position, and None gives an empty
            // string.
            Assert.Equal(new[] { "Router", "CPU", "" }, lViewModel.GetUniqueValues("Subtype"));
        }

        [Fact]
        public void VisibleProperties_AreTheColumnsInOrder()
        {
            Assert.Equal("Name", DeviceViewModel.GetPropertyName(0));
            Assert.Equal("Hyperlink", DeviceViewModel.GetPropertyName(14));
            Assert.Equal(2, DeviceViewModel.GetPropertyIndex("Subtype"));
            // Id is not a visible column, so its index is -1; the visual name is the column's
            // display text.
            Assert.Equal(-1, DeviceViewModel.GetPropertyIndex("Id"));
            Assert.Equal("Identifying of the devices by", DeviceViewModel.GetPropertyVisualName(DeviceViewModel.GetPropertyIndex("IdentifyingBy")));
        }
    }
}
