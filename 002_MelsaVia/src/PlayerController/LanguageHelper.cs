/*
 * Loads a localization spreadsheet once, then on each SetLanguegePage call applies the column for
 * enumLanguage to named controls in a window or page. The same call fills static lookup
 * dictionaries for messages and text. Combo rows also register an EnglishCombox whose values line
 * up by index with the displayed items; GetValueIndexByStr, GetValueStrByIndex and GetDrop_Rate
 * use it to map between display position and stored value. All state is static and shared by every
 * caller. Separate helpers cache JSON-backed objects per file path and shift text bytes by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using MelsaVia.Business;
using System.Data;
using WpfResourceToolkit.Windows;
using UtilityLibrary;
using System.IO;

namespace MelsaVia.PlayerController
{
    /// <summary>
    /// 文件数据
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// Read by SetLanguegePage only while table is still null, so later calls do not reread it.
        /// </summary>
        private static string langugeExcel = "luangue.xlsx";
        /// <summary>
        /// 内存数据,对本地文件的一种复制,剔除了不必要的IO操作
        /// </summary>
        private static Dictionary<string, object> _FileDataDict = new Dictionary<string, object>();
     
        /// <summary>
        /// SetLanguegePage adds one entry for each ComboBox row it finds, on every call, without
        /// removing older entries; lookups take the first entry with a matching name.
        /// </summary>
        private static List<EnglishCombox> ListItme = new List<EnglishCombox>();

      
        /// <summary>
        /// 所有消息Key,显示文本
        /// </summary>
        public static Dictionary<string, string> dicCAMDefault = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by control name and filled from column 8. It is never cleared here and keeps the
        /// first value seen for a key.
        /// </summary>
        public static Dictionary<string, string> dicCAMDefault_WW = new Dictionary<string, string>();
        /// <summary>
        /// 所有消息Key,显示文本
        /// </summary>
        public static Dictionary<string, string> dicTextBlock = new Dictionary<string, string>();
        /// <summary>
        /// 所有消息Key,显示文本
        /// </summary>
        public static Dictionary<string, string> dicBut = new Dictionary<string, string>();

        /// <summary>
        /// 所有消息Key,显示文本
        /// </summary>
        public static Dictionary<string, string> dicMsg = new Dictionary<string, string>();

        /// <summary>
        /// 语言选择
        /// </summary>
        public static EnumLanguage enumLanguage = EnumLanguage.ENGLISH;
        private static DataTable table = null;
        /// <summary>
        /// Returns null for any key not in dicMsg.
        /// </summary>
        public static string GetMsgTip(string key)
        {
            if (dicMsg.Keys.Contains(key))
            {
                return dicMsg[key];
            }
            return null;
        }
        public static string GetTextBlock(string key)
        {
            if (dicTextBlock.Keys.Contains(key))
            {
                return dicTextBlock[key];
            }
            return null;
        }
        public static string GetBut(string key)
        {
            if (dicBut.Keys.Contains(key))
            {
                return dicBut[key];
            }
            return null;
        }

        /// <summary>
        /// Expected row columns: 0 key (control name), 1 type, 2 Japanese, 3 French, 4 English, 5
        /// Simplified Chinese, 6 comma-separated combo values, 7 and 8 defaults. The page is
        /// searched after the window, so if both are given and both know the name, the page's
        /// element is used. Any exception ends the loop and leaves later rows unapplied, and the
        /// method still returns true.
        /// </summary>
        public static bool SetLanguegePage(Window window, Page page)
        {
            // Only these three dictionaries are rebuilt for the current language; dicCAMDefault,
            // dicCAMDefault_WW and ListItme keep their contents.
            dicMsg.Clear();
            dicTextBlock.Clear();
            dicBut.Clear();
            try
            {
                string msg = "";
                if (table == null)
                {
                    table = ExcelHelper.ExcelToDataSet(langugeExcel, out msg).Tables[0];
                }

                foreach (DataRow item in table.Rows)
                {
                    string key = item[0].ToString().Trim();
                    string type = item[1].ToString();
                    string localizedText = "";
                    // Any language not listed here leaves localizedText empty.
                    switch (enumLanguage)
                    {
                        case EnumLanguage.ENGLISH:
                            localizedText = item[4].ToString();
                            break;
                        case EnumLanguage.FRANCAIS:
                            localizedText = item[3].ToString();
                            break;
                        case EnumLanguage.日本語:
                            localizedText = item[2].ToString();
                            break;
                   
                        case EnumLanguage.中文简体:
                            localizedText = item[5].ToString();
                            break;
                    }

                    // Message rows only fill dicMsg and touch no control; for a repeated key, the
                    // first row is kept.
                    if (type == "Message")
                    {
                        if (!dicMsg.Keys.Contains(key) && localizedText != null)
                        {
                            dicMsg.Add(key, localizedText);
                        }
                    }
                    else
                    {
                        object value = null;
                        if (window != null)
                        {
                            value = window.FindName(key);
                        }
                        if (page != null)
                        {
                            value = page.FindName(key);
                        }
                        if (item[7]!=null && !string.IsNullOrWhiteSpace(item[7].ToString()))
                        {
                            if (!dicCAMDefault.Keys.Contains(key))
                            {
                                dicCAMDefault.Add( key,item[7].ToString());
                            }   
                        }
                        if (item[8] != null && !string.IsNullOrWhiteSpace(item[8].ToString()))
                        {
                            if (!dicCAMDefault_WW.Keys.Contains(key))
                            {
                                dicCAMDefault_WW.Add(key, item[8].ToString());
                            }
                        }

                        if (value != null)
                        {
                            
                            // Display items come from the language column and stored values from
                            // column 6, both split on commas, so the nth display item pairs with
                            // the nth value. For example, "Low, High" with "0,1" shows "Low" and
                            // "High", and index 1 maps to "1".
                            if (type == "ComboBox")
                            {
                                var combo = value as ComboBox;

                                // ItemsSource is cleared first because Items cannot be changed
                                // while a source is bound.
                                combo.ItemsSource = null;
                                combo.Items.Clear();

                                List<string> Items = localizedText.Split(',').ToList();
                                if (item[6] != null)
                                {
                                    EnglishCombox englishCombox = new EnglishCombox();
                                    englishCombox.Name = key;
                                    englishCombox.ValueList = item[6].ToString().Split(',').ToList();
                                    ListItme.Add(englishCombox);

                                }

                                foreach (var itemKey in Items)
                                {
                                    string data = itemKey.Trim();
                                    combo.Items.Add(data);
                                }

                            }
                            else if (type == "TextBlock")
                            {
                                var text = value as TextBlock;
                                text.Text = localizedText;
                                if (!dicTextBlock.Keys.Contains(key))
                                {
                                    dicTextBlock.Add(key, localizedText);
                                }

                            }
                            else if (type == "Button")
                            {
                                // Button captions are stored in dicTextBlock, so GetTextBlock also
                                // returns them.
                                var button = value as Button;
                                button.Content = localizedText;
                                if (!dicTextBlock.Keys.Contains(key))
                                {
                                    dicTextBlock.Add(key, localizedText);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return true;
        }
        /// <summary>
        /// 通过下拉框显示的值来查索引
        /// </summary>
        /// <param name="comboxName"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetValueIndexByStr(string comboxName, string str)
        {
            EnglishCombox combox = ListItme.Where(ee => ee.Name == comboxName).FirstOrDefault();
            if (combox != null)
            {
                for (int i = 0; i < combox.ValueList.Count(); i++)
                {
                    var value = combox.ValueList[i];
                    if (comboxName == "drop_TIMEZONE")
                    {
                        if (str.Contains(value))
                        {
                            return i;
                        }

                    }
                    if (value == str)
                    {
                        return i;
                    }

                }
            }
            return -1;
        }
        /// <summary>
        /// H84删除防震
        /// </summary>
        public static void RemoveZATION()
        {
            ListItme.Where(ee => ee.Name == "drop_CameraSetting_IMAGESTABILIZATION").FirstOrDefault().ValueList.RemoveAt(1);
            ListItme.Where(ee => ee.Name == "drop_CameraSetting_IMAGESTABILIZATION").FirstOrDefault().ValueList.RemoveAt(1);
        }

        /// <summary>
        /// Returns every registered entry for the name, including repeats added by later
        /// SetLanguegePage calls.
        /// </summary>
        public static List<EnglishCombox> GetEnglishComboxes(string dropName)
        {
            return ListItme.Where(ee => ee.Name == dropName).ToList();
        }
        /// <summary>
        /// 通过索引来查下拉框的值
        /// </summary>
        /// <param name="comboxName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static string GetValueStrByIndex(string comboxName, int index)
        {
            EnglishCombox combox = ListItme.Where(ee => ee.Name == comboxName).FirstOrDefault();
            if (combox != null)
            {
                if (combox.ValueList.Count <= index)
                {
                    return combox.ValueList[0];
                }
                else
                {
                    return combox.ValueList[index];
                }
            }
            return null;
        }
        /// <summary>
        /// 帧率下拉框
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="count"></param>
        public static void GetDrop_Rate(ComboBox comboBox,int? count = null)
        {

            comboBox.Items.Clear();
            EnglishCombox englishCombox = ListItme.Where(ee => ee.Name == comboBox.Name).FirstOrDefault();
            if (!count.HasValue)
            {
                count = englishCombox.ValueList.Count;
            }


            for (int i = 0; i < count; i++)
            {
                comboBox.Items.Add(englishCombox.ValueList[i] + "fps");
            }


        }

        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static T GetFileObj<T>(string filePath) where T : class, new()
        {
            if (_FileDataDict.ContainsKey(filePath))
            {
                return _FileDataDict[filePath] as T;
            }
            else
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                }
                string jsonStr = File.ReadAllText(filePath);
                T result = ConvertJson.JsonDecode<T>(jsonStr);
                if (result == null)
                {
                    result = new T();
                }
                _FileDataDict[filePath] = result;
                return result;
            }
        }
        /// <summary>
        /// Adds 1 to each UTF-8 byte, wrapping 255 to 0, then reads the bytes back as UTF-8, so "A"
        /// (0x41) becomes "B".
        /// </summary>
        public static string Encode(string str)
        {
            byte[] bytStr = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < bytStr.Length; i++)
            {
                bytStr[i] = (byte)(bytStr[i] + 1);
            }

            return Encoding.UTF8.GetString(bytStr);
        }
        /// <summary>
        /// Subtracts 1 from each byte the same way, turning "B" back into "A".
        /// </summary>
        public static string Decode(string secretStr)
        {
            byte[] bytStr = Encoding.UTF8.GetBytes(secretStr);
            for (int i = 0; i < bytStr.Length; i++)
            {
                bytStr[i] = (byte)(bytStr[i] - 1);
            }
            return Encoding.UTF8.GetString(bytStr);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="obj"></param>
        private static void SaveFile(string filePath, object obj)
        {
            string jsonStr = UtilityLibrary.ConvertJson.ConvertToJson(obj);
            File.WriteAllText(filePath, jsonStr);
            _FileDataDict[filePath] = obj;
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="obj"></param>
        private static void SaveEncodedFile(string filePath, object obj)
        {
            string jsonStr = Encode(UtilityLibrary.ConvertJson.ConvertToJson(obj));
            File.WriteAllText(filePath, jsonStr);
            _FileDataDict[filePath] = obj;
        }

        /// <summary>
        /// 显示crop的坐标
        /// </summary>
        /// <returns></returns>
        public static List<OSDPostition> GetOSDPostitions()
        {
            List<OSDPostition> OSDPostitions = new List<OSDPostition>();

            OSDPostitions.Add(new OSDPostition() { Name = "UL", Type = "", X = 1, Y = 1 });
            OSDPostitions.Add(new OSDPostition() { Name = "DL", Type = "", X = 1, Y = 1 });
            OSDPostitions.Add(new OSDPostition() { Name = "UC", Type = "", X = 1, Y = 1 });
            OSDPostitions.Add(new OSDPostition() { Name = "UR", Type = "", X = 1, Y = 1 });
            OSDPostitions.Add(new OSDPostition() { Name = "DR", Type = "", X = 1, Y = 1 });
            return OSDPostitions;
        }
        /// <summary>
        /// Returns null for any arguments.
        /// </summary>
        public static OSDPostition GetOSDPostitions(string name, int type)
        {

            return null;
        }
    }

    public class OSDPostition
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>
    /// Pairs a combo's control name with the values that match its displayed items by index.
    /// </summary>
    public class EnglishCombox
    {
        /// <summary>
        /// 组件名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 对应的value值
        /// </summary>
        public List<string> ValueList { get; set; }
    }
}
