/*
 * The answers of the file transfer (IDs 150-155, 161, 162), sent as JSON bodies.
 */
using System;
using System.Collections.Generic;
using Fernwartung_Client.filetransfer;

namespace FileTransferCommands.response
{
    public class GetDriveListResponse
    {
        public GetDriveListResponse(List<Drive> drives)
        {
            Drives = drives;
        }

        public List<Drive> Drives { get; set; }
    }

    public class DirectoryItem
    {
        public string Name { get; set; }
    }

    public class GetDirectoryStructureResponse
    {
        public string Path { get; set; }
        public List<DirectoryItem> Directories { get; set; } = new List<DirectoryItem>();
    }

    public class ContentItem
    {
        public bool IsDirectory { get; set; }
        public string Name { get; set; }
        public long Length { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// The folders come first, then the files.
    /// </summary>
    public class GetDirectoryContentResponse
    {
        public string Path { get; set; }
        public List<ContentItem> Items { get; set; } = new List<ContentItem>();
    }

    public class CreateFolderResponse
    {
        public string ID { get; set; }
        public string Path { get; set; }
        public bool Success { get; set; }
    }

    public class DeleteFileOrFolderResponse
    {
        public string ID { get; set; }
        public string Path { get; set; }
        public bool Success { get; set; }
        public bool IsFolder { get; set; }
    }

    public class RenameFileOrFolderResponse
    {
        public string ID { get; set; }
        public string PathFrom { get; set; }
        public string PathTo { get; set; }
        public bool Success { get; set; }
        public bool IsFolder { get; set; }
    }

    public class FileUploadInitResponse
    {
        public string ID { get; set; }
        public string Path { get; set; }
        public bool Success { get; set; }
    }

    public class FileUploadResponse
    {
        public string ID { get; set; }
        public string Path { get; set; }
        public bool Success { get; set; }
    }
}
