using System.Collections;
using System.Reflection;
using MelsaVia.Business;
using MelsaVia.PlayerController;
using Xunit;

namespace MelsaVia.Tests.LocalData
{
    /// <summary>
    /// The program's settings file through LocalDataBusiness: Data\SystemInfo.json in the program's
    /// folder (on this machine the program's path makes "\Data\SystemInfo.json" one file name there).
    /// </summary>
    public class LocalDataBusinessTests
    {
        /// <summary>
        /// Gives the test the program's own path of the settings file.
        /// </summary>
        class Paths : LocalDataBusiness
        {
            public static string SystemInfo => _SystemInfoPath;
        }

        [Fact]
        public void SavedSystemInfoIsReadBackFromItsFile()
        {
            var saved = new SystemInfo { PCRecordIsOpen = false, PCRecordPatch = @"D:\Record", BackPlayPcOrSd = 2, IPaddress = "127.0.20.1", UserName = "admin", Pwd = "abc12345" };
            new LocalDataBusiness().SaveSystemInfo(saved);

            // Stored as JSON with every byte shifted up by one: {"PCRecordIsOpen":false...
            Assert.StartsWith("|#QDSfdpseJtPqfo#;gbmtf", File.ReadAllText(Paths.SystemInfo));

            // Forget what this run has cached, as a new start of the program would.
            var cache = (IDictionary)typeof(LocalDataBusiness).GetField("_FileDataDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache.Clear();
            var read = new LocalDataBusiness().GetSystemInfo();

            Assert.NotSame(saved, read);
            Assert.Equal(false, read.PCRecordIsOpen);
            Assert.Equal(@"D:\Record", read.PCRecordPatch);
            Assert.Null(read.SDRecrodIsOpen);
            Assert.Equal(2, read.BackPlayPcOrSd);
            Assert.Equal("127.0.20.1", read.IPaddress);
            Assert.Equal("admin", read.UserName);
            Assert.Equal("abc12345", read.Pwd);
        }
    }
}
