/*
 * Reads a list of third-party apps from the XML file named by the first argument, then logs each
 * app's properties to the file named by the second, followed by a timestamped line for each of its
 * two installation state changes, busy then done.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Thirdpartyapp_launcher.Config;
using Thirdpartyapp_launcher.LogHelper;

namespace Example
{
    /// <summary>
    /// Example.exe CONFIG LOG: reads the apps of CONFIG, logs each one and its installation into LOG.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            List<ThirdPartyApp> apps;
            using (var reader = new StreamReader(args[0]))
            {
                apps = (List<ThirdPartyApp>)new XmlSerializer(typeof(List<ThirdPartyApp>)).Deserialize(reader);
            }

            // File truncates an existing log, so each run starts it empty; the apps are read
            // before this call, so a config that fails to deserialize leaves the log untouched.
            LogHelper.Init(args[1], logDest: LogHelper.LogDest.File);
            foreach (ThirdPartyApp app in apps)
            {
                LogHelper.WriteObject(app);
                // The handler is attached after WriteObject and before the two sets, so each app's
                // property dump is followed by lines such as "[hh:mm:ss fff] Editor
                // InstallationState = busy".
                app.PropertyChanged += (sender, e) =>
                    LogHelper.WriteWithTime("{0} {1} = {2}", ((ThirdPartyApp)sender).AppName, e.PropertyName, ((ThirdPartyApp)sender).InstallationState);
                app.InstallationState = ThirdPartyApp.InstallState.busy;
                app.InstallationState = ThirdPartyApp.InstallState.done;
            }
            LogHelper.UnInit();
        }
    }
}
