using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DalbeMex.application;
using DalbeMex.crypt;
using DalbeMex.csv;
using DalbeMex.date;
using DalbeMex.development.headergenerator;
using DalbeMex.file;
using DalbeMex.filesystem;
using DalbeMex.misc;
using DalbeMex.planer;
using DalbeMex.resource;
using DalbeMex.settings;
using Xunit;

namespace Fernwartung.Tests
{
    public class DalbeMexTests
    {
        [Fact]
        public void IniFile_SavesLoadsAndMergesFileAndString()
        {
            using (var dir = new TestDir())
            {
                var ini = new IniFile();
                var s = ini.addSection("Person");
                s.setString("Name", "Müller");
                s.setNumber("Age", 42);
                s.setBool("Active", true);
                ini.save(dir.File("a.ini"));

                var back = new IniFile();
                back.load(dir.File("a.ini"));
                Assert.Equal("Müller", back.getSection("Person").getString("Name"));
                Assert.Equal(42, back.getSection("Person").getNumber("Age"));
                Assert.True(back.getSection("Person").getBool("Active"));
                Assert.Equal(7, back.getSection("Person").getNumber("Missing", 7));
                Assert.Equal("x", back.getSection("Person").getString("Missing", "x"));

                var other = new IniFile();
                other.loadFromString("[Other]\r\nKey=Value\n[Person]\nName=Meier");
                Assert.Throws<Exception>(() => back.insert(other));
                back.insert(other, IniFile.InsertMode.OVERRIDE_ALL);
                Assert.Equal("Meier", back.getSection("Person").getString("Name"));
                Assert.Equal("Value", back.getSection("Other").getString("Key"));
                Assert.Contains("Key=Value", back.saveToString());
            }
        }

        [Fact]
        public void IniFile_RoundTripsThroughRegistry()
        {
            string path = "Software\\FernwartungTests\\ini" + Guid.NewGuid().ToString("N");
            var ini = new IniFile();
            ini.addSection("main").setString("Server", "localhost");
            ini.saveToRegistry(path);
            var back = new IniFile();
            back.loadFromRegistry(path);
            Assert.Equal("localhost", back.getSection("main").getString("Server"));
        }

        [Fact]
        public void CSV_WritesAndReadsRecordsAndRejectsWrongFieldCount()
        {
            using (var dir = new TestDir())
            {
                var writer = new CSVWriter(dir.File("a.csv"));
                writer.writeHeader(new[] { "a", "b" });
                writer.writeRecord(new[] { "1", "2" });
                writer.writeRecord(new[] { "x,\"y\"", "3" });
                Assert.Throws<FormatException>(() => writer.writeRecord(new[] { "1" }));
                writer.close();
                Assert.Equal(2, writer.RecordsWritten);
                Assert.Equal("\"x,\"\"y\"\"\",3", File.ReadAllLines(dir.File("a.csv"))[2]);

                var reader = new CSVReader(dir.File("a.csv"));
                string[] header = null;
                var lines = new List<string[]>();
                reader.HeaderRead += h => header = h;
                reader.LineRead += l => lines.Add(l);
                reader.read();
                Assert.Equal(new[] { "a", "b" }, header);
                Assert.Equal(new[] { "1", "2" }, lines.First());
            }
        }

        [Fact]
        public void IntelHex_RoundTripsAboveSixtyFourKilobytes()
        {
            using (var dir = new TestDir())
            {
                var data = Enumerable.Range(0, 0x40).Select(i => (byte)i).ToArray();
                var hex = new IntelHexFile { StartAddress = 0xFFF0 };
                hex.setBuffer(data);
                hex.write(dir.File("a.hex"));
                var text = File.ReadAllLines(dir.File("a.hex"));
                Assert.Contains(":020000040001F9", text);

                var back = new IntelHexFile();
                Assert.True(back.read(dir.File("a.hex")));
                Assert.Equal(0xFFF0, back.StartAddress);
                Assert.Equal(data, back.getBuffer());
                Assert.Equal(new byte[] { 0x10, 0x11 }, back.getBuffer(0x10000, 0x10002));
                Assert.Equal(data, back.getBuffer(0xFFF0, 0xFFF0 + 0x40));
                Assert.Throws<Exception>(() => back.getBuffer(0xFFF8, 0x20000));
                Assert.Throws<Exception>(() => back.getBuffer(0xFF00, 0xFFF8));
            }
        }

