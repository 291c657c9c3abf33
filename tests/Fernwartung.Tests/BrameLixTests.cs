using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrameLix.connection;
using BrameLix.convert;
using BrameLix.crc;
using BrameLix.data;
using BrameLix.message;
using BrameLix.message.standard;
using BrameLix.messagefactory;
using BrameLix.reflection;
using Xunit;

namespace Fernwartung.Tests
{
    public class BrameLixTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DataConnection_SendsAndReadsMessages(bool protocolV2)
        {
            var link = new MemoryConnection();
            var connection = new DataConnection(link) { SingleWire = false, ProtocolV2 = protocolV2 };
            Assert.True(connection.sendMessage(42, new byte[] { 1, 2, 3 }));
            Assert.Equal(protocolV2 ? Message.HEADERSYNC_V2 : Message.HEADERSYNC_V1, link.Input.First());
            var message = connection.readMessage(false);
            Assert.Equal(42, message.MessageID);
            Assert.Equal(new byte[] { 1, 2, 3 }, message.Data);
        }

        [Fact]
        public void DataConnection_ParsesByteByByteAndRejectsBadCrc()
        {
            var link = new MemoryConnection();
            var sender = new DataConnection(link) { SingleWire = false, ProtocolV2 = true };
            sender.sendMessage(7, new byte[] { 9, 8 });
            var bytes = link.Input.ToArray();
            var parser = new DataConnection(new MemoryConnection()) { ProtocolV2 = true };
            var parsed = bytes.Select(parser.parseMessage).ToList();
            Assert.All(parsed.Take(bytes.Length - 1), m => Assert.Null(m));
            Assert.Equal(new byte[] { 9, 8 }, parsed.Last().Data);

            bytes[bytes.Length - 1] ^= 0xFF;
            Assert.All(bytes.Select(parser.parseMessage), m => Assert.Null(m));

            var reader = new DataConnection(new MemoryConnection()) { SingleWire = false, ProtocolV2 = true };
            ((MemoryConnection)reader.Connection).writeBytes(bytes);
            Assert.Null(reader.readMessage(false));
        }

        [Fact]
        public void DataConnection_SingleWireDropsTheEcho()
        {
            var link = new MemoryConnection();
            var connection = new DataConnection(link);
            var device = new DataConnection(link) { SingleWire = false };
            connection.sendMessage(1, new byte[] { 5 });
            device.sendMessage(2, new byte[] { 6 });
            var answer = connection.readMessage(false);
            Assert.Equal(2, answer.MessageID);
            Assert.Equal(new byte[] { 6 }, answer.Data);
        }

        [Fact]
        public void NumberConvert_RoundTripsEachWidthInBothByteOrders()
        {
            try
            {
                foreach (bool little in new[] { true, false })
                {
                    NumberConvert.LittleEndian = little;
                    Assert.Equal(-2, NumberConvert.getInt8(NumberConvert.toBufferInt8(-2), 0));
                    Assert.Equal(0xABCD, NumberConvert.getUInt16(NumberConvert.toBufferUInt16(0xABCD), 0));
                    Assert.Equal(-1234, NumberConvert.getInt16(NumberConvert.toBufferInt16(-1234), 0));
                    Assert.Equal(0xDEADBEEFL, NumberConvert.getUInt32(NumberConvert.toBufferUInt32(0xDEADBEEFL), 0));
                    Assert.Equal(-123456789L, NumberConvert.getInt32(NumberConvert.toBufferInt32(-123456789L), 0));
                    Assert.Equal(0xFEDCBA9876543210UL, NumberConvert.getUInt64(NumberConvert.toBufferUInt64(0xFEDCBA9876543210UL), 0));
                    Assert.Equal(-1234567890123L, NumberConvert.getInt64(NumberConvert.toBufferInt64(-1234567890123L), 0));
                    Assert.Equal(1.5f, NumberConvert.getFloat32(NumberConvert.toBufferFloat32(1.5f), 0));
                    Assert.Equal(-2.25, NumberConvert.getFloat64(NumberConvert.toBufferFloat64(-2.25), 0));
                    Assert.Equal(little ? 0x04 : 0x01, NumberConvert.toBufferUInt32(0x01020304)[0]);
                    Assert.Equal(little ? 0x08 : 0x01, NumberConvert.toBufferInt64(0x0102030405060708)[0]);
                }
            }
            finally
            {
                NumberConvert.LittleEndian = true;
            }
        }

