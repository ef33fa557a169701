/*
 * Keeps settings objects as JSON files in a Data folder beside the executable, with each file's
 * text shifted byte by byte so it is not stored verbatim. GetFileObj loads a file once and caches
 * the object by path in a static dictionary shared by every instance. Later reads return that same
 * object, so edits to it are seen by all callers even before saving. SaveEncodedFile writes the
 * shifted JSON and replaces the cache entry, and all file work locks on the shared path string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Transactions;
using MelsaVia.PlayerController;
using System.IO;
using System.Windows;


namespace MelsaVia.Business
{
    public class LocalDataBusiness : IBusinessBase
    {
        private static string _dataPath = AppDomain.CurrentDomain.BaseDirectory + "\\Data\\";

        protected static string _SystemInfoPath = _dataPath + "SystemInfo.json";

        private static Dictionary<string, object> _FileDataDict = new Dictionary<string, object>();
        /// <summary>
        /// Returns the cached object without touching disk when the path was seen before. A missing
        /// file is created empty and a new T is cached, but nothing is written until a save. An
        /// existing file is unshifted with Decode and then parsed, and a null parse result is
        /// replaced by a new T.
        /// </summary>
        private T GetFileObj<T>(string filePath) where T : class, new()
        {
            //如果已经将文件保存到缓存中，则直接从缓存中读数据
            if (_FileDataDict.ContainsKey(filePath))
                return _FileDataDict[filePath] as T;
            lock (_dataPath)
            {
                if (!File.Exists(filePath))//文件不存在
                {
                    File.Create(filePath).Dispose();
                    T objF = new T();
                    _FileDataDict[filePath] = objF;
                    return objF;
                }
                else
                {
                    string jsonStr = File.ReadAllText(filePath);
                    string jsonStrfrom = Decode(jsonStr);
                    T obj = UtilityLibrary.ConvertJson.JsonDecode<T>(jsonStrfrom);
                    if (obj == null) obj = new T();
                    _FileDataDict[filePath] = obj;
                    return obj;
                }
            }
        }
        public SystemInfo GetSystemInfo()
        {

            return GetFileObj<SystemInfo>(_SystemInfoPath);
        }

        /// <summary>
        /// 保存系统信息到文件
        /// </summary>
        /// <param name="info"></param>
        public void SaveSystemInfo(SystemInfo info)
        {

            SaveEncodedFile(_SystemInfoPath, info);
        }
        /// <summary>
        /// Adds 1 to each UTF-8 byte, wrapping within the byte range; for example '{' (0x7B)
        /// becomes '|' (0x7C). Decode subtracts 1 to undo it.
        /// </summary>
        public string Encode(string str)
        {
            byte[] encbuff = Encoding.UTF8.GetBytes(str);

            for (int i = 0; i < encbuff.Length; i++)
            {
                encbuff[i] = (byte)(encbuff[i] + 1);
            }
            return Encoding.UTF8.GetString(encbuff);
        }
        public string Decode(string secretStr)
        {
            byte[] buff = Encoding.UTF8.GetBytes(secretStr);

            for (int i = 0; i < buff.Length; i++)
            {
                buff[i] = (byte)(buff[i] - 1);
            }
            return Encoding.UTF8.GetString(buff);
        }
        /// <summary>
        /// Writes plain JSON, unlike SaveEncodedFile, so GetFileObj cannot read its output back.
        /// </summary>
        private void SaveFile(string filePath, object obj)
        {
            lock (_dataPath)
            {
                string jsonStr = UtilityLibrary.ConvertJson.ConvertToJson(obj);
                File.WriteAllText(filePath, jsonStr);
                _FileDataDict[filePath] = obj;
            }
        }
        private void SaveEncodedFile(string filePath, object obj)
        {
            lock (_dataPath)
            {
                string jsonStr = Encode(UtilityLibrary.ConvertJson.ConvertToJson(obj));
                File.WriteAllText(filePath, jsonStr);
                _FileDataDict[filePath] = obj;
            }
        }

        private int GetUniqueId()
        {
            // Packs the current time of day into digits, so 13:45:07.123 gives 134507123; the
            // largest value, 235959999, fits in an int.
            return Convert.ToInt32(DateTime.Now.ToString("HHmmssfff"));
        }

        public bool UpdateUser(string userName, string oldPassWord, string newPassWord)
        {
            throw new NotImplementedException();
        }

        public string DeleteCameraPlans(IEnumerable<int> deleteIds)
        {
            throw new NotImplementedException();
        }

        public string DeletePollingPlan(int id)
        {
            throw new NotImplementedException();
        }
    }
}
