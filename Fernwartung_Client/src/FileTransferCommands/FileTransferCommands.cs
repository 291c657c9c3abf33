/*
 * The requests of the file transfer (IDs 151-155, 160, 161), sent as JSON bodies.
 */
namespace FileTransferCommands.command
{
    public class GetDirectoryStructureCommand
    {
        public string Path { get; set; }
    }

    public class GetDirectoryContentCommand
    {
        public string Path { get; set; }
    }

    public class CreateFolderCommand
    {
        public string ID { get; set; }
        public string Path { get; set; }
    }

    public class DeleteFileOrFolderCommand
    {
        public string ID { get; set; }
        public string Path { get; set; }
    }

    public class RenameFileOrFolderCommand
    {
        public string ID { get; set; }
        public string PathFrom { get; set; }
        public string PathTo { get; set; }
    }

    /// <summary>
    /// Asks for BlockSize bytes of the file from Offset on.
    /// </summary>
    public class FileDowloadCommand
    {
        public string ID { get; set; }
        public string Path { get; set; }
        public long Offset { get; set; }
        public long BlockSize { get; set; }
    }

    public class FileUploadInitCommand
    {
        public string ID { get; set; }
        public string Path { get; set; }
    }
}
