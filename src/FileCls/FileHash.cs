using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace refSql.FileCls
{
    public class FileHash
    {
        /// <summary>
        /// Get Hash= Ticks+FileLength
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>The File Hash in the form of (ticks+FileLength) </returns>
        public static string GetFileHashTick(string path)
        {
            FileInfoExt res = FileExt.GetFileInfoExt(path);
            // A non-empty error from the file info lookup gives an empty hash instead of an
            // exception.
            if (ExtMet.IsNullOrEmptyFalse(res.Err)) return "";

            // The hash covers only the modification ticks and the length, so a change that keeps
            // both leaves the result the same. Example: ticks 636000000000000000 and length 42
            // hash the text "63600000000000000042".
            string text = res.Ticks + res.FileLength.ToString();
            return GetHashMd5FromInput(text);
        }

        /// <summary>
        /// Get Hash Directory , 
        /// //sample:TestDir.Dir("J:\Example\dir1"); dir1 is input dir
        /// </summary>
        /// <param name="pathDir">Input  Dir Directory Path</param>
        /// <returns>FileHashRes</returns>
        public static FileHashRes GetHashPathDir(string pathDir)
        {
            FileHashRes res = new FileHashRes();

            if (string.IsNullOrEmpty(pathDir))
            {
                res.Err = "string.IsNullOrEmpty(pathDir)";
                return res;
            }

            // Only the lower-cased path text is hashed, not the folder's contents, so "C:\A" and
            // "c:\a" give the same hash.
            string hashName = pathDir.ToLower();
            res.Hash = GetHashMd5FromInput(hashName);
            return res;
        }

        /// <summary>
        /// Get Hash all files in folder 
        /// </summary>
        /// <param name="folderFrom">The Folder Source</param>
        /// <param name="dirTemp">TempDirectory</param>
        /// <returns>Hash all files in folder</returns>
        public static string GetHashDir(string folderFrom, string dirTemp)
        {
            try
            {
                if (!Directory.Exists(folderFrom)) return "";

                // Files are sorted by full path so the combined hash does not depend on the order
                // the file system returns them in.
                List<string> listAll = Directory.GetFiles(folderFrom, "*.*", SearchOption.AllDirectories).OrderBy(x => x).ToList();
                if (listAll.Count() == 0) return "";

                StringBuilder builder = new StringBuilder();
                foreach (string path in listAll)
                {
                    // The relative path is hashed with each file, so renaming or moving a file
                    // inside the tree changes the result even when its bytes stay the same.
                    string pathRelative = path.Replace(folderFrom, "");
                    string hashName = path.GetFileHash(dirTemp);
                    // A single file whose hash can't be read makes the whole folder hash empty, so
                    // an empty result means "unknown", not "no files".
                    if (string.IsNullOrEmpty(hashName)) return "";
                    builder.Append(pathRelative);
                    builder.Append(hashName);
                }
                string textAll = builder.ToString();
                if (!string.IsNullOrEmpty(textAll))
                {
                    return GetHashMd5FromInput(textAll);
                }
            }
            catch (Exception exception)
            {
                LogException.AddLog(exception.Message, new StackFrame());
                return "";
            }
            return "";
        }

        private static string ReadExactly(Stream stream, int offset, int count)
        {
            byte[] buffer = new byte[count];
            // The loop runs until the buffer holds count bytes, and a stream that ends early
            // throws instead of returning a partial hash.
            while (offset < count)
            {
                int bytesRead = stream.Read(buffer, offset, count - offset);
                if (bytesRead == 0)
                    throw new EndOfStreamException();
                offset += bytesRead;
            }
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(buffer);
                string s = GetHashMd5FromByte(hashBytes);
                return s;
            }
        }

        /// <summary>
        /// Get Hash MD5 of File Hash. ,May throw Error if file is "protected" or "Using".
        /// </summary>
        /// <param name="path">The File Path</param>
        /// <param name="dirTemp">Temp Directory for copying to temp ,if do not have access rigths to original file</param>
        /// <param name="isLogDisabled">To Write to the log file if Throws Exception</param>
        /// <returns>MD5 Hash of File</returns>
        public static string GetHashMd5FileHash(string path, string dirTemp, bool isLogDisabled = false)
        {
            try /* Get Hash from the original file*/
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        byte[] hash = md5.ComputeHash(stream);
                        // The result is 32 lowercase hex characters, while GetHashMd5FromByte
                        // gives uppercase, so hashes from these two paths never compare equal as
                        // strings.
                        return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
            }
            catch (Exception exception)
            {

                // With no temp folder there is no fallback, and the failure is logged unless
                // isLogDisabled is set.
                if (ExtMet.IsNullOrEmpty(dirTemp))
                {
                    if (!isLogDisabled) { LogException.AddLog(exception.Message, new StackFrame()); }
                    return "";
                }
                /*try to get from the copy to the temp folder */
                string hash = GetHashTempDir(path, dirTemp);
                return hash;
            }
        }

        /// <summary>
        /// Get Hash MD5 of File Hash , May throw Error if file is "protected" or "Using"
        /// </summary>
        /// <param name="path">File Path</param>
        /// <returns>MD5 Hash of File</returns>
        private static string GetHashFile(string path)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        byte[] hash = md5.ComputeHash(stream);
                        return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
            }
            catch (Exception exception)
            {
               LogException.AddLog(exception.Message, new StackFrame());
                return "";
            }
        }

        /// <summary>
        /// Get Hash MD5 of File Hash ,If file is "protected" or "Using".
        /// </summary>
        /// <param name="pathFile">The File Path</param>
        /// <param name="dirTemp">Temp Directory for copying to temp</param>
        /// <returns>MD5 Hash of File</returns>
        private static string GetHashTempDir(string pathFile, string dirTemp)
        {
            if (ExtMet.IsNullOrEmpty(dirTemp)) return "";
            try
            {
                // A new Guid in the file name keeps calls running at the same time from
                // overwriting each other's temp copy.
                string fileTemp = $"{Guid.NewGuid()}-hash.tmp";
                string pathFileTemp = FileDirPath.Combine(dirTemp, fileTemp);
                string copyResult = ExtMet.FileCopyPathFromTo(pathFile, pathFileTemp, true);
                if (ExtMet.IsNullOrEmptyFalse(copyResult)) { LogException.AddLog(copyResult, new StackFrame()); return ""; }

                string hash = GetHashFile(pathFileTemp);
                // The temp copy is deleted only after hashing, and an exception before this point
                // leaves it on disk.
                pathFileTemp.FileDelete();
                return hash;
            }
            catch (Exception exception)
            {
                string msg = $"{exception.Message} : pathFile :{pathFile}";
                LogException.AddLog(msg, new StackFrame());
                return "";
            }

        }

        /// <summary>
        /// Get Guid from String Input   , the Hash 
        /// </summary>
        /// <param name="input"> string Input</param>
        /// <returns>Guid from the String HashName </returns>
        public static Guid GetGuidFromInput(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(new UTF8Encoding().GetBytes(input));
                string hashRes = BitConverter.ToString(hash);
                hashRes = hashRes.Replace("-", "");

                string guid = "";
                // An MD5 digest is 16 bytes, so the hex string is 32 characters long and splits
                // 8-4-4-4-12 into the Guid layout. The same input always maps to the same Guid.
                if (hashRes.Length == 32)
                {
                    guid = $"{hashRes.Substring(0, 8)}-{hashRes.Substring(8, 4)}-{hashRes.Substring(12, 4)}-{hashRes.Substring(16, 4)}-{hashRes.Substring(20, 12)}";
                }
                return guid.ToGuid();
            }
        }

        /// <summary>
        /// Get Hash MD5 from Input String Name
        /// </summary>
        /// <param name="input">string Input</param>
        /// <returns>MD5 Hash of File</returns>
        public static string GetHashMd5FromInput(string input)
        {
            //Use input string to calculate MD5 hash

            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(new UTF8Encoding().GetBytes(input));
                string hashRes = GetHashMd5FromByte(hash);

                return hashRes;
            }
        }

        private static string GetHashMd5FromByte(byte[] hashBytes)
        {
            //Convert byte array to a string
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // X2 writes two uppercase hex digits per byte, so a 16-byte digest becomes 32
                // characters.
                builder.Append(hashBytes[i].ToString("X2"));
            }
            return builder.ToString();
        }
    }


    public class FileHashRes : refSql.Cl.ErrRes
    {
        public string Hash = "";
    }
}