        [Fact]
        public void NumberConvert_StringsBoolsAndLimits()
        {
            Assert.Equal("ABCDEFGH", NumberConvert.getString(NumberConvert.toBufferString("ABCDEFGH", 8), 0, 8));
            Assert.Equal("ÄBC", NumberConvert.getStringUTF8(NumberConvert.toBufferStringUTF8("ÄBC", 8), 0, 8));
            Assert.Equal("AB", NumberConvert.getString(NumberConvert.toBufferString("AB", 8), 0, 8));
            Assert.Equal("A", NumberConvert.getStringASCII(NumberConvert.toBufferStringASCII("A", 1), 0, 1));
            Assert.Equal("", NumberConvert.getString(new byte[4], 0, 4));
            Assert.Equal(new byte[] { 1 }, NumberConvert.toBufferBool(true));
            Assert.True(NumberConvert.getBool(NumberConvert.toBufferBool(true), 0));
            Assert.False(NumberConvert.getBool(NumberConvert.toBufferBool(false), 0));
            Assert.Equal(long.MinValue, NumberConvert.getMinValueForDataType("float32"));
            Assert.Equal(long.MaxValue, NumberConvert.getMaxValueForDataType("float64"));
            Assert.Equal(-128, NumberConvert.getMinValueForDataType("int8"));
            Assert.Equal(new byte[] { 0x34, 0x12 }, NumberConvert.toBuffer("uint16", 0x1234));
        }

        [Fact]
        public void Crc_CheckValues()
        {
            var check = System.Text.Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0xA1, IButtonCRC.getCRC(check));
            var crc16 = new CRC16();
            Assert.Equal(0xBB3D, crc16.update(check));
            crc16.reset();
            Assert.Equal(0, crc16.CRC);
        }

        const string Definition = @"<messages>
  <message name=""settings"" version=""3"">
    <command name=""get"" id=""20"" />
    <command name=""set"" id=""21"" />
    <variable name=""gain"" type=""uint16"" default_default=""5"" default_eu=""7"" min=""0"" max=""100"" />
    <variable name=""big"" type=""int64"" default_default=""0"" default_eu=""0"" />
    <variable name=""enabled"" type=""bool"" default_default=""true"" default_eu=""false"" />
    <string name=""label"" size=""8"" default_default=""abc"" default_eu=""eu"" />
    <buffer name=""raw"" size=""3"" default_default=""0,0,0"" default_eu=""1,1,1"" />
  </message>
