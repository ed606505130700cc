/*
 * Resolves a file path inside the running application's App_Data folder. It sets Err to
 * "FileDoesntExist" when that file is missing. The base folder is the web host's physical path or,
 * outside a web host, the folder of the entry executable.
 */
namespace refSql.AppDataCls
{
    public class AppData
    {
        private string _Err;
        private string _PathFile;

        public string Err
        {
            get { return _Err; }
            set { _Err = value; }
        }

        public string PathFile
        {
            get { return _PathFile; }
            set { _PathFile = value; }
        }

        public static AppData GetAppData(string pathFile1, string pathFile2)
        {
            return GetAppData(pathFile1 + System.IO.Path.DirectorySeparatorChar + pathFile2);
        }

        public static AppData GetAppData(string pathFile)
        {
            var appData = new AppData();
            appData.Err = "";
            string appPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath ?? "";

            // Outside a web host the hosting path is null and becomes empty here, so the entry
            // assembly's location is used to find the base folder.
            if (appPath.IsNullOrEmpty())
            {
                string pathEntry = System.Reflection.Assembly.GetEntryAssembly().Location;
                appPath = FileCls.FileDirPath.GetParent(pathEntry);
            }

            appData.PathFile = System.IO.Path.Combine(appPath, "App_Data", pathFile);
            if (ExtMet.FileDoesntExist(appData.PathFile)) appData.Err = "FileDoesntExist";
            return appData;
        }
    }
}
