using System;
using System.IO;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFFileHandler interface for all instruments derived from VFAgBase with function FILEHANDLER.
    /// </summary>
    public interface IVFFileHandler
    {
        #region Function declarations

        /// <summary>Get the entries of the directory</summary>
        DirectoryParameter GetDirectoryContent(string path);

        /// <summary>Gets the default directory</summary>
        string GetDefaultDirectory();

        /// <summary>Creates a directory</summary>
        void CreateDirectory(string path);

        /// <summary>Sets the default directory</summary>
        void SetDefaultDirectory(string path);
       
        /// <summary>Copies a file from one directory to another</summary>
        /// <param name="source"> Source path (directory and  file name)</param>
        /// <param name="destination">Destination path (directory and  file name)</param>
        /// <param name="enableOverride">override destination if exists</param>
        void CopyFile(string source, string destination, bool enableOverride);

        /// <summary>Moves a file from one directory to another</summary>
        /// <param name="source"> Source path (directory and  file name)</param>
        /// <param name="destination">Destination path (directory and  file name)</param>
        /// <param name="enableOverride">override destination if exists</param>
        void MoveFile(string source, string destination, bool enableOverride);

        /// <summary>Deletes the file</summary>
        void DeleteFile(string filename);

        /// <summary>Creates a file with the given content</summary>
        void CreateFile(string filename, string content);

        /// <summary>Creates a file with the given content in stream format.
        /// This api will be used by internal service to process the upload request which contains the file in stream format</summary>
        void CreateFile(String filename, Stream stream);

        /// <summary>Gets the content of the file</summary>
        void GetFileContent(string filename, out string content);

        /// <summary>Gets the content in stream format.
        /// This api will be used by internal service to process the file download request </summary>
        void GetFileContent(String filename, Stream stream);

        /// <summary>Deletes the directory and its contents</summary>
        void DeleteDirectory(string path);

        /// <summary>Lets the driver check the file</summary>
        bool CheckFileExists(string filename);
        #endregion
    }
}