</messages>";

        private static MessageFactoryMessage load()
        {
            var factory = new MessageFactory();
            factory.load(Definition);
            return factory.getMessage("settings");
        }

        [Fact]
        public void MessageFactory_LoadsDefinitionsAndFindsByCommandId()
        {
            var factory = new MessageFactory();
            factory.load(Definition);
            var byId = factory.getMessageByMessageID(21);
            Assert.Equal("settings", byId.Item1);
            Assert.Null(factory.getMessageByMessageID(99));
            Assert.Null(factory.getMessage("missing"));
            var msg = byId.Item2;
            Assert.Equal(3, msg.Version);
            Assert.Contains("eu", msg.DefaultNames);
            msg.setDefaultValues("eu");
            Assert.Equal(7, msg.getAttributeLong("gain"));
            Assert.Equal("eu", msg.getAttributeString("label"));
            var range = (DataInfoRangeConstraint)((DataInfoNumberAttribute)msg.getAttributeInfo("gain")).Constraint;
            Assert.Equal(100, range.Max);
        }

        [Fact]
        public void MessageFactoryMessage_BufferRoundTripWithVersion()
        {
            var msg = load();
            msg.setDefaultValues();
            msg.setAttribute("big", -5000000000L);
            msg.setAttribute("raw", new byte[] { 1, 2, 3 });
            var buffer = msg.getBuffer();
            Assert.Equal(msg.getSize(), buffer.Length);
            Assert.Equal(2 + 2 + 8 + 1 + 8 + 3, buffer.Length);

            var back = load();
            Assert.Equal(buffer.Length, back.fromBuffer(buffer));
            Assert.Equal(-5000000000L, back.getAttributeLong("big"));
            Assert.Equal(5, back.getAttributeLong("gain"));
            Assert.Equal("abc", back.getAttributeString("label"));
            Assert.Equal(new byte[] { 1, 2, 3 }, back.getAttributeBuffer("raw"));
            Assert.Throws<Exception>(() => load().fromBuffer(buffer.Take(10).ToArray()));
        }

        [Fact]
        public void MessageFactoryMessage_TypedAccessEventsAndTransactions()
        {
            var msg = load();
            msg.setDefaultValues();
            msg.commit();
            var changes = new List<string>();
            msg.DataChanged += (s, e) => changes.Add(e.ChangedKey);
            Assert.True(msg.setAttribute("gain", 9L));
            Assert.True(msg.setAttribute("gain", 9L));
            Assert.True(msg.setAttribute("enabled", false));
            Assert.False(msg.setAttribute("missing", 1L));
            Assert.False(msg.setAttribute("gain", "text"));
            Assert.Equal(new[] { "gain", "enabled" }, changes);
            Assert.True(msg.IsChanged);
            Assert.Equal(2, msg.Changes.Count);
            msg.rollback();
            Assert.Equal(5, msg.getAttributeLong("gain"));
            Assert.True(msg.getAttributeBool("enabled"));
            Assert.False(msg.IsChanged);
        }

        [Fact]
        public void MessageFactoryMessage_DefaultSetsGivenAsDictionary()
        {
            var msg = load();
            Assert.Equal(5L, msg.getDefaultValue("gain"));
            msg.setDefaultValues(new Dictionary<string, object> { { "gain", 11L }, { "enabled", true } }, "us");
            Assert.True(msg.hasDefault("us"));
            Assert.Equal(11L, msg.getDefaultValue("gain", "us"));
            Assert.Throws<Exception>(() => msg.setDefaultValues(new Dictionary<string, object> { { "nope", 1L } }, "us"));
            Assert.Throws<Exception>(() => msg.getDefaultValue("nope"));
        }

        [Fact]
        public void MessageFactoryMessage_PlainDefaultAttributesFormTheDefaultSet()
        {
            var factory = new MessageFactory();
            factory.load(@"<messages><message name=""plain"">
  <variable name=""gain"" type=""uint16"" default=""5"" />
  <variable name=""enabled"" type=""bool"" default=""true"" />
  <string name=""label"" size=""8"" default=""abc"" />
  <buffer name=""raw"" size=""2"" default=""1,2"" />
</message></messages>");
            var msg = factory.getMessage("plain");
            msg.setAttribute("gain", 9L);
            msg.setAttribute("enabled", false);
            msg.setAttribute("label", "x");
            msg.setAttribute("raw", new byte[] { 7, 7 });
            msg.setDefaultValues();
            Assert.Equal(5, msg.getAttributeLong("gain"));
            Assert.True(msg.getAttributeBool("enabled"));
            Assert.Equal("abc", msg.getAttributeString("label"));
            Assert.Equal(new byte[] { 1, 2 }, msg.getAttributeBuffer("raw"));

            msg.setAttribute("enabled", false);
            msg.setAttribute("label", "x");
            msg.setAttribute("raw", new byte[] { 7, 7 });
            msg.import("gain = 77");
            Assert.Equal(77, msg.getAttributeLong("gain"));
            Assert.True(msg.getAttributeBool("enabled"));
            Assert.Equal("abc", msg.getAttributeString("label"));
            Assert.Equal(new byte[] { 1, 2 }, msg.getAttributeBuffer("raw"));

            // A set named "default" beside the plain default= value.
            msg.setDefaultValues(new Dictionary<string, object> { { "label", "def" } }, "default");
            Assert.Equal("def", ((DataInfoStringAttribute)msg.getAttributeInfo("label")).Defaults["default"]);
        }

        [Fact]
        public void MessageFactoryMessage_ExportsAndImportsFileAndZip()
        {
            using (var dir = new TestDir())
            {
                var msg = load();
                msg.setDefaultValues();
                msg.setAttribute("gain", 42L);
                msg.setAttribute("label", "x=y");
                msg.exportFile(dir.File("a.txt"));
                File.WriteAllBytes(dir.File("a.zip"), new byte[] { 0x50, 0x4B, 5, 6, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
                msg.exportToExistingZIP(dir.File("a.zip"), "settings.txt");

                var fromFile = load();
                var result = fromFile.importFile(dir.File("a.txt"));
                Assert.Contains("gain", result.Loaded);
                Assert.Equal(42, fromFile.getAttributeLong("gain"));
                Assert.Equal("x=y", fromFile.getAttributeString("label"));

                var fromZip = load();
                fromZip.importFileFromZIP(dir.File("a.zip"), "settings.txt");
                Assert.Equal(42, fromZip.getAttributeLong("gain"));
                Assert.Throws<Exception>(() => fromZip.importFileFromZIP(dir.File("a.zip"), "missing.txt"));

                var partial = load();
                var partialResult = partial.import("gain=3\nenabled=FALSE\nnope=1\n", "eu");
                Assert.Equal(3, partial.getAttributeLong("gain"));
                Assert.Equal("eu", partial.getAttributeString("label"));
                Assert.Contains("nope", partialResult.Errors);
            }
        }

        public class Channel
        {
            public const string TYPE_gain = "uint8";
            public const long MAX_gain = 50;
            public long gain = 1;
        }

        public class Device
        {
            public const string TYPE_mode = "uint8";
            public const string VALUES_mode = "0-2,5";
            public const string TYPE_active = "bool";
            public const string TYPE_name = "string";
            public const long SIZE_name = 16;
            public long mode = 1;
            public int count = 3;
            public bool active;
            public string name = "dev";
            public long level = 0;
            public long[] limits = new long[] { 10, 20 };
            public Channel[] channels = new[] { new Channel(), new Channel() };

            public void setDefaultValues() { mode = 2; active = true; name = "default"; }
            public void setFactoryValues() { mode = 5; name = "factory"; }
            private void setServiceValues() { mode = 0; }
            public double GainValues { get; set; }
            public static Channel Template => new Channel();
        }

        [Fact]
        public void ReflectionHelper_ExportImportAndPaths()
        {
            var device = new Device();
            device.channels[1].gain = 7;
            string text = ReflectionHelper.export(device);
            Assert.Contains("channels.1.gain = 7", text);
            Assert.Contains("name = \"dev\"", text);
            Assert.Contains("count = 3", text);
            Assert.DoesNotContain("Template", text);

            var target = new Device();
            var result = ReflectionHelper.import(target, "mode = 1\nactive = true\nlevel = true\nchannels.1.gain = 9\nlimits.0 = x1\nlimits.1 = 30\nnope = 1\n");
            Assert.Equal(1, target.level);
            Assert.True(target.active);
            Assert.Equal(9, target.channels[1].gain);
            Assert.Equal(30, target.limits[1]);
            Assert.Contains("nope", result.Unknown);
            Assert.Contains("limits.0", result.Errors);
            Assert.Contains("name", result.Missing);
            Assert.Equal("default", target.name);

            Assert.Equal(ReflectionResultCode.ERROR_NOT_FOUND, ReflectionHelper.setAttribute(target, "nope.x", true).ResultCode);
            Assert.False(ReflectionHelper.setAttribute(target, "name", true).Success);
            Assert.Null(ReflectionHelper.getAttributeLong(target, "name"));
            Assert.Equal(new List<long> { 0, 1, 2, 5 }, ReflectionHelper.parseValues("0-2,5"));
            Assert.Equal("0-2,5", ReflectionHelper.generateValuesString(new List<long> { 0, 1, 2, 5 }));
        }

        [Fact]
        public void ReflectionInfo_DescribesDefaultsAndWritesValues()
        {
            var device = new Device();
            var info = ReflectionHelper.info(device);
            Assert.Equal(new[] { "default", "factory", "service" }, info.DefaultNames.OrderBy(n => n));
            Assert.Equal(0L, info.getDefaultValue("mode", "service"));
            Assert.Equal(50, ((DataInfoRangeConstraint)((DataInfoNumberAttribute)info.getAttributeInfo("channels.0.gain")).Constraint).Max);
            Assert.Equal(new List<long> { 0, 1, 2, 5 }, ((DataInfoValuesConstraint)((DataInfoNumberAttribute)info.getAttributeInfo("mode")).Constraint).Values);
            Assert.Equal(5L, info.getDefaultValue("mode", "factory"));
            Assert.Equal("default", info.getDefaultValue("name"));

            info.setDefaultValues(new Dictionary<string, object> { { "gain", 3L } }, "eu", "channels.0.");
            Assert.True(info.hasDefault("eu"));
            Assert.Equal(3L, info.getDefaultValue("channels.0.gain", "eu"));
            Assert.Throws<Exception>(() => info.setDefaultValues(new Dictionary<string, object> { { "nope", 1L } }, "eu"));

            var changes = new List<string>();
            var events = 0;
            info.DataChanged += (s, e) => changes.Add(e.ChangedKey);
            info.DataEvent += (s, e) => events++;
            Assert.Equal(1L, info.AttributeValues["mode"]);
            info.AttributeValues = new Dictionary<string, object> { { "mode", 2L }, { "name", "dev" }, { "active", true } };
            Assert.Equal(2, device.mode);
            Assert.True(device.active);
            Assert.Equal(new[] { "mode", "active" }, changes);
            Assert.Equal(1, events);
            Assert.False(info.setAttribute("name", 5L));
        }

        [Fact]
        public void StandardMessages_BuffersAndVersionCompare()
        {
            var error = new ErrorMessage { error_message_id = 9, error_id = 0x1234, error_additional_data = 7 };
            Assert.Equal(ErrorMessage.SIZE, error.getBuffer().Length);
            Assert.Equal(error, new ErrorMessage(error.getBuffer()));
            Assert.Throws<Exception>(() => new ErrorMessage(new byte[3]));
            Assert.Equal(2, new DeviceModeMessage(new byte[] { 2 }).mode);
            Assert.Throws<Exception>(() => new DeviceModeMessage(new byte[2]));

            var version = new VersionMessage { device = 3, major = 1, minor = 2, patch = 3, serialnumber = 0x12AB34CD };
            var copy = new VersionMessage(version.getBuffer());
            Assert.Equal(version, copy);
            Assert.Equal(version.GetHashCode(), copy.GetHashCode());
            var record = new BrameLix.messagedata.standard.VersionMessage { major = 1 };
            Assert.Equal(record.GetHashCode(), new BrameLix.messagedata.standard.VersionMessage(record.getBuffer()).GetHashCode());
            Assert.Equal(VersionMessage.SIZE, version.getBuffer().Length);
            Assert.Equal("12 AB 34 CD", VersionHelper.getDeviceSerialStringDisplay(copy));

            Assert.Equal(1, VersionHelper.compareVersion("1.10", "1.9"));
            Assert.Equal(1, VersionHelper.compareVersion("1.2.1", "1.2"));
            Assert.Equal(-1, VersionHelper.compareVersion("1.2", "1.2.5"));
            Assert.Equal(0, VersionHelper.compareVersion("1.2.0", "1.2"));
            var message = new Message { MessageID = 5, Data = NumberConvert.toBufferUInt16(3) };
            Assert.True(message.isMessageIDVersion(5, 3));
            Assert.False(message.isVersion(4));
        }
    }
}
