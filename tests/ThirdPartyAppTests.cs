/*
 * Checks ThirdPartyApp two ways. An XML round trip through the same List<ThirdPartyApp> serializer
 * the example uses keeps the configuration properties, writing AppParameters as a Parameters
 * element and IsVisible by enum name, while runtime properties are left out and read back at their
 * defaults. InstallationState starts at none and raises PropertyChanged on every set, repeated
 * values included.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using Thirdpartyapp_launcher.Config;
using Xunit;

namespace Tests
{
    public class ThirdPartyAppTests
    {
        [Fact]
        public void XmlKeepsConfigurationAndSkipsRuntimeState()
        {
            // Every property gets a non-default value, so any that reads back at its default was
            // not carried by the XML.
            var app = new ThirdPartyApp
            {
                AppName = "Editor", AppPath = "/opt/editor", AppParameters = "-n", RegistryPath = "Software\\Editor",
                RegistryValue = "Version", RegistryData = "2", InstalledFilePath = "/opt/editor/bin", IsVisible = Visibility.Hidden,
                IsChecked = true, IsOriginApp = true, ReturnVal = 5, InstallationState = ThirdPartyApp.InstallState.done,
                DisableChange = true, IsInstalledSuccessFlag = true
            };
            var serializer = new XmlSerializer(typeof(List<ThirdPartyApp>));
            var writer = new StringWriter();
            serializer.Serialize(writer, new List<ThirdPartyApp> { app });
            string xml = writer.ToString();

            Assert.Contains("<Parameters>-n</Parameters>", xml);
            Assert.Contains("<IsVisible>Hidden</IsVisible>", xml);
            // Neither name appears at all, so these properties are omitted rather than written
            // empty.
            Assert.DoesNotContain("IsChecked", xml);
            Assert.DoesNotContain("InstallationState", xml);

            ThirdPartyApp read = ((List<ThirdPartyApp>)serializer.Deserialize(new StringReader(xml)))[0];
            Assert.Equal(new object[] { "Editor", "/opt/editor", "-n", "Software\\Editor", "Version", "2", "/opt/editor/bin", Visibility.Hidden },
                new object[] { read.AppName, read.AppPath, read.AppParameters, read.RegistryPath, read.RegistryValue, read.RegistryData, read.InstalledFilePath, read.IsVisible });
            Assert.Equal(new object[] { false, false, 0, ThirdPartyApp.InstallState.none, false, false },
                new object[] { read.IsChecked, read.IsOriginApp, read.ReturnVal, read.InstallationState, read.DisableChange, read.IsInstalledSuccessFlag });
        }

        [Fact]
        public void InstallationStateStartsAtNoneAndNotifiesEachSet()
        {
            var app = new ThirdPartyApp();
            var changes = new List<string>();
            Assert.Equal(ThirdPartyApp.InstallState.none, app.InstallationState);
            // Set before subscribing, so the next set to busy repeats the current value and shows
            // whether an unchanged set still notifies.
            app.InstallationState = ThirdPartyApp.InstallState.busy;

            app.PropertyChanged += (sender, e) => changes.Add(e.PropertyName + "=" + ((ThirdPartyApp)sender).InstallationState);
            app.InstallationState = ThirdPartyApp.InstallState.busy;
            app.InstallationState = ThirdPartyApp.InstallState.fail;

            // The repeated busy is reported, and the sender already holds the new value when the
            // handler runs, so the event is raised after the value is stored.
            Assert.Equal(new[] { "InstallationState=busy", "InstallationState=fail" }, changes);
        }
    }
}
