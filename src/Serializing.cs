/*
 * Saves objects and lists as XML with XmlSerializer and reads them back. Path helpers add a
 * default .xml extension, or anchor a bare name at the application base directory or App_Data.
 * Writers differ in error reporting: some return the exception message, empty on success, and
 * others only log it. Readers differ too: GetInstance returns a SerRes with the error text, while
 * GetDeserInstanceFilePath and its wrappers return default(T) for a missing file and a fresh
 * instance for unreadable XML.
 */
using refSql.AppDataCls;
using refSql.FileCls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Web.Hosting;
using System.Xml.Serialization;
using System.Diagnostics;

namespace refSql {
	public class Serializing {

		/// <summary>
		/// A value, a list too, is serialized as its own type, so GetInstance of that type reads
		/// it back. Returns an error message, or an empty string on success.
		/// </summary>
		public static string Save<T>(T t, string path) {
			return SaveInstance<T>(path, t);
		}

        /// <summary>
        /// Errors are logged with the path and never reach the caller; an existing file is
        /// overwritten.
        /// </summary>
        public static void SerList<T>(List<T> list, string path) {
            ValidatePath(ref path);
            var serializer = new XmlSerializer(typeof(List<T>));
            try {
                using(var writer = new StreamWriter(path)) {
                    serializer.Serialize(writer, list);
                }

            } catch(Exception e1) {
                LogException.AddLog(e1.Message, () => path, new StackFrame());
            }
        }

        /// <summary>
        /// Adds .xml only when the path has no extension, e.g. "users" becomes "users.xml" while
        /// "users.txt" stays as is.
        /// </summary>
        static void ValidatePath(ref string path) {
            string ext = Path.GetExtension(path);
            if(string.IsNullOrEmpty(ext)) path = path + ".xml";
        }

        /// <summary>
        /// Writes only when the file already exists, so it never creates one. The extension is
        /// added before the existence check, so "users" checks for users.xml.
        /// </summary>
        public static void SerListMod<T>(List<T> list, string path) {
            ValidatePath(ref path);
			if(!File.Exists(path))
                return;
			
            SerList<T>(list, path);
        }

		/// <summary>
		/// Creates a missing parent folder first. The path gets no default extension, and failures
		/// are returned, not logged.
		/// </summary>
		public static string SaveInstance<T>(string path, T t) {
			try {
				string parent = path.GetParent();
				if(parent.DirectoryExistsFalse()) parent.CreateDirectory();

				var serializer = new XmlSerializer(typeof(T));
				using(var writer = new StreamWriter(path)) {
					serializer.Serialize(writer, t);
				}
			} catch(Exception e1) { return e1.Message; }
			return "";
		}

		/// <summary>
		/// A bare name without a path separator is resolved against the application base directory;
		/// any path containing one is used as given.
		/// </summary>
		public static string SerInstanceFileName<T>(T t, string fileName) {
            ValidatePath(ref fileName);
            string path = fileName;
            // e.g. "cfg" becomes cfg.xml appended to the base directory text, while a name
            // containing a separator keeps its given form.
            if(!fileName.Contains(Path.DirectorySeparatorChar.ToString()))
                path = AppDomain.CurrentDomain.BaseDirectory + fileName;

			var serializer = new XmlSerializer(typeof(T));
			try {
				using(var writer = new StreamWriter(path)) {
					serializer.Serialize(writer, t);
				}
			} catch(Exception e1) { LogException.AddLog(e1.Message, new StackFrame()); return e1.Message; }
			return "";
		}
		/// <summary>
		/// Failures are only logged, so the caller cannot tell whether the write happened.
		/// </summary>
		public static void SerInstanceFilePath<T>(T t, string pathFile) {
			var serializer = new XmlSerializer(typeof(T));
			try {
				string folderName = FileDirPath.GetParent(pathFile);
				if(!Directory.Exists(folderName)) Directory.CreateDirectory(folderName);
				using(var writer = new StreamWriter(pathFile)) {
					serializer.Serialize(writer, t);
				}
			} catch(Exception e1) { LogException.AddLog(e1.Message, new StackFrame()); }
		}