        [Fact]
        public void IntelHex_BadChecksumThrows()
        {
            using (var dir = new TestDir())
            {
                File.WriteAllLines(dir.File("bad.hex"), new[] { ":0100000001FF", ":00000001FF" });
                Assert.Throws<Exception>(() => new IntelHexFile().read(dir.File("bad.hex")));
            }
        }

        [Fact]
        public void LinkerMap_FindsSymbolsOfSection()
        {
            using (var dir = new TestDir())
            {
                File.WriteAllLines(dir.File("a.map"), new[] {
                    " .progmem.data.table",
                    "                0x00000068       0x10 main.o",
                    "                0x00000068                table",
                    " .progmem.data.other",
                    "                0x00000078       0x04 main.o",
                    "                0x0000007c                something" });
                var map = new LinkerMapFile();
                map.read(dir.File("a.map"), LinkerMapFile.SECTION_PROGMEM_DATA);
                var entry = map.VariableList.Values.Single();
                Assert.Equal("table", entry.Name);
                Assert.Equal(0x68, entry.Adress);
                Assert.Equal(16, entry.Size);
                Assert.Equal("main.o", entry.Location);
            }
        }

        [Fact]
        public void TaskPlaner_DueRules()
        {
            Assert.True(new TaskPlaner(TaskPlanerInterval.DAILY, null).ShouldRun);
            Assert.False(new TaskPlaner(TaskPlanerInterval.DAILY, DateTime.Now).ShouldRun);
            Assert.True(new TaskPlaner(TaskPlanerInterval.DAILY, DateTime.Now.AddDays(-1)).ShouldRun);
            Assert.False(new TaskPlaner(TaskPlanerInterval.WEEKLY, DateTime.Now.AddDays(-6)).ShouldRun);
            Assert.True(new TaskPlaner(TaskPlanerInterval.WEEKLY, DateTime.Now.AddDays(-7)).ShouldRun);
            Assert.True(new TaskPlaner(TaskPlanerInterval.MONTHLY, DateTime.Now.AddMonths(-1)).ShouldRun);
            Assert.True(new TaskPlaner(TaskPlanerInterval.EVERYTIME, DateTime.Now).ShouldRun);
        }

