/*
 * Writes objects as JSON through JavaScriptSerializer and reads them back from text or files; the
 * AppData variants resolve a relative path through AppData first. Errors travel as strings: save
 * methods return a message, readers fill ResJson.Error, and GetStrJson turns any serializer
 * exception into an empty string.
 */
using refSql.AppDataCls;
using System;
using System.Web.Script.Serialization;
using refSql.FileCls;
using System.IO;

namespace refSql {
    public class SerializingJson {

        public static string SaveJsonAppData<T>(T t, string pathRel) {
            var appData = AppData.GetAppData(pathRel);
            return SaveJson<T>(t, appData.PathFile);          
        }

        public static string SaveJson<T>(T t, string path) {
            string str = GetStrJson<T>(t);
            // An empty text here means serialization threw, so nothing is written.
            if(str.IsNullOrEmpty()) return "str.IsNullOrEmpty()";

            return ExtMet.SaveContent(path, str);
        }

        public static ResJson<T> GetJsonFromStr<T>(string json) {
            ResJson<T> res = new ResJson<T>();
            // Error stays null on success, since ResJson does not initialize it.
            if(json.IsNullOrEmpty()) return new ResJson<T> { Error = "json.IsNullOrEmpty()" };

            try {
                var serializer = new JavaScriptSerializer();
                res.JsonT = serializer.Deserialize<T>(json);
            } catch(Exception e1) {
                res.Error = e1.Message;
                return res;
            }
            return res;
        }

        public static ResJson<T> GetJsonTAppData<T>(string pathRel, bool isDsblCheck = false) {
            var appData = AppData.GetAppData(pathRel);
            return GetJsonT<T>(appData.PathFile, isDsblCheck);
        }
        
        public static ResJson<T> GetJsonT<T>(string path, bool isDsblCheck = false) {
            var res = new ResJson<T>();
            // PathConfig is set before any check, so failed results still name the file.
            res.PathConfig = path;
            // With the check disabled, a missing file surfaces as the read exception's message
            // instead.
            if(isDsblCheck == false) {
                res.Error = FileDirPath.GetFileExistErr(path);
                if(!string.IsNullOrEmpty(res.Error)) return res;
            }


            try {
                string json = File.ReadAllText(path);
                var serializer = new JavaScriptSerializer();
                res.JsonT = serializer.Deserialize<T>(json);
            } catch(Exception e1) {
                res.Error = $"{e1.Message} [from: {path}]";
                return res;
            }
            return res;
        }

        public static string GetStrJson<T>(T t) {
            try {
                var serializer = new JavaScriptSerializer();
                return serializer.Serialize(t);
            } catch(Exception) {
                return "";
            }
        }
    }

    /// <summary>
    /// Error is null, not empty, when nothing failed.
    /// </summary>
    public class ResJson<T> {
        public string Error { get; set; }
        public string PathConfig { get; set; }
        public T JsonT { get; set; }
    }
}
