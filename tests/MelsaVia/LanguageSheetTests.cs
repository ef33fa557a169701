using System.Data;
using UtilityLibrary;
using Xunit;

namespace MelsaVia.Tests.Language
{
    /// <summary>
    /// The language sheet luangue.xlsx as the build copies it beside the program, read the way
    /// LanguageHelper.SetLanguegePage reads it (first sheet, first row as column names).
    /// </summary>
    public class LanguageSheetTests
    {
        /// <summary>
        /// Every key the program reads with LanguageHelper.GetMsgTip.
        /// </summary>
        static readonly string[] MessageKeys =
        {
            "Title", "Time", "Butnow", "Butok", "Hour", "Minute", "Second", "EXITTIPS", "Error", "LiveUpError",
            "MaxAndMin", "MissUploadFile", "NetWorkError", "PanTiltCmdIntervalTimeError", "SaveError",
            "SaveImagSuccess", "SavePatchError", "SaveTo", "SetNetWorkSucess", "SettingFail", "Windowloading",
            "crooderMsg", "selectFileMsg", "Stop", "but_Up", "but_rewind", "but_rewind2", "Step_fowrod",
            "Play_But", "Paush", "Step", "but_fastX1", "nextFlie", "but_Continuous", "but_Repeat",
        };

        [Fact]
        public void SheetBesideTheProgramHasTheLayoutAndKeysLanguageHelperReads()
        {
            DataSet set = ExcelHelper.ExcelToDataSet(Path.Combine(AppContext.BaseDirectory, "luangue.xlsx"), out string msg);
            Assert.Equal("", msg);
            DataTable table = set.Tables[0];
            // key, type, four languages, values, CN default, WW default: SetLanguegePage reads
            // columns 7 and 8 of every row that is not a message.
            Assert.Equal(9, table.Columns.Count);
            List<DataRow> rows = table.Rows.Cast<DataRow>().ToList();
            Assert.All(rows, r => Assert.Contains(r[1].ToString(), new[] { "Message", "TextBlock", "Button", "ComboBox", "Slider" }));

            Dictionary<string, DataRow> messages = rows.Where(r => r[1].ToString() == "Message").ToDictionary(r => r[0].ToString().Trim());
            foreach (string key in MessageKeys)
            {
                Assert.True(messages.ContainsKey(key), key);
                Assert.All(Enumerable.Range(2, 4), c => Assert.NotEqual("", messages[key][c].ToString()));
            }
            // The callers' placeholders: string.Format with 1024 and 65534, Replace of {min} and {max}.
            Assert.Equal("Enter a port from 1024 to 65534", string.Format(messages["MaxAndMin"][4].ToString(), 1024, 65534));
            Assert.Equal("Enter a value from 10 to 300", messages["crooderMsg"][4].ToString().Replace("{min}", "10").Replace("{max}", "300"));

            // A combo's display items (split on commas, in each language) line up index for index
            // with its values, and a camera default is one of those values.
            foreach (DataRow combo in rows.Where(r => r[1].ToString() == "ComboBox"))
            {
                string[] values = combo[6].ToString().Split(',');
                Assert.All(Enumerable.Range(2, 4), c => Assert.Equal(values.Length, combo[c].ToString().Split(',').Length));
                Assert.All(new[] { combo[7].ToString(), combo[8].ToString() }, d => Assert.True(d == "" || values.Contains(d), combo[0] + " " + d));
            }
        }
    }
}
