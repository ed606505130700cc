/*
 * Copies file data in blocks, from a local stream or from byte arrays passed in one call at a
 * time, and reports progress through public fields and the UpdateState event. The instance Copy
 * methods set Buffer, CurrentBlockSize, IternNo and PathFileTo before calling SaveByte. SaveByte
 * opens the target on block zero and writes every later block to that same stream. Break raises a
 * flag that the streaming Copy checks after each block. CopyFromTo copies a whole file and returns
 * an error text, empty on success. GetBlockData reads one numbered block for a BlockRequest, and
 * the reply is a BlockData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace refSql.FileCls
{
    public class FileCopyPart
    {
        /// <summary>
        /// Set by Break and checked only by the streaming Copy after a block is written; nothing
        /// resets it, so after one Break every later streaming copy on this instance stops after
        /// its first block.
        /// </summary>
        private bool _cancelFlag;
        /// <summary>
        /// Block size in megabytes for the streaming Copy and GetBlockData; a block reader and its
        /// caller must agree on it, because block numbers are turned into byte offsets with it.
        /// </summary>
        public static int BufferFactor = 10;

        public event EventHandler UpdateState;
        public string PCent = "";
        public string FileSizeMb = "";
        public string FileSizeCopiedMb = "";
        /// <summary>
        /// Target stream that SaveByte opens on block zero and the Copy methods close.
        /// </summary>
        public FileStream Fs;
        public byte[] Buffer;
        public int PerCentInt = 0;
        public string ProgresDescription { get { return PCent + " (" + FileSizeCopiedMb + " of total " + FileSizeMb + ")"; }}
        /// <summary>
        /// Block counter: -1 before any block, 0 for the first block, which is the one that makes
        /// SaveByte create the target file.
        /// </summary>
        public int IternNo = -1;
        public int CurrentBlockSize;
        public List<string> ListErrors = new List<string>();
        /// <summary>
        /// Milliseconds CopyFromTo sleeps after each block it writes.
        /// </summary>
        public static int SleepCopy = 1;
        public string PathFileTo { get; set; }



        /// <summary>
        /// Being virtual, it can be overridden to send blocks elsewhere. On block zero it creates
        /// the target with FileMode.CreateNew, which throws if the file already exists; later
        /// blocks rely on the Fs opened then.
        /// </summary>
        public virtual void SaveByte()
        {
            if (this.IternNo == 0)
                this.Fs = new FileStream(PathFileTo, FileMode.CreateNew, FileAccess.Write);
            this.Fs.Write(this.Buffer, 0, this.CurrentBlockSize);
        }



        public void Break()
        {
            this._cancelFlag = true;
        }

        /// <summary>
        /// Writes one whole byte array as a new file in a single block, creating the parent folder
        /// first; the target file must not exist yet.
        /// </summary>
        public void Copy(byte[] thumbnail, string destFilePath, bool isFileMod)
        {
            var dirExists = Directory.Exists(destFilePath);
            string directoryName = Path.GetDirectoryName(destFilePath);
            if(!dirExists)  if (directoryName != null) Directory.CreateDirectory(directoryName);
            CurrentBlockSize = thumbnail.Length;
            Buffer = thumbnail;
            PathFileTo = destFilePath;
            IternNo = 0;
            SaveByte();
            if (Fs != null)
                Fs.Close();

           
        }

        /// <summary>
        /// Returns an empty string on success and an error text otherwise; the checks run in order
        /// and the first one that fails supplies the message. A fileLength of zero makes the length
        /// be read from the source.
        /// </summary>
        public static string CopyFromTo(string pathFileFrom,string pathFileTo, bool isOverWrite, long fileLength)
        {
            if(pathFileTo.IsNullOrEmpty()) return "PathFileTo is null or empty";
            if(pathFileFrom.FileDoesntExist()) return "File Doesn't exist";
            if(pathFileFrom.IsEqualIgnoreCase(pathFileTo)) return "Paths from and to are the same";


            try
            {
                // With isOverWrite an existing target is deleted first; without it, the check
                // below returns an error instead of overwriting.
                if (File.Exists(pathFileTo) && isOverWrite) File.Delete(pathFileTo);
            }
            catch (Exception e)
            {
                LogException.AddLog(e.Message, new StackFrame());
                return e.Message;
            }

            if(pathFileTo.FileExists())return "PathFileTo already exists";
           

            var directoryTo = pathFileTo.GetParent();
            directoryTo.CreateDirectory();

            if(directoryTo.DirectoryExistsFalse()) return "Cannot create  directoryTo : " + directoryTo;
            
            if(fileLength==0)fileLength = new FileInfo(pathFileFrom).Length;



            var bufferSize = 10 * 1024 * 1024;


            try
            {
                // Files under 10 MB go through File.Copy in one call. Example: a 4 MB file returns
                // here, while a 25 MB file is streamed below in blocks of 10, 10 and 5 MB.
                if (fileLength < bufferSize)
                {
                    File.Copy(pathFileFrom, pathFileTo, true);
                    return "";
                }
            }
            catch (Exception e)
            {
                LogException.AddLog(e.Message, new StackFrame());
                return e.Message;
            }

            var buffer = new byte[bufferSize];
            try
            {
                using (FileStream fsFrom = new FileStream(pathFileFrom, FileMode.Open, FileAccess.Read))
                {
                    int bytesRead = 0;



                    // CreateNew fits here because the target was checked to be absent just above.
                    FileStream fs = new FileStream(pathFileTo, FileMode.CreateNew, FileAccess.Write);
                    using (fs)
                    while ((bytesRead = fsFrom.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, bytesRead);

                        // The pause after every block slows the copy by SleepCopy milliseconds per
                        // 10 MB.
                        Thread.Sleep(SleepCopy);
                    }

                    if (fs != null) fs.Close();
                 }
            }
            catch (Exception e)
            {
                LogException.AddLog(e.Message, new StackFrame());
                return e.Message;
            }



            return "";
        }

        /// <summary>
        /// Streams one file into a folder under the same file name, updating the progress fields
        /// and raising UpdateState after every block. With isFileMod an existing target is deleted
        /// and the folder is created. Without it, SaveByte's CreateNew throws if the target exists.
        /// Errors while opening, reading or writing propagate to the caller; only the delete step
        /// is caught into ListErrors.
        /// </summary>
        public void Copy(string pathFileFrom, string pathFolderTo, bool isFileMod)
        {

            var fileName = Path.GetFileName(pathFileFrom);
            var pathFile = pathFolderTo + Path.DirectorySeparatorChar + fileName;



            try
            {
                if (File.Exists(pathFile)) if (isFileMod) File.Delete(pathFile);
            }
            catch (Exception e)
            {
                ListErrors.Add(e.Message);
                LogException.AddLog(e.Message, new StackFrame());
            }

            if (!Directory.Exists(pathFile)){ if (isFileMod) Directory.CreateDirectory(pathFolderTo);}

            byte[] buffer = new byte[BufferFactor*1024*1024];
            // Each copy starts again at the first block, so SaveByte opens its own target.
            IternNo = -1;

            using (FileStream fsFrom = new FileStream(pathFileFrom, FileMode.Open, FileAccess.Read))
            {
                var fileLength = fsFrom.Length;
                FileSizeMb =   Units.GetFileSize(fileLength);
                // An empty source has no block, so its empty copy is made here.
                if (fileLength == 0) new FileStream(pathFile, FileMode.CreateNew, FileAccess.Write).Close();

                long countBytes = 0;
                // Progress example: after 30 MB of a 120 MB file, percent is 25, so PCent becomes "25%".
                while ((CurrentBlockSize = fsFrom.Read(buffer, 0, buffer.Length)) > 0 )
                {
                    countBytes += CurrentBlockSize;
                    FileSizeCopiedMb =Units.GetFileSize(countBytes) ;
                    var percent = countBytes * 100d / fileLength;
                    // Convert.ToInt32 rounds, so a copied share of 24.6 percent shows as 25.
                    PCent = Convert.ToInt32(percent) + "%";
                    PerCentInt =Convert.ToInt32(percent);

                    IternNo++;
                    // The same array is reused for every block, and only its first
                    // CurrentBlockSize bytes are written.
                    Buffer = buffer;
                    PathFileTo = pathFolderTo + Path.DirectorySeparatorChar + fileName;
                    SaveByte();
                    
                    // Handlers get a null sender and null args and read this instance's public
                    // fields for progress.
                    if(UpdateState!=null) UpdateState(null, null);

                    
                    if (_cancelFlag)
                    {
                        // On cancel the target keeps the blocks written so far.
                        if (Fs != null) Fs.Close();
                        break;
                    }
                   
                   



                    Thread.Sleep(1);
                }

               if (Fs != null) Fs.Close();

               
            }
            
        }

        /// <summary>
        /// Reads block number IternNo, of BufferFactor megabytes, counted from the start of the
        /// file. Errors come back in Err instead of as exceptions. Example: with BufferFactor 10
        /// and IternNo 2, reading starts at byte 20971520.
        /// </summary>
        public static BlockData GetBlockData(BlockRequest blockRequest)
        {
            var iternNo=blockRequest.IternNo;
            var pathFile=blockRequest.PathFile;

           
            byte[] buffer = new byte[BufferFactor * 1024 * 1024];
            var response = new BlockData();

            try
            {
                using (FileStream fsFrom = new FileStream(pathFile, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(fsFrom))
                    {
                        // Taken as long, so blocks past 2 GB start at the right offset.
                        var startIndex = (long)iternNo * buffer.Length;
                        reader.BaseStream.Seek(startIndex, SeekOrigin.Begin);
                        // The last block may be shorter and BufferFile is always the full-size
                        // array, so callers must use CurrentBlockSize.
                        var bytesRead = reader.Read(buffer, 0, buffer.Length);
                        response.CurrentBlockSize = bytesRead;
                        response.BufferFile = buffer;
                        var fileSize = fsFrom.Length;
                        // Example: for a 25 MB file, block 1 gives 20 MB / 25 MB = 80 and block 2
                        // gives 25 / 25 = 100.
                        response.PerCentInt = Convert.ToInt32((double)(startIndex + bytesRead) / fileSize * 100);

                        // Dates are filled in only when the rounded percent reaches 100.
                        if (response.PerCentInt == 100)
                        {
                            response.DateCreated = File.GetCreationTime(pathFile);
                            response.DateModified = File.GetLastWriteTime(pathFile);
                        }
                       

                        return response;
                    }
                }
            }
            catch (Exception e)
            {
                response.Err = e.Message;
                return response;
            }
        }


    }


    /// <summary>
    /// Names one block to fetch: the source path and the zero-based block number that GetBlockData
    /// turns into an offset.
    /// </summary>
    public class BlockRequest
    {
        public string PathFile { get; set; }
        public int IternNo = 0;
        public string ModuleName { get; set; }
        public Guid GuidZip { get; set; }
        
    }

    /// <summary>
    /// Reply to a block request; GetBlockData fills only the block bytes and size, percent, dates
    /// and Err.
    /// </summary>
    public class BlockData : BlockRequest
    {
        public byte[] BufferFile;
        public int PerCentInt;
        public int CurrentBlockSize;
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public string PathFolderFrom { get; set; }
        public string Err { get; set; }
        public Guid IdGuid { get; set; }

        public string DevName { get; set; }
    }
}
