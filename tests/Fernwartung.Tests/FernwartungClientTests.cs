using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using BrameLix.connection;
using BrameLix.connection.provider;
using BrameLix.message;
using ElreRex;
using Fernwartung_Client;
using Fernwartung_Client.communication.messages;
using Fernwartung_Client.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TransportServer;
using Xunit;
using State = ElreRex.TransportServerClient.ConnectionState;

namespace Fernwartung.Tests
{
    public class FernwartungClientTests : IDisposable
    {
        private Server server;
        private readonly TransportServerClient client;
        private readonly TestDir dir = new TestDir();

        public FernwartungClientTests()
        {
            server = new Server(0);
            server.start();
            client = new TransportServerClient("127.0.0.1", server.Port);
            // As MainWindow hands the channels on.
            client.ChannelConnectionHandler += (sender, e) =>
            {
                if (e.Channel.ChannelName == "filetransfer")
                {
                    e.Handled = true;
                    new FileTransfer().handleFileTransfer(e.Channel).Wait();
                }
            };
            client.connect();
            Assert.True(Wait.Until(() => client.State == State.CONNECTED));
        }

        public void Dispose()
        {
            ClientRunningCheck.Client = null;
            client.disconnect();
            server.stop();
            dir.Dispose();
        }

        /// <summary>The supporter side: a filetransfer channel spoken with BrameLix protocol V2.</summary>
        private DataConnection openFileTransfer()
        {
            NetworkStream stream = ElreRexTests.open(server.Port, client.ClientData.ID, "filetransfer", out string answer);
            Assert.Equal("CONNECTED", answer);
            stream.ReadTimeout = 10000;
            return new DataConnection(new NetworkStreamConnection(stream)) { SingleWire = false, ProtocolV2 = true };
        }