        [Fact]
        public void HeaderGenerator_AndCSharpSource()
        {
            var gen = new HeaderGenerator { LineLength = 2 };
            Assert.Equal("static const uint8_t t[3] = \n{\n\t0x01, 0x02,\n\t0x03\n};\n", gen.generate(new byte[] { 1, 2, 3 }, "t"));
            Assert.Contains("{\"k\\\"\", \"v\\\\\"},", CSharp.toSource(new Dictionary<string, string> { { "k\"", "v\\" } }, "string", true, "string", true));
            Assert.Contains("    \"a\",\r\n    \"b\"", CSharp.toSource(new[] { "a", "b" }, "string", true).Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void DateUtil_StringFormater_StreamUtil()
        {
            var date = new DateTime(2024, 2, 29, 13, 5, 9);
            Assert.Equal(20240229130509L, DateUtil.dateTime2long(date));
            Assert.Equal(date, DateUtil.long2DateTime(20240229130509L));
            Assert.Equal("20240229130509", StringFormater.toTimestamp(date));
            Assert.Equal("1024 b", StringFormater.toHumanFileSize(1024));
            Assert.Equal((1.5).ToString("N2") + " kb", StringFormater.toHumanFileSize(1536));
            Assert.Equal("2 min", StringFormater.toHumanTimeString(TimeSpan.FromSeconds(90)));
            Assert.Equal("5 hours", StringFormater.toHumanTimeString(TimeSpan.FromHours(5)));
            var bytes = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            Assert.Equal(bytes, StreamUtil.toByteArray(new MemoryStream(bytes)));
        }

        [Fact]
        public void XORCrypt_RoundTrips()
        {
            var crypt = new XORCrypt(new byte[] { 0x0F, 0xF0 });
            var encrypted = crypt.crypt(new byte[] { 1, 2, 3 });
            Assert.Equal(new byte[] { 0x0E, 0xF2, 0x0C }, encrypted);
            crypt.reset();
            Assert.Equal(new byte[] { 1, 2, 3 }, crypt.crypt(encrypted));
        }

        [Fact]
        public void CommandLineParser_ReadsKeysAndValues()
        {
            var p = new CommandLineParser(new[] { "-port=7070", "-name=a", "b", "-verbose=true", "-flag" });
            Assert.Equal(7070, p.get("port", 0));
            Assert.Equal("a b", p.get("name", ""));
            Assert.True(p.get("verbose", false));
            Assert.True(p.containsKey("flag"));
            Assert.False(p.containsValue("flag"));
            Assert.Equal(5L, p.get("missing", 5L));
        }

        [Fact]
        public void RegistryStore_TypedValuesListsAndDefaults()
        {
            RegistryStore.RegistryPath = "Software\\FernwartungTests\\store" + Guid.NewGuid().ToString("N");
            RegistryStore.set("Port", 7070);
            RegistryStore.set("Big", 1L << 40);
            RegistryStore.set("Log", true);
            RegistryStore.set("Server", "localhost");
            RegistryStore.set("Ratio", 0.5);
            RegistryStore.set("Recent", new List<string> { "a", "b" });
            Assert.Equal(7070, RegistryStore.get("Port", 1));
            Assert.Equal(1L << 40, RegistryStore.get("Big", 0L));
            Assert.True(RegistryStore.get("Log", false));
            Assert.Equal("localhost", RegistryStore.get("Server", ""));
            Assert.Equal(0.5, RegistryStore.get("Ratio", 0.0));
            Assert.Equal(new List<string> { "a", "b" }, RegistryStore.getList("Recent"));
            Assert.Equal(9, RegistryStore.get("Missing", 9));
            Assert.Equal("x", RegistryStore.get("Missing", "x"));
            Assert.Equal(new DateTime(2000, 1, 1), RegistryStore.get("Missing", new DateTime(2000, 1, 1)));
        }

        [Fact]
        public void FileUtil_ReadsLockedFilesChunksAndHashes()
        {
            using (var dir = new TestDir())
            {
                string file = dir.File("a.bin");
                File.WriteAllText(file, "hello");
                using (var locked = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    Assert.Equal(Encoding.ASCII.GetBytes("hello"), FileUtil.readAllBytes(file));
                    Assert.Equal("hello", FileUtil.readAllText(file));
                }
                Assert.Equal("5d41402abc4b2a76b9719d911017c592", FileUtil.fileToMD5(file));
                Assert.Equal("", FileUtil.fileToMD5(dir.File("missing")));

                Assert.True(FileUtil.readBytes(file, 1, 3, out byte[] buffer, out bool more));
                Assert.Equal("ell", Encoding.ASCII.GetString(buffer));
                Assert.True(more);
                Assert.True(FileUtil.readBytes(file, 4, 3, out buffer, out more));
                Assert.Equal("o", Encoding.ASCII.GetString(buffer));
                Assert.False(more);
                Assert.False(FileUtil.readBytes(dir.File("missing"), 0, 3, out buffer, out more));

                Assert.True(FileUtil.createEmptyFile(file));
                Assert.Equal(0, new FileInfo(file).Length);
            }
        }

        [Fact]
        public void DirectoryCopy_Remover_PathCompare()
        {
            using (var dir = new TestDir())
            {
                Directory.CreateDirectory(dir.File("src/sub/skip"));
                File.WriteAllText(dir.File("src/a.txt"), "a");
                File.WriteAllText(dir.File("src/sub/b.txt"), "b");
                File.WriteAllText(dir.File("src/sub/skip/c.txt"), "c");
                var copy = new DirectoryCopy(dir.File("src"), dir.File("dst"), true);
                copy.ExcludeFolders.Add("skip");
                copy.copy();
                Assert.Equal("b", File.ReadAllText(dir.File("dst/sub/b.txt")));
                Assert.False(Directory.Exists(dir.File("dst/sub/skip")));
                Assert.Equal(2, copy.FilesCopied);

                Assert.True(PathCompare.isPathEqual(dir.File("dst"), dir.File("dst") + Path.DirectorySeparatorChar));
                Assert.False(PathCompare.isPathEqual(dir.File("dst"), dir.File("src")));

                Remover.deleteFile(dir.File("dst/a.txt"));
                Assert.False(File.Exists(dir.File("dst/a.txt")));
                Remover.deleteDirectory(dir.File("dst"));
                Assert.False(Directory.Exists(dir.File("dst")));
                Assert.False(Remover.isDirectoryEmpty(dir.File("src")));
            }
        }

        [Fact]
        public void TemporaryDirectory_AndSystemFolder()
        {
            TemporaryDirectory.ApplicationName = "FernwartungTests";
            Assert.True(Directory.Exists(TemporaryDirectory.Path));
            Assert.StartsWith(Path.GetTempPath(), TemporaryDirectory.Path);
            Assert.Equal(Path.GetTempPath(), TemporaryDirectory.getSystemTempPath());
            Assert.Equal(Environment.GetEnvironmentVariable("HOME"), SystemFolder.Home);
            Assert.Equal(Path.Combine(SystemFolder.Home, "Downloads"), SystemFolder.DownloadFolder);
        }

        [Fact]
        public void Resources_ReadExtractAndResolveAssemblies()
        {
            var asm = typeof(DalbeMexTests).Assembly;
            Assert.Equal("hello resource", ResourceUtil.getStringResource(asm, "data/hello.txt"));
            Assert.Throws<Exception>(() => ResourceUtil.getStringResource(asm, "data/missing.txt"));
            using (var dir = new TestDir())
            {
                var extractor = new ResourceExtractor();
                Assert.True(extractor.extract(asm, "data/", dir.File("out"), "hello.txt", "missing.txt"));
                Assert.Equal("hello resource", File.ReadAllText(dir.File("out/hello.txt")));
                extractor.cleanup();
                Assert.False(Directory.Exists(dir.File("out")));
            }

            // init also adds the entry assembly, which the test host does not have: seed its cache here.
            typeof(AssemblyResolver).GetField("assemblyList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<string, Assembly>());
            AssemblyResolver.addAssembly(asm);
            var handler = typeof(AssemblyResolver).GetMethod("AssemblyResolveEvent", BindingFlags.NonPublic | BindingFlags.Static);
            var resolved = (Assembly)handler.Invoke(null, new object[] { null, new ResolveEventArgs("Embedded.Lib, Version=1.0.0.0") });
            Assert.Equal("Newtonsoft.Json", resolved.GetName().Name);
        }

        [Fact]
        public void ApplicationInfo_ReadsTheRealBuildTime()
        {
            var built = DateTime.ParseExact(ApplicationInfo.BuildTimestamp, "yyyyMMddHHmmss", null);
            Assert.InRange(built, DateTime.Now.AddDays(-2), DateTime.Now.AddMinutes(5));
            Assert.InRange(DateUtil.getBuildDateFromExecutable(typeof(ApplicationInfo).Assembly.Location), DateTime.Now.AddDays(-2), DateTime.Now.AddMinutes(5));
        }

        [Fact]
        public void SingleRunApplication_DetectsSecondInstanceAndSurvivesFinalizer()
        {
            string name = "fw_" + Guid.NewGuid().ToString("N");
            var first = new SingleRunApplication(name);
            Assert.False(first.alreadyRunning);
            Assert.True(new SingleRunApplication(name).alreadyRunning);
            first.unLock();
            // The finalizer calls unLock on its own thread, which does not own the mutex.
            var dropped = new SingleRunApplication("fw_" + Guid.NewGuid().ToString("N"));
            Exception error = null;
            var finalizer = new System.Threading.Thread(() => { try { dropped.unLock(); } catch (Exception e) { error = e; } });
            finalizer.Start();
            finalizer.Join();
            Assert.Null(error);
        }
    }
}
