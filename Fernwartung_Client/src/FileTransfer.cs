using FileTransferCommands.command;
using FileTransferCommands.response;
using Fernwartung_Client.communication;
using Fernwartung_Client.communication.messages;
using Fernwartung_Client.filetransfer;
using BrameLix.connection;
using BrameLix.connection.provider;
using STHLogging;
using ElreRex;
using DalbeMex.filesystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Fernwartung_Client
{
    public class FileTransfer
    {
        private readonly Dictionary<string, BinaryWriter> uploadList = new Dictionary<string, BinaryWriter>();
        private DataConnection controlConnection;

        public void clear()
        {
            while (this.uploadList.Count > 0)
            {
                var first = this.uploadList.First();

                try
                {
                    first.Value.Flush();
                    first.Value.Close();
                }
                catch { }

                this.uploadList.Remove(first.Key);
            }

            this.controlConnection = null;
        }

        public async Task handleFileTransfer(TransportServerChannel channel)
        {
            try
            {
                clear();

                NetworkStreamConnection connection = new ChannelConnection(channel.Stream);
                this.controlConnection = new DataConnection(connection);
                this.controlConnection.SingleWire = false;
                this.controlConnection.SingleWireEmulation = false;
                this.controlConnection.ProtocolV2 = true;

                //receive all control packages for file transfer
                byte[] data = new byte[1024];
                int bytesRead = 0;
                while (!channel.CancelToken.IsCancellationRequested && (bytesRead = await channel.Stream.ReadAsync(data, 0, data.Length, channel.CancelToken.Token)) > 0)
                {
                    for (int i = 0; i < bytesRead; i++)
                    {
                        BrameLix.message.Message message = this.controlConnection.parseMessage(data[i]);
                        if (message == null)
                            continue;
                        try
                        {
                            if (message.MessageID == FileTransferDriveMessage.GET_DRIVE_INFO)
                            {
                                bool nativeIcons = false;
                                List<Drive> drives = DriveInformation.getInfo(nativeIcons);
                                string path;
                                byte[] icon;
                                PathInformation.getInfo(Environment.SpecialFolder.Personal, nativeIcons, out path, out icon);
                                Drive documentFolder = new Drive("Dokumente", "Benutzerdokumente", "virtual", "", 0, 0, 0, icon);
                                documentFolder.VirtualPath = "DOCUMENTS";
                                drives.Add(documentFolder);

                                PathInformation.getInfo(Environment.SpecialFolder.DesktopDirectory, nativeIcons, out path, out icon);
                                Drive desktop = new Drive("Desktop", "Desktop", "virtual", "", 0, 0, 0, icon);
                                desktop.VirtualPath = "DESKTOP";
                                drives.Add(desktop);

                                Drive downloads = new Drive("Downloads", "Downloads", "virtual", "", 0, 0, 0, nativeIcons ? PathInformation.getDirectoryIcon(SystemFolder.DownloadFolder, true) : null);
                                downloads.VirtualPath = "DOWNLOADS";
                                drives.Add(downloads);

                                PathInformation.getInfo(Environment.SpecialFolder.MyPictures, nativeIcons, out path, out icon);
                                Drive pictures = new Drive("Bilder", "Benutzerbilder", "virtual", "", 0, 0, 0, icon);
                                pictures.VirtualPath = "PICTURES";
                                drives.Add(pictures);

                                PathInformation.getInfo(Environment.SpecialFolder.MyVideos, nativeIcons, out path, out icon);
                                Drive videos = new Drive("Videos", "Benutzervideos", "virtual", "", 0, 0, 0, icon);
                                videos.VirtualPath = "VIDEOS";
                                drives.Add(videos);

                                PathInformation.getInfo(Environment.SpecialFolder.MyMusic, nativeIcons, out path, out icon);
                                Drive music = new Drive("Musik", "Benutzermusik", "virtual", "", 0, 0, 0, icon);
                                music.VirtualPath = "MUSIC";
                                drives.Add(music);

                                PathInformation.getInfo(Environment.SpecialFolder.ApplicationData, nativeIcons, out path, out icon);
                                Drive appdata = new Drive("Benutzerdaten", "Benutzerdaten", "virtual", "", 0, 0, 0, icon);
                                appdata.VirtualPath = "APPDATA";
                                drives.Add(appdata);

                                GetDriveListResponse response = new GetDriveListResponse(drives);
                                var payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));
                                this.controlConnection.sendMessage(FileTransferDriveMessage.GET_DRIVE_INFO, payload);
                            }
                            else if (message.MessageID == FileTransferStructureMessage.GET_DIRECTORY_STRUCTURE)
                            {
                                GetDirectoryStructureCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<GetDirectoryStructureCommand>(Encoding.UTF8.GetString(message.Data));
                                this.getDirectoryStructure(request.Path);
                            }
                            else if (message.MessageID == FileTransferContentMessage.GET_DIRECTORY_CONTENT)
                            {
                                GetDirectoryContentCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<GetDirectoryContentCommand>(Encoding.UTF8.GetString(message.Data));
                                this.getDirectoryContent(request.Path);
                            }
                            else if (message.MessageID == FileTransferMessage.CREATE_FOLDER)
                            {
                                CreateFolderCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<CreateFolderCommand>(Encoding.UTF8.GetString(message.Data));
                                this.createFolder(request.Path, request.ID);
                            }
                            else if (message.MessageID == FileTransferMessage.DELETE_FILE_OR_FOLDER)
                            {
                                DeleteFileOrFolderCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<DeleteFileOrFolderCommand>(Encoding.UTF8.GetString(message.Data));
                                this.deleteFileOrFolder(request.Path, request.ID);
                            }
                            else if (message.MessageID == FileTransferMessage.RENAME_FILE_OR_FOLDER)
                            {
                                RenameFileOrFolderCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<RenameFileOrFolderCommand>(Encoding.UTF8.GetString(message.Data));
                                this.renameFileOrFolder(request.PathFrom, request.PathTo, request.ID);
                            }
                            else if (message.MessageID == FileTransferDownloadMessage.GET_FILE)
                            {
                                FileDowloadCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<FileDowloadCommand>(Encoding.UTF8.GetString(message.Data));
                                this.downloadFile(request);
                            }
                            else if (message.MessageID == FileTransferUploadMessage.PUT_FILE_INIT)
                            {
                                FileUploadInitCommand request = Newtonsoft.Json.JsonConvert.DeserializeObject<FileUploadInitCommand>(Encoding.UTF8.GetString(message.Data));
                                this.uploadFileInit(request);
                            }
                            else if (message.MessageID == FileTransferUploadMessage.PUT_FILE)
                            {
                                FileTransferUploadMessage upload = new FileTransferUploadMessage();
                                upload.fromBuffer(message.Data, 0);

                                byte[] payloadData = null;
                                if (message.Data.Length > FileTransferUploadMessage.SIZE) //data bytes + payload
                                    payloadData = message.Data.Skip(FileTransferUploadMessage.SIZE).ToArray();

                                this.uploadFile(upload, payloadData);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.logError(string.Format("Error while control channel inject: {0}", ex));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.logError(string.Format("Error while receiving control channel: {0}", ex));
            }

            this.clear();

            Log.logInfo("Control channel closed");
        }

        /// <summary>
        /// The channel's byte link. DataConnection resets its link when it is made, and a reset of
        /// a NetworkStreamConnection drops the input already waiting: here that would be the first
        /// request, so this link's reset keeps it.
        /// </summary>
        private class ChannelConnection : NetworkStreamConnection, IConnection
        {
            public ChannelConnection(System.Net.Sockets.NetworkStream stream) : base(stream) { }

            void IConnection.reset() { }
        }

        private void getDirectoryStructure(string path)
        {
            if (this.controlConnection == null)
                return;

            GetDirectoryStructureResponse response = new GetDirectoryStructureResponse();
            response.Path = path;
            path = this.convertPath(path);

            string[] directories = Directory.GetDirectories(path);
            foreach (string directory in directories)
            {
                DirectoryItem item = new DirectoryItem();
                item.Name = Path.GetFileName(directory);

                response.Directories.Add(item);
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferStructureMessage.GET_DIRECTORY_STRUCTURE, payload);
        }

        private void getDirectoryContent(string path)
        {
            if (this.controlConnection == null)
                return;

            GetDirectoryContentResponse response = new GetDirectoryContentResponse();
            response.Path = path;
            path = this.convertPath(path);

            string[] directories = Directory.GetDirectories(path);
            foreach (string directory in directories)
            {
                ContentItem item = new ContentItem();
                item.IsDirectory = true;
                item.Name = Path.GetFileName(directory);
                item.Date = Directory.GetLastWriteTime(directory);

                response.Items.Add(item);
            }

            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                FileInfo fi = new FileInfo(file);
                ContentItem item = new ContentItem();
                item.IsDirectory = false;
                item.Name = Path.GetFileName(file);
                item.Length = fi.Length;
                item.Date = fi.LastWriteTime;

                response.Items.Add(item);
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferContentMessage.GET_DIRECTORY_CONTENT, payload);
        }

        private void createFolder(string path, string ID)
        {
            if (this.controlConnection == null)
                return;

            CreateFolderResponse response = new CreateFolderResponse();
            response.ID = ID;
            response.Success = false;
            response.Path = path;
            path = this.convertPath(path);

            try
            {
                Directory.CreateDirectory(path);
                response.Success = true;
            }
            catch (Exception ex)
            {
                Log.logError(string.Format("Error while creating folder ({0}): {1}", response.Path, ex));
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferMessage.CREATE_FOLDER, payload);
        }

        private void deleteFileOrFolder(string path, string ID)
        {
            if (this.controlConnection == null)
                return;

            DeleteFileOrFolderResponse response = new DeleteFileOrFolderResponse();
            response.Path = path;
            response.ID = ID;
            path = this.convertPath(path);

            try
            {
                if (Directory.Exists(path))
                {
                    DalbeMex.filesystem.Remover.deleteDirectory(path, 5);
                    response.Success = true;
                    response.IsFolder = true;
                }
                else if (File.Exists(path))
                {
                    DalbeMex.filesystem.Remover.deleteFile(path, 5);
                    response.Success = true;
                    response.IsFolder = false;
                }
            }
            catch (Exception ex)
            {
                Log.logError(string.Format("Error while deleting file or folder ({0}): {1}", response.Path, ex));
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferMessage.DELETE_FILE_OR_FOLDER, payload);
        }

        private void renameFileOrFolder(string pathFrom, string pathTo, string ID)
        {
            if (this.controlConnection == null)
                return;

            RenameFileOrFolderResponse response = new RenameFileOrFolderResponse();
            response.PathFrom = pathFrom;
            response.PathTo = pathTo;
            response.ID = ID;
            response.Success = false;

            pathFrom = this.convertPath(pathFrom);
            pathTo = this.convertPath(pathTo);

            try
            {
                if (Directory.Exists(pathFrom))
                {
                    Directory.Move(pathFrom, pathTo);
                    response.Success = true;
                    response.IsFolder = true;
                }
                else if (File.Exists(pathFrom))
                {
                    File.Move(pathFrom, pathTo);
                    response.Success = true;
                    response.IsFolder = false;
                }
            }
            catch (Exception ex)
            {
                Log.logError(string.Format("Error while renaming file or folder ({0} to {1}): {2}", response.PathFrom, response.PathTo, ex));
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferMessage.RENAME_FILE_OR_FOLDER, payload);
        }

        private void downloadFile(FileDowloadCommand request)
        {
            if (this.controlConnection == null)
                return;

            string path = this.convertPath(request.Path);
            bool success = false;
            byte[] data;
            byte[] transfer;
            bool dataAvailable;

            success = DalbeMex.filesystem.FileUtil.readBytes(path, request.Offset, (int)request.BlockSize, out data, out dataAvailable);

            FileTransferDownloadResponseMessage message = new FileTransferDownloadResponseMessage();
            message.ID = request.ID;
            message.offset = request.Offset;
            message.finished = 0;
            if (success)
            {
                message.finished = dataAvailable ? 0 : 1;
                if (data != null && data.Length > 0)
                {
                    var standardData = message.getBuffer();
                    transfer = new byte[standardData.Length + data.Length];
                    Array.Copy(standardData, 0, transfer, 0, standardData.Length);
                    Array.Copy(data, 0, transfer, standardData.Length, data.Length);

                    this.controlConnection.sendMessage(FileTransferDownloadResponseMessage.GET_FILE, transfer);
                }
                else
                {
                    this.controlConnection.sendMessage(FileTransferDownloadResponseMessage.GET_FILE, message.getBuffer());
                }
            }
            else
            {
                message.finished = -1;
                STHLogging.Log.logError("Failed to read from the file " + path);

                this.controlConnection.sendMessage(FileTransferDownloadResponseMessage.GET_FILE, message.getBuffer());
            }
        }

        private void uploadFileInit(FileUploadInitCommand request)
        {
            if (this.controlConnection == null)
                return;

            FileUploadInitResponse response = new FileUploadInitResponse();
            response.ID = request.ID;
            response.Path = request.Path;
            response.Success = DalbeMex.filesystem.FileUtil.createEmptyFile(this.convertPath(request.Path));

            if (response.Success)
            {
                FileStream fs = new FileStream(this.convertPath(request.Path), FileMode.Create, FileAccess.Write);
                this.uploadList[request.ID] = new BinaryWriter(fs);

                STHLogging.Log.logInfo("File upload started: " + request.ID + ", " + request.Path);
            }
            else
            {
                STHLogging.Log.logError("File upload start failed to create file: " + request.ID + ", " + request.Path);
            }

            byte[] payload = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response));

            this.controlConnection.sendMessage(FileTransferUploadResponseMessage.PUT_FILE_INIT, payload);
        }

        private void uploadFile(FileTransferUploadMessage upload, byte[] data)
        {
            bool success = false;

            if (this.uploadList.ContainsKey(upload.ID))
            {
                BinaryWriter writer = this.uploadList[upload.ID];
                if (data != null && data.Length > 0)
                {
                    writer.Write(data, 0, data.Length);
                    writer.Flush();

                    STHLogging.Log.logDebug(string.Format("Got upload data ({0}): {1}", upload.ID, data.Length));
                }

                if (upload.finished != 0)
                {
                    writer.Flush();
                    writer.Close();
                    this.uploadList.Remove(upload.ID);

                    STHLogging.Log.logInfo("File upload finished: " + upload.ID);
                }

                success = true;
            }
            else
            {
                STHLogging.Log.logError("File upload id not found: " + upload.ID);
            }

            FileUploadResponse response = new FileUploadResponse();
            response.ID = upload.ID;
            response.Path = upload.ID;
            response.Success = success;

            this.controlConnection.sendMessage(FileTransferUploadResponseMessage.PUT_FILE, Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(response)));
        }

        private string convertPath(string path)
        {
            path = path.Replace("/", "\\");

            //documents
            if (path.StartsWith("DOCUMENTS"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + path.Substring("DOCUMENTS".Length);

            //desktop
            if (path.StartsWith("DESKTOP"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + path.Substring("DESKTOP".Length);

            //downloads
            if (path.StartsWith("DOWNLOADS"))
                path = DalbeMex.filesystem.SystemFolder.DownloadFolder + path.Substring("DOWNLOADS".Length);

            //pictures
            if (path.StartsWith("PICTURES"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + path.Substring("PICTURES".Length);

            //videos
            if (path.StartsWith("VIDEOS"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + path.Substring("VIDEOS".Length);

            //music
            if (path.StartsWith("MUSIC"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) + path.Substring("MUSIC".Length);

            //appdata
            if (path.StartsWith("APPDATA"))
                path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + path.Substring("APPDATA".Length);

            return path;
        }
    }
}
