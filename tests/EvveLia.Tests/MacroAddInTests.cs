/*
 * Tests PluginHost through its macro add-in and object-safety interfaces, creating it directly
 * with no COM activation.
 */
using System;
using Blackbaud.PIA.RE7.REVBAMT;
using Xunit;

namespace EvveLia.Tests
{
    public class MacroAddInTests
    {
        [Fact]
        public void CustomFrontEndItemComesAfterTheOtherAddInsItems()
        {
            var addIn = (IBBMacroClass)new PluginHost();
            bool useCustomFrontEnd = false, replaceFrontEnd = false;
            // Three items are taken as registered by other add-ins, so this add-in's item must be
            // number 4.
            var numCustomItems = 3;

            addIn.CustomizeFrontEnd_UseCustomFrontEnd(ref useCustomFrontEnd, ref replaceFrontEnd, ref numCustomItems);

            Assert.True(useCustomFrontEnd);
            Assert.Equal(4, numCustomItems);
            Assert.Equal("EvveLia.PluginHost", CustomFrontEndItem(addIn, 4));
            Assert.Equal("Other.AddIn", CustomFrontEndItem(addIn, 3));
            // Item numbers other than its own leave the ProgId as the caller set it, whether the
            // number is below or above.
            Assert.Equal("Other.AddIn", CustomFrontEndItem(addIn, 5));
        }

        /// <summary>
        /// Seeds the ref argument with another ProgId, so an unchanged value shows the call ignored
        /// that item number.
        /// </summary>
        private static string CustomFrontEndItem(IBBMacroClass addIn, int customItem)
        {
            var pluginProgId = "Other.AddIn";
            object reserved = null;
            addIn.CustomizeFrontEnd_CustomFrontEndItem(customItem, ref pluginProgId, ref reserved);
            return pluginProgId;
        }

        [Fact]
        public void ObjectSafetyIsSupportedAndEnabledForUntrustedCallerAndData()
        {
            var safety = (IObjectSafety)new PluginHost();
            var iid = Guid.Empty;

            safety.GetInterfaceSafetyOptions(ref iid, out var supported, out var enabled);

            // 3 is both flags together: untrusted caller (1) plus untrusted data (2).
            Assert.Equal(3, supported);
            Assert.Equal(3, enabled);
            // 0 is the S_OK result.
            Assert.Equal(0, safety.SetInterfaceSafetyOptions(ref iid, 3, 3));
        }

        [Fact]
        public void AuthenticateWritesOneValueBackToBoth()
        {
            var addIn = (_IBBMacroClass)new PluginHost();
            string serialNumber = null, thirdPartyName = null;

            addIn.Authenticate(ref serialNumber, ref thirdPartyName);

            Assert.NotEmpty(serialNumber);
            Assert.Equal(serialNumber, thirdPartyName);
        }
    }
}
