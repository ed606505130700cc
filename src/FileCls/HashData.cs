namespace refSql.FileCls
{
    /// <summary>
    /// Data info for File or Dir 
    /// </summary>
  public  class HashData
    {
        public string Path { get; set; } //pathDir Or File
        /// <summary>
        /// Hash Md5 of Data
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// File Lenght  or TotalSize (for Dir)
        /// </summary>
        public long FileLength { get; set; }
        /// <summary>
        ///1=File . 2=Dir
        /// </summary>
        public int TypeHash { get; set; } //1=file .2=dir
        public string Err { get; set; }
        public FileInfoExt FileInfoExt { get; set; }
    }
}
