/*
 * Writes lists of objects, or a 2D string array, to CSV files, and lists to XML through
 * Serializing. Export methods share instance state: FileNameOut and PathFolder give the output
 * path, _separatorList the column separator, and the Is* flags control encoding, header row and
 * date format. Each CSV export deletes any old output, makes sure the folder exists, creates an
 * empty file and then writes the whole text through SaveToFile. A row comes from GetLine, which
 * reads public properties by reflection, so the header and the value rows share one column order.
 * Write failures are not thrown but collected in ListError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace refSql
{
    public class FileExport
    {
        public void ExportToXml<T>(List<T> list)
        {
            // The path is built by plain concatenation, so PathFolder must end with a directory
            // separator.
            FileNameOut = Path.GetFileNameWithoutExtension(FileNameOut);
            string pathFile = PathFolder + FileNameOut + ".xml";
            if (File.Exists(pathFile)) File.Delete(pathFile);
            Serializing.SerList(list, pathFile);
        }
        public void ExportToCsvOpen<T>(List<T> list)
        {
            // Overwrites the name and folder set by the caller, so any earlier settings are
            // ignored here.
            FileNameOut = Units.GetDataTime() + "_Export";
            PathFolder = @"c:\temp\ExportCsv\";
            SetSeparatorSys();//if "." => "," 
            ExportToCsv(list); //create file 

            // Hands the written CSV path to Explorer once the file is complete.
            System.Diagnostics.Process.Start("Explorer.exe", GetFilePathOutCsv());
        }

        private void SetSeparatorSys()
        {
            // Uses the current culture's list separator, e.g. "," under en-US, ";" under many
            // European cultures.
            _separatorList = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;//"," //"."
        }

        /// <summary>
        /// WCF:get list of list<T>  ,first row =>properie , next rows values
        /// </summary>
        /// <typeparam name="T">Enies type</typeparam>
        /// <param name="list">list<T></param>
        /// <param name="separatorList">"," or ";" default: ","  ,can be "."</param>
        public void ExportToCsvWcf<T>(List<T> list, string separatorList = "")
        {
            // Quote characters are removed first, so "','" becomes ",".
            separatorList = separatorList.Replace("'", "");
            // Trace: "" or ";" takes the system separator, "," switches to ";", and "." leaves the
            // current separator unchanged.
            if (separatorList != "." && separatorList != ",") { SetSeparatorSys(); }
            if (separatorList == "," ) _separatorList=";"; 

            // The folder is resolved inside the hosting web application's App_Data, so this needs
            // to run under ASP.NET hosting.
            string folder = System.Web.Hosting.HostingEnvironment.MapPath("~/App_Data") + "\\export";
            ExportToCsv(list, folder);
        }


        /// <summary>
        /// Takes only the top-level files of the folder, reads each one fully into memory, and
        /// writes one row per file with its path and content.
        /// </summary>
        public static void ExportToCsvFileContentOpen(string pathFolder)
        {
            List<string> list = Directory.GetFiles(pathFolder).ToList();
            List<FileContent> listContent = new List<FileContent>();
            foreach (var path in list)
            {
                FileContent row = new FileContent();
                row.FilePath = path;
                row.Content = File.ReadAllText(path);
                listContent.Add(row);
            }

            FileExport fileExport = new FileExport();
            fileExport.ExportToCsvOpen<FileContent>(listContent);
        }

        public void ExportToCsv(String[,] arrStr, string pathFolder, string fileName, string decimalSeparator)
        {
            PathFolder = pathFolder;
            if (string.IsNullOrEmpty(PathFolder)) PathFolder = "C:\\temp";
            FileNameOut = Units.GetDataTime() + "_Export"; //default name test  
            if (!string.IsNullOrEmpty(fileName))
            {
                string ext = Path.GetExtension(fileName);
                // Removes a .csv extension so GetFileNameOuttWithExt adds it back once:
                // "report.csv" ends as "report.csv", "data.txt" stays, and "x.dat" becomes
                // "x.dat.csv".
                if (ext?.ToLower() == ".csv") fileName = Path.GetFileNameWithoutExtension(fileName);
                FileNameOut = fileName;
            }

            PathFileOutTest = Path.Combine(PathFolder, GetFileNameOuttWithExt());

            string pathFile = Path.Combine(PathFolder, GetFileNameOuttWithExt());
            PathFileOutTest = pathFile;
            //if output file exists  delete it 
            if (File.Exists(pathFile)) File.Delete(pathFile);

            //Create if folder not exists 
            bool isOk = FileMod.CreateFolderIfNotExists(PathFolder);
            if (!isOk) return;//might check first in  METHOD GUI

           // SaveToFile opens with FileMode.Open, which needs an existing file, so an empty one is
           // created and closed first.
           FileStream fs = File.Create(pathFile);
            fs.Close();

            // The decimalSeparator argument is used as the column separator; an empty value falls
            // back to the culture's list separator.
            if (string.IsNullOrEmpty(decimalSeparator))
            {
                SetSeparatorSys();
            }
            else
            {
                _separatorList = decimalSeparator; //set
            }
            StringBuilder builder = new StringBuilder();
            // GetUpperBound is inclusive, hence the <= bounds; null cells concatenate as empty
            // text.
            for (int i = 0; i <= arrStr.GetUpperBound(0); i++)
            {
                string lineRow = "";
                for (int j = 0; j <= arrStr.GetUpperBound(1); j++)
                {
                    string comma = j == 0 ? "" : _separatorList;
                    lineRow = lineRow + comma + arrStr[i, j];
                }
                builder.Append(lineRow).AppendLine();
            }
            SaveToFile(builder, pathFile);
        }
        /// <summary>
        /// Create a  .csv file given a list<T>
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        /// <param name="list">List to exports</param>
        /// <param name="pathFolder">Folder to store </param>
        public void ExportToCsv<T>(List<T> list, string pathFolder)
        {
            PathFolder = pathFolder;
            // Four characters of a new Guid make the name differ between exports that get the same
            // timestamp text.
            string s = Guid.NewGuid().ToString().Substring(0, 4);
            FileNameOut = Units.GetDataTime() + "_" + s + "_Export"; //default name test
            ExportToCsv(list);
        }

        /// <summary>
        /// Only a .txt extension is kept; any other name gets ".csv" appended.
        /// </summary>
        public string GetFileNameOuttWithExt()
        {
            string ext = Path.GetExtension(FileNameOut);
            if (ext?.ToLower() == ".txt") return FileNameOut;
            return FileNameOut + ".csv";
        }

        public string GetFilePathOutCsv()
        {
            // Changes the FileNameOut field itself, so "out.txt" becomes "out" and the final path
            // ends in "out.csv".
            FileNameOut = Path.GetFileNameWithoutExtension(FileNameOut);
            string pathFile = Path.Combine(PathFolder, GetFileNameOuttWithExt());
            return pathFile;
        }


        public void ExportToCsv<T>(List<T> list)
        {
            string pathFile = GetFilePathOutCsv();

            //delete file if exists
            if (File.Exists(pathFile)) File.Delete(pathFile);

            //Create if folder not exists 
            bool isOk = FileMod.CreateFolderIfNotExists(PathFolder);
            if (!isOk) return;//might check first in  METHOD GUI

            FileStream fs = File.Create(pathFile);
            fs.Close();


            //variables:             
            string lineRow = GetLine(list.FirstOrDefault(), true); //1 row
            StringBuilder builder = new StringBuilder();

            //First row=>properties
            if (!IsFirstRowDisabled) builder.Append(lineRow).AppendLine();

            //row values only
            foreach (T type in list)
            {
                // Each item is one row, with values in the same property order as the header.
                lineRow = GetLine(type);
                builder.Append(lineRow).AppendLine();
            }
            SaveToFile(builder, pathFile);
        }

        /// <summary>
        /// The file was just created empty, so writing from its start leaves no old bytes.
        /// Encoding.UTF8 writes a byte order mark; Encoding.Default uses the system code page.
        /// </summary>
        private void SaveToFile(StringBuilder builder, string filePathOut)
        {
            try
            {
                if (!IsUtf8)
                {
                    using (StreamWriter writer = new StreamWriter(new FileStream(filePathOut, FileMode.Open, FileAccess.ReadWrite), Encoding.Default))
                        { writer.Write(builder); }
                }
                else
                {
                    using (StreamWriter writer = new StreamWriter(new FileStream(filePathOut, FileMode.Open, FileAccess.ReadWrite), Encoding.UTF8))
                        { writer.Write(builder); }                    
                }
            }
            catch (Exception ex)
            {
                // Errors are recorded for the caller to inspect instead of being rethrown.
                ListError.Add(ex.Message);
            }
        }
        private string GetLine<T>(T t, bool isPropMode = false)
        {
            if (t == null)
            {
                // For a null item, a non-string T needs a public parameterless constructor for
                // Activator.CreateInstance.
                t = typeof(T) == typeof(string) ? (T)(object)"" : Activator.CreateInstance<T>();
            }

            List<string> listStr = new List<string>();
            List<string> listStrName = new List<string>();

            if (typeof(T) == typeof(string))
            {
                var s = t as string;
                StringMod.NormalizeCsv(ref s);
                listStr.Add(s);
            }
            else
            {
                List<PropertyInfo> properties = typeof(T).GetProperties().ToList();
                foreach (PropertyInfo prop in properties)
                {
                    // Byte array properties are skipped for both header and values, which keeps
                    // columns aligned.
                    if (prop.PropertyType==typeof(byte[])) continue;
                    string name = prop.Name;
                    object val = prop.GetValue(t, null);

                    string strRow = "";
                    if (prop.PropertyType == typeof(string))
                    {
                        strRow = (string)val;
                    }


                    if (prop.PropertyType == typeof(int)) //INT
                    {
                        int ss = (int)val;
                        strRow = ss.ToString();
                    }

                    if (prop.PropertyType == typeof(int?))  //NULL-INT
                    {
                        int? ss = (int?)val;
                        // A null int? formats as an empty string.
                        strRow = ss.ToString();
                    }

                    if (prop.PropertyType == typeof(decimal?)) //NULL-DECIMAL
                    {
                        decimal? ss = (decimal?)val;
                        strRow = ss.ToString();
                    }

                    if (prop.PropertyType == typeof(bool)) //BOOL
                    {
                        bool ss = (bool)val;
                        strRow = ss.ToString();
                    }


                    if (prop.PropertyType == typeof(Guid)) //GUID
                    {
                        Guid ss = (Guid)val; 
                        strRow =   ss.ToString() ;
                    }               

                    if (prop.PropertyType == typeof(decimal)) //DECIMAL
                    {
                        decimal ss = (decimal)val;
                        strRow = ss.ToString();
                    }

                    if (prop.PropertyType == typeof(Uri)) //URI
                    {
                        Uri ss = (Uri)val;
                        strRow = ss?.ToString();
                    }

                    if (prop.PropertyType == typeof(DateTime))
                    {
                        DateTime ss = (DateTime)val;
                        // IsDateTimeShort wins when both date flags are set.
                        if (IsDateTimeShort)
                        {
                            strRow = ss.ToShortDateString();
                        }
                        else if (IsDateLong)
                        {
                            strRow = ss.ToString("yyyyMMdd");
                        }
                        else
                        {
                            strRow = ss.ToString(); // format
                        }
                    }

                    // A null string or a null Uri ends as an empty field.
                    if (strRow == null) { strRow = ""; }
                    // Types not matched above, such as long, double or enums, fall back to
                    // ToString here.
                    if (strRow == "" && val != null) { strRow = val.ToString(); }
                    StringMod.NormalizeCsv(ref strRow);
                    listStr.Add(strRow);
                    if(isPropMode) listStrName.Add(name); //change 2018 OK
                }
            }
            List<string> listOut = listStr;
            // In header mode only the names are joined and the values are discarded.
            if (isPropMode) listOut = listStrName; //change 2018 OK
            return String.Join(_separatorList, listOut);
        }

        /// <summary>
        /// May carry an extension; GetFilePathOutCsv strips it before building the path.
        /// </summary>
        public string FileNameOut = "FileExportOut";
        public string PathFolder = AppDomain.CurrentDomain.BaseDirectory;
        public List<string> ListError = new List<string>();
        /// <summary>
        /// Set only by the 2D array export, to the full path it writes.
        /// </summary>
        public string PathFileOutTest = "";

        /// <summary>
        /// Convert String with UTF8 Encoding
        /// </summary>
        public bool IsUtf8 = false;

        /// <summary>
        /// To disable the first row
        /// </summary>
        public bool IsFirstRowDisabled = false;

        /// <summary>
        /// Use "yyyyMMdd" Format  for the date format 
        /// </summary>
        public bool IsDateLong = false;

        public bool IsDateTimeShort = false;


        /// <summary>
        /// Stays on the instance, so a separator chosen by one export carries over to later calls.
        /// </summary>
        private string _separatorList = ",";

    }

    /// <summary>
    /// From a File move to Content  a File
    /// </summary>
    public class FileContent
    {
        /// <summary>
        /// Filled with the full file path by ExportToCsvFileContentOpen.
        /// </summary>
        public string FilePath { get; set; }
        public string Content { get; set; }
    }
}