		/// <summary>
		/// Failures are both logged and returned.
		/// </summary>
		public static string SaveList<T>(string path, List<T> list) {
			try {
				var serializer = new XmlSerializer(typeof(List<T>));

				string parent = FileDirPath.GetParent(path);
				parent.CreateDirectory();

				using(var writer = new StreamWriter(path)) {
					serializer.Serialize(writer, list);
				}
			} catch(Exception e1) { LogException.AddLog(e1.Message, new StackFrame()); return e1.Message; }
			return "";
		}

		/// <summary>
		/// Unlike SerInstanceFileName, the name is always appended to the base directory, even when
		/// it contains a folder.
		/// </summary>
		public static void SerListFileName<T>(List<T> list, string fileName) {
			ValidatePath(ref fileName);
			string path = AppDomain.CurrentDomain.BaseDirectory + fileName;
			var serializer = new XmlSerializer(typeof(List<T>));
			try {
				using(var writer = new StreamWriter(path)) {
					serializer.Serialize(writer, list);
				}
			} catch(Exception e1) { LogException.AddLog(e1.Message, new StackFrame()); }
		}

		public static T GetDeserInstanceWcf<T>(string fileName) {
			// Outside a hosted web application ApplicationPhysicalPath is null, so the path
			// becomes a relative App_Data path and GetFullPath resolves it against the current
			// directory.
			string appPath = HostingEnvironment.ApplicationPhysicalPath ?? "";
			string pathFile = Path.Combine(appPath, "App_Data", fileName);

			T fileUploadSettings = GetDeserInstanceFileName<T>(pathFile);
			// For a reference type, null here means the file was missing; unreadable XML yields a
			// new instance instead and so is not logged here.
			if(fileUploadSettings == null) {
				string pathFileFull = System.IO.Path.GetFullPath(pathFile);
				LogException.AddLog("fileUploadSettings == null || FileNotFound!!! : " + pathFileFull, new StackFrame());
			}
			return fileUploadSettings;
		}

		public static T GetDeserInstanceFileNameAppData<T>(string fileName) {
			string pathFile = AppData.GetAppData(fileName).PathFile;
			T t = GetDeserInstanceFileName<T>(pathFile);
			return t;
		}

		public static T GetDeserInstanceFileName<T>(string fileName) {
			// A relative name is resolved against the process's current directory.
			string pathFile = System.IO.Path.GetFullPath(fileName);
			T t = GetDeserInstanceFilePath<T>(pathFile);
			return t;
		}

        /// <summary>
        /// Ti stays default on any failure. Err is empty on success and otherwise carries the
        /// reason with the path.
        /// </summary>
        public static SerRes<T> GetInstance<T>(string path) {
            if(path.IsNullOrEmpty()) return new SerRes<T> { Err = "path.IsNullOrEmpty()" };
            if(path.FileDoesntExist()) return new SerRes<T> { Err = "File Doesn't Exist : "+path };

            var res = new SerRes<T>();

            try {
				using(Stream reader = new FileStream(path, FileMode.Open, FileAccess.Read)) {
					var serializer = new XmlSerializer(typeof(T));
					T obj = (T)serializer.Deserialize(reader);
					res.Ti = obj;
				}
			} catch(Exception e1) {
                res.Err = e1.Message + " : " + path;
            }
            return res;
        }

        public static T GetDeserInstanceFilePath<T>(string path) {
			// A missing file gives default(T), which is null for reference types.
			if(!File.Exists(path)) return default(T);

			// The fallback instance is built before reading, so T needs a public parameterless
			// constructor even when the file parses. On a parse error the caller gets this empty
			// object and cannot tell it from real data.
			T ret, nullReturn = (T)Activator.CreateInstance(typeof(T));
			using(Stream reader = new FileStream(path, FileMode.Open, FileAccess.Read)) {
				try {
					var serializer = new XmlSerializer(typeof(T));
					ret = (T)serializer.Deserialize(reader);
				} catch(Exception e1) {
					LogException.AddLog(e1.Message, () => path, new StackFrame());
					return nullReturn;
				}
			}
			return ret;
        }

	}

    /// <summary>
    /// Err starts empty, so an empty Err means success.
    /// </summary>
    public class SerRes<T> {
        public string Err { get; set; }
        public T Ti { get; set; }
        public SerRes() {
            Err = "";
        }
    }
}
