using System;
using System.IO;
using System.Xml.Serialization;
using DradeVel.UI;
using Focus.Common.DataStructs;
using Xunit;

namespace Focus.Tests.GST
{
    public class GSTServerCheckTests
    {
        // The GST menu's preferences (FWindow.Open, menu 102) fetch the server's GST patch only on a
        // client: ClsDradeVel.IsitServer reads the program's ERPXML\ServerSettings.xml (the ServSetting
        // the security service writes) and takes its first server's third field, the binding, port cut
        // off, as the server; a loopback one is this machine (1), no settings file a client (0).
        [Fact]
        public void LoopbackBindingIsTheServerWithoutSettingsAClient()
        {
            string strFile = AppDomain.CurrentDomain.BaseDirectory + "ERPXML\\ServerSettings.xml";
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "ERPXML");
            try
            {
                Assert.Equal(0, new ClsDradeVel().IsitServer());
                using (StreamWriter objWriter = new StreamWriter(strFile))
                    new XmlSerializer(typeof(ServSetting)).Serialize(objWriter, new ServSetting { MasterServer = new ServerDetails { ServerName = "FOCUSSRV", VirtualDirectory = "Focus8", Binding = "127.0.0.1:8000" } });
                Assert.Equal(1, new ClsDradeVel().IsitServer());
            }
            finally
            {
                File.Delete(strFile);
            }
        }
    }
}
