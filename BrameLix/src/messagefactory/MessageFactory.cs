/*
 * Parses an XML text of message definitions into templates keyed by message name, and serves
 * copies of them by name or by one-byte command id. load walks the document once with a
 * forward-only XmlReader. It keeps the message and the field being built as local state. A field
 * is attached to the open message as soon as its start tag is read, and a message joins Messages
 * only when its end tag arrives. Calling load again adds to the same dictionary, so reloading
 * definitions that reuse names needs clear first. getInstance creates a shared instance on first
 * use, and dispose drops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BrameLix.reflection;
using BrameLix.util;

namespace BrameLix.messagefactory
{
    public class MessageFactory
    {
        /// <summary>
        /// Shared instance behind getInstance; null until first requested, and null again after
        /// dispose.
        /// </summary>
        private static MessageFactory instance;

        /// <summary>
        /// Templates keyed by message name; getMessage and the id lookups hand out objects built
        /// from these entries, never the entries themselves.
        /// </summary>
        public Dictionary<string, MessageFactoryMessage> Messages
        {
            get;
        } = new Dictionary<string, MessageFactoryMessage>(200);

        public MessageFactory()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object until dispose clears
        /// the reference.
        /// </summary>
        public static MessageFactory getInstance()
        {
            if (instance == null)
            {
                instance = new MessageFactory();
            }

            return instance;
        }

        /// <summary>
        /// Only drops the shared reference: the next getInstance builds an empty factory, while
        /// callers still holding the old one keep using it.
        /// </summary>
        public static void dispose()
        {
            instance = null;
        }

        /// <summary>
        /// Removes all templates but keeps this instance, so references obtained from getInstance
        /// stay valid.
        /// </summary>
        public void clear()
        {
            Messages.Clear();
        }

        public void loadFile(string filename)
        {
            // Reads the whole file as text and passes it to load; exceptions from File.ReadAllText
            // propagate to the caller.
            load(File.ReadAllText(filename));
        }

        public void load(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // A message object exists before any message tag, so command and field tags met
                // earlier have a target; the first message tag replaces it, and it is never
                // stored.
                MessageFactoryMessage message = new MessageFactoryMessage();
                // Holds the field built from the current element until it is appended to
                // message.Fields further down.
                MessageFactoryField messagefactoryfield = null;

                while (reader.Read())
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "message")
                            {
                                message = new MessageFactoryMessage();
                                message.Name = reader.GetAttribute("name");
                                // Version keeps its initial value unless IsContainingAttribute
                                // reports a version attribute.
                                if (reader.IsContainingAttribute("version"))
                                {
                                    message.Version = Convert.ToInt32(reader.GetAttribute("version"));
                                }
                            }

                            if (reader.Name == "command")
                            {
                                // The id is parsed as int and cast to byte, keeping only the low 8
                                // bits: id 300 becomes 44. A missing id converts to 0, and a
                                // repeated command name within one message throws from
                                // Dictionary.Add.
                                message.Commands.Add(reader.GetAttribute("name"),
                                    (byte)Convert.ToInt32(reader.GetAttribute("id")));
                            }

                            if (reader.Name == "string")
                            {
                                // A missing size attribute converts to 0, which makes the field's
                                // Value setter cut every non-empty text down to an empty string.
                                messagefactoryfield = new MessageFactoryStringField();
                                messagefactoryfield.Name = reader.GetAttribute("name");
                                messagefactoryfield.Type = "string";
                                ((MessageFactoryStringField)messagefactoryfield).Encoding =
                                    reader.GetAttribute("encoding");
                                ((MessageFactoryStringField)messagefactoryfield).Size =
                                    Convert.ToInt32(reader.GetAttribute("size"));
                                if (reader.HasAttributes)
                                {
                                    // Walks every attribute, including name, encoding and size,
                                    // but acts only on default and on names prefixed default_; the
                                    // plain default fails the StartsWith check, so it is never
                                    // handled twice.
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "default")
                                        {
                                            ((MessageFactoryStringField)messagefactoryfield).DefaultValue =
                                                reader.Value;
                                            // The plain default goes only to DefaultValue and not
                                            // into Defaults, while the name default is still
                                            // recorded on the message.
                                            addDefaultName(message, "default");
                                        }

                                        if (reader.Name.StartsWith("default_"))
                                        {
                                            // An attribute default_eu yields the set name eu,
                                            // which is stored in Defaults and recorded on the
                                            // message.
                                            string name = reader.Name.Substring("default_".Length);
                                            ((MessageFactoryStringField)messagefactoryfield)
                                                .Defaults[name] = reader.Value;
                                            addDefaultName(message, name);
                                        }
                                    }

                                    // Moves back from the last attribute to the element, so
                                    // reader.Name again names the element for the remaining
                                    // checks.
                                    reader.MoveToElement();
                                }
                            }

                            if (reader.Name == "buffer")
                            {
                                messagefactoryfield = new MessageFactoryBufferField();
                                messagefactoryfield.Name = reader.GetAttribute("name");
                                messagefactoryfield.Type = "buffer";
                                ((MessageFactoryBufferField)messagefactoryfield).Size =
                                    Convert.ToInt32(reader.GetAttribute("size"));
                                if (reader.HasAttributes)
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "default")
                                        {
                                            // Buffer defaults are comma-separated decimal bytes:
                                            // "1,2,255" becomes {1, 2, 255}. An entry above 255
                                            // throws OverflowException, and an empty value throws
                                            // FormatException because Split yields one empty
                                            // entry.
                                            string[] dbl = reader.Value.Split(',');
                                            byte[] db = new byte[dbl.Length];
                                            for (int i = 0; i < dbl.Length; i++)
                                            {
                                                db[i] = Convert.ToByte(dbl[i]);
                                            }

                                            ((MessageFactoryBufferField)messagefactoryfield).DefaultValue = db;
                                            addDefaultName(message, "default");
                                        }

                                        if (reader.Name.StartsWith("default_"))
                                        {
                                            string name = reader.Name.Substring("default_".Length);

                                            // Same parsing as the plain default, stored under the
                                            // part of the attribute name after default_.
                                            string[] dbl = reader.Value.Split(',');
                                            byte[] db = new byte[dbl.Length];
                                            for (int i = 0; i < dbl.Length; i++)
                                            {
                                                db[i] = Convert.ToByte(dbl[i]);
                                            }

                                            ((MessageFactoryBufferField)messagefactoryfield).Defaults[name] = db;
                                            addDefaultName(message, name);
                                        }
                                    }

                                    reader.MoveToElement();
                                }
                            }

                            if (reader.Name == "variable")
                            {
                                // Only the exact type bool gets a bool field. Every other type,
                                // including a missing one, becomes a number field that keeps the
                                // type text as given, possibly null.
                                if (reader.GetAttribute("type") == "bool")
                                {
                                    messagefactoryfield = new MessageFactoryBoolField();
                                    messagefactoryfield.Name = reader.GetAttribute("name");
                                    messagefactoryfield.Type = reader.GetAttribute("type");
                                    if (reader.HasAttributes)
                                    {
                                        while (reader.MoveToNextAttribute())
                                        {
                                            // Only the exact lowercase text true gives true; True,
                                            // 1 or yes all give false.
                                            if (reader.Name == "default")
                                            {
                                                ((MessageFactoryBoolField)messagefactoryfield).DefaultValue =
                                                    reader.Value == "true";
                                                addDefaultName(message, "default");
                                            }

                                            if (reader.Name.StartsWith("default_"))
                                            {
                                                string name = reader.Name.Substring("default_".Length);
                                                ((MessageFactoryBoolField)messagefactoryfield)
                                                    .Defaults[name] = reader.Value == "true";
                                                addDefaultName(message, name);
                                            }
                                        }

                                        reader.MoveToElement();
                                    }
                                }
                                else
                                {
                                    messagefactoryfield = new MessageFactoryNumberField();
                                    messagefactoryfield.Name = reader.GetAttribute("name");
                                    messagefactoryfield.Type = reader.GetAttribute("type");
                                    if (reader.HasAttributes)
                                    {
                                        while (reader.MoveToNextAttribute())
                                        {
                                            // Number defaults must parse as Int32: text such as
                                            // 1.5, or a value beyond the Int32 range, throws.
                                            if (reader.Name == "default")
                                            {
                                                ((MessageFactoryNumberField)messagefactoryfield).DefaultValue =
                                                    Convert.ToInt32(reader.Value);
                                                addDefaultName(message, "default");
                                            }

                                            if (reader.Name.StartsWith("default_"))
                                            {
                                                string name = reader.Name.Substring("default_".Length);
                                                ((MessageFactoryNumberField)messagefactoryfield)
                                                    .Defaults[name] = Convert.ToInt32(reader.Value);
                                                addDefaultName(message, name);
                                            }
                                        }

                                        reader.MoveToElement();
                                    }

                                    // values, min and max are read after MoveToElement and applied
                                    // only when present and non-empty, so absent limits leave the
                                    // field's own initial values in place.
                                    string values = reader.GetAttribute("values");
                                    if (values != null && values != "")
                                    {
                                        ((MessageFactoryNumberField)messagefactoryfield).Values =
                                            ReflectionHelper.parseValues(values).ToArray();
                                    }

                                    string min = reader.GetAttribute("min");
                                    string max = reader.GetAttribute("max");

                                    if (min != null && min != "")
                                    {
                                        ((MessageFactoryNumberField)messagefactoryfield).MinValue =
                                            Convert.ToInt32(min);
                                    }

                                    if (max != null && max != "")
                                    {
                                        ((MessageFactoryNumberField)messagefactoryfield).MaxValue =
                                            Convert.ToInt32(max);
                                    }
                                }
                            }

                            // Appending on the start tag means a self-closing field element, which
                            // produces no EndElement node, is still recorded. Resetting to null
                            // tells the end-tag branch below that nothing is pending.
                            if (messagefactoryfield != null)
                            {
                                message.Fields.Add(messagefactoryfield);
                                messagefactoryfield = null;
                            }

                            break;
                        case XmlNodeType.Text:
                            break;
                        case XmlNodeType.EndElement:
                            // A message reaches Messages only here: a repeated name throws
                            // ArgumentException, and a missing name throws ArgumentNullException
                            // from Dictionary.Add.
                            if (reader.Name == "message")
                            {
                                if (message != null)
                                {
                                    Messages.Add(message.Name, message);
                                }

                                // Cleared so that a later message closing tag cannot store the
                                // same object a second time.
                                message = null;
                            }

                            if (reader.Name == "variable" || reader.Name == "string" || reader.Name == "buffer")
                            {
                                if (message != null && messagefactoryfield != null)
                                {
                                    message.Fields.Add(messagefactoryfield);
                                }

                                messagefactoryfield = null;
                            }

                            break;

                        // Processing instructions, comments and the declaration fall through to
                        // the same break and are ignored, as is text content.
                        case XmlNodeType.ProcessingInstruction:

                        case XmlNodeType.Comment:

                        case XmlNodeType.XmlDeclaration:
                            break;
                    }
            }
        }

        /// <summary>
        /// Keeps DefaultNames free of repeats across all fields of a message: two fields that both
        /// carry default_eu add eu only once.
        /// </summary>
        private void addDefaultName(MessageFactoryMessage message, string name)
        {
            if (!message.DefaultNames.Contains(name))
            {
                message.DefaultNames.Add(name);
            }
        }

        public MessageFactoryMessage getMessage(string name)
        {
            // An unknown name gives null rather than an exception; a null name still throws from
            // ContainsKey.
            if (!Messages.ContainsKey(name))
            {
                return null;
            }

            // Returns a new MessageFactoryMessage built from the stored template, never the stored
            // object itself.
            return new MessageFactoryMessage(Messages[name]);
        }

        /// <summary>
        /// Scans every command of every message and returns the first match in dictionary
        /// enumeration order, so when two messages share an id, that order decides the result.
        /// Returns null when no command has the id.
        /// </summary>
        public Tuple<string, MessageFactoryMessage> getMessageByMessageID(byte id)
        {
            foreach (MessageFactoryMessage msg in Messages.Values)
            {
                foreach (byte b in msg.Commands.Values)
                {
                    if (b == id)
                    {
                        // Messages[msg.Name] is msg itself, because messages are keyed by their
                        // Name.
                        return new Tuple<string, MessageFactoryMessage>(msg.Name,
                            new MessageFactoryMessage(Messages[msg.Name]));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilt on every read, so each access costs a full scan and yields fresh message
        /// objects. A message with several commands appears once per id, each time as a separate
        /// object; when ids collide, the message enumerated last replaces earlier entries.
        /// </summary>
        public Dictionary<byte, Tuple<string, MessageFactoryMessage>> MessagesByMessageID
        {
            get
            {
                Dictionary<byte, Tuple<string, MessageFactoryMessage>> dict =
                    new Dictionary<byte, Tuple<string, MessageFactoryMessage>>();
                foreach (MessageFactoryMessage msg in Messages.Values)
                {
                    foreach (KeyValuePair<string, byte> kv in msg.Commands)
                    {
                        dict[kv.Value] = new Tuple<string, MessageFactoryMessage>(msg.Name,
                            new MessageFactoryMessage(Messages[msg.Name]));
                    }
                }

                return dict;
            }
        }
    }
}