        private static Message request(DataConnection channel, byte id, object body)
        {
            Assert.True(channel.sendMessage(id, body == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body))));
            var answer = channel.readMessage(false);
            Assert.NotNull(answer);
            Assert.Equal(id, answer.MessageID);
            return answer;
        }

        private static JObject json(Message message)
        {
            return JObject.Parse(Encoding.UTF8.GetString(message.Data));
        }

        [Fact]
        public void ListsDrivesAndVirtualFolders()
        {
            var channel = openFileTransfer();
            var drives = (JArray)json(request(channel, 150, null))["Drives"];
            Assert.Equal(new[] { "DOCUMENTS", "DESKTOP", "DOWNLOADS", "PICTURES", "VIDEOS", "MUSIC", "APPDATA" },
                drives.Where(d => (string)d["Type"] == "virtual").Select(d => (string)d["VirtualPath"]));
            Assert.Contains(drives, d => (string)d["Type"] != "virtual" && (long)d["TotalSize"] > 0);
        }

        [Fact]
        public void ListsFolders()
        {
            Directory.CreateDirectory(dir.File("b_folder"));
            Directory.CreateDirectory(dir.File("a_folder"));
            File.WriteAllText(dir.File("a.txt"), "12345");
            var channel = openFileTransfer();

            var structure = json(request(channel, 151, new { Path = dir.Path }));
            Assert.Equal(dir.Path, (string)structure["Path"]);
            Assert.Equal(new[] { "a_folder", "b_folder" }, structure["Directories"].Select(d => (string)d["Name"]).OrderBy(n => n));

            var items = json(request(channel, 152, new { Path = dir.Path }))["Items"].ToList();
            Assert.Equal(3, items.Count);
            Assert.True((bool)items[0]["IsDirectory"] && (bool)items[1]["IsDirectory"]);
            Assert.Equal("a.txt", (string)items[2]["Name"]);
            Assert.Equal(5, (long)items[2]["Length"]);
            Assert.False((bool)items[2]["IsDirectory"]);
        }

        [Fact]
        public void CreatesDeletesAndRenames()
        {
            var channel = openFileTransfer();
            var created = json(request(channel, 153, new { ID = "1", Path = dir.File("new") }));
            Assert.True((bool)created["Success"]);
            Assert.Equal("1", (string)created["ID"]);
            Assert.True(Directory.Exists(dir.File("new")));

            var renamed = json(request(channel, 155, new { ID = "2", PathFrom = dir.File("new"), PathTo = dir.File("renamed") }));
            Assert.True((bool)renamed["Success"] && (bool)renamed["IsFolder"]);
            Assert.True(Directory.Exists(dir.File("renamed")));

            File.WriteAllText(dir.File("file.txt"), "x");
            var renamedFile = json(request(channel, 155, new { ID = "3", PathFrom = dir.File("file.txt"), PathTo = dir.File("moved.txt") }));
            Assert.False((bool)renamedFile["IsFolder"]);
            Assert.True(File.Exists(dir.File("moved.txt")));

            var deletedFile = json(request(channel, 154, new { ID = "4", Path = dir.File("moved.txt") }));
            Assert.True((bool)deletedFile["Success"]);
            Assert.False((bool)deletedFile["IsFolder"]);
            Assert.False(File.Exists(dir.File("moved.txt")));

            var deletedFolder = json(request(channel, 154, new { ID = "5", Path = dir.File("renamed") }));
            Assert.True((bool)deletedFolder["Success"] && (bool)deletedFolder["IsFolder"]);
            Assert.False(Directory.Exists(dir.File("renamed")));

            Assert.False((bool)json(request(channel, 155, new { ID = "6", PathFrom = dir.File("missing"), PathTo = dir.File("x") }))["Success"]);
            Assert.False((bool)json(request(channel, 154, new { ID = "7", Path = dir.File("missing") }))["Success"]);
        }

        [Fact]
        public void DownloadsAFileInBlocks()
        {
            var content = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(dir.File("data.bin"), content);
            var channel = openFileTransfer();
            var received = new MemoryStream();
            int finished = 0;
            while (finished == 0)
            {
                var answer = request(channel, 160, new { ID = "dl", Path = dir.File("data.bin"), Offset = received.Length, BlockSize = 1000 });
                var head = new FileTransferDownloadResponseMessage(answer.Data.Take(FileTransferDownloadResponseMessage.SIZE).ToArray());
                Assert.Equal("dl", head.ID);
                Assert.Equal(received.Length, head.offset);
                received.Write(answer.Data, FileTransferDownloadResponseMessage.SIZE, answer.Data.Length - FileTransferDownloadResponseMessage.SIZE);
                finished = head.finished;
            }
            Assert.Equal(1, finished);
            Assert.Equal(content, received.ToArray());

            var missing = request(channel, 160, new { ID = "dl", Path = dir.File("missing.bin"), Offset = 0, BlockSize = 1000 });
            Assert.Equal(-1, new FileTransferDownloadResponseMessage(missing.Data).finished);
        }

        [Fact]
        public void UploadsAFileInChunks()
        {
            var content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            var channel = openFileTransfer();
            var init = json(request(channel, 161, new { ID = "up", Path = dir.File("upload.bin") }));
            Assert.True((bool)init["Success"]);

            for (int offset = 0; offset < content.Length; offset += 1024)
            {
                var chunk = content.Skip(offset).Take(1024).ToArray();
                var head = new FileTransferUploadMessage { ID = "up", offset = offset, finished = offset + chunk.Length >= content.Length ? 1 : 0 };
                Assert.True(channel.sendMessage(162, head.getBuffer().Concat(chunk).ToArray()));
                var answer = channel.readMessage(false);
                Assert.True((bool)json(answer)["Success"]);
            }
            Assert.Equal(content, File.ReadAllBytes(dir.File("upload.bin")));

            channel.sendMessage(162, new FileTransferUploadMessage { ID = "unknown" }.getBuffer());
            Assert.False((bool)json(channel.readMessage(false))["Success"]);
        }

        [Fact]
        public void VirtualPathsMapToTheUsersFolders()
        {
            string name = "fw_test_" + Guid.NewGuid().ToString("N");
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var channel = openFileTransfer();
            Assert.True((bool)json(request(channel, 153, new { ID = "1", Path = "DOCUMENTS/" + name }))["Success"]);
            try
            {
                Assert.True(Directory.Exists(Path.Combine(documents, name)));
                var listed = json(request(channel, 152, new { Path = "DOCUMENTS" }));
                Assert.Contains(listed["Items"], item => (string)item["Name"] == name);
            }
            finally
            {
                Assert.True((bool)json(request(channel, 154, new { ID = "2", Path = "DOCUMENTS/" + name }))["Success"]);
            }
            Assert.False(Directory.Exists(Path.Combine(documents, name)));
        }

        [Fact]
        public void ClientRunningCheckBringsADroppedClientBack()
        {
            int port = server.Port;
            ClientRunningCheck.Client = client;
            ClientRunningCheck.start();
            server.stop();
            Assert.True(Wait.Until(() => client.State == State.DISCONNECTED || client.State == State.DISCONNECTED_ERROR));
            server = new Server(port);
            server.start();
            Assert.True(Wait.Until(() => client.State == State.CONNECTED, 15000));
            Assert.True(server.Clients.ContainsKey(client.ClientData.ID));
            var channel = openFileTransfer();
            Assert.NotEmpty(json(request(channel, 150, null))["Drives"]);
        }

        [Fact]
        public void TransferHeadsRoundTrip()
        {
            var download = new FileTransferDownloadResponseMessage { ID = new string('x', 40), offset = 1L << 40, finished = -1 };
            var downloadBuffer = download.getBuffer();
            Assert.Equal(42, downloadBuffer.Length);
            var downloadBack = new FileTransferDownloadResponseMessage(downloadBuffer);
            Assert.Equal(new string('x', 33), downloadBack.ID);
            Assert.Equal(download, downloadBack);

            var upload = new FileTransferUploadMessage { ID = "abc", offset = 123456789, finished = 1 };
            Assert.Equal(upload, new FileTransferUploadMessage(upload.getBuffer()));
            Assert.Throws<Exception>(() => new FileTransferUploadMessage(new byte[41]));
        }
    }
}
