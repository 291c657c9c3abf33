/*
 * Holds an ordered list of typed fields that together form one binary message, and gives access to
 * their values by name. getBuffer and fromBuffer walk the fields in list order, and each field
 * writes or consumes its own bytes, optionally after a two-byte version prefix. The setAttribute
 * overloads find a field by name and type, change it only when the value differs, and then raise
 * DataChanged; bulk operations such as fromBuffer, fromObject and setDefaultValues raise DataEvent
 * instead. commit, rollback, IsChanged and Changes hand off to each field's own original-value
 * tracking, while export and import turn the values into name=value text lines kept in plain files
 * or in entries of an existing ZIP archive.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BrameLix.convert;
using System.IO.Compression;
using System.Linq;
using BrameLix.data;
using BrameLix.reflection;

namespace BrameLix.messagefactory
{
    public class MessageFactoryMessage : IDataSerialize, IDataAccess, IDataInfo, IDataAccessInfo, IDataAccessInfoTransaction, IDataTransaction
    {
        /// <summary>
        /// List order is both the byte layout and the export order, so reordering the list changes
        /// the wire format. Lookups scan linearly and the first match wins, so a later field with a
        /// duplicate name is never reached by name, and building Attributes throws on such a
        /// duplicate.
        /// </summary>
        public List<MessageFactoryField> Fields { get; set; } = new List<MessageFactoryField>();
        public Dictionary<string, byte> Commands { get; set; } = new Dictionary<string, byte>();
        /// <summary>
        /// Names of the default sets this message reports; hasDefault consults only this list, not
        /// the fields' own Defaults dictionaries, and only this assembly can replace it.
        /// </summary>
        public List<string> DefaultNames
        {
            get;
            internal set;
        } = new List<string>();
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// When non-null, two bytes precede the fields in getBuffer and are read back by
        /// fromBuffer; null means the message has no version prefix at all.
        /// </summary>
        public int? Version
        {
            get;
            set;
        }

        public MessageFactoryMessage()
        {
        }

        /// <summary>
        /// Fields are cloned one by one, but Commands and DefaultNames are the very same instances
        /// as in msg, so adding a command or default name through either message shows in both.
        /// </summary>
        public MessageFactoryMessage(MessageFactoryMessage msg)
        {
            Name = msg.Name;
            Version = msg.Version;
            Commands = msg.Commands;
            DefaultNames = msg.DefaultNames;
            foreach (var f in msg.Fields)
            {
                Fields.Add(f.Clone());
            }
        }


        /// <summary>
        /// Exact, case-sensitive linear search; returns null when no field has the name, which
        /// every setAttribute overload turns into a false result.
        /// </summary>
        public MessageFactoryField getField(string name)
        {
            MessageFactoryField retval = null;
            for (int i = 0; i < Fields.Count; i++)
            {
                var f = Fields[i];
                if (f.Name == name)
                {
                    retval = f;
                    break;
                }
            }
            return retval;
        }
        /// <summary>
        /// Concatenates the optional version and each field's bytes in list order. Example: Version
        /// 3 with a uint8 field and a bool field yields 2 + 1 + 1 = 4 bytes.
        /// </summary>
        public byte[] getBuffer()
        {
            byte[] myval;
            List<byte> list = new List<byte>();
            if (Version != null)
            {
                list.AddRange(NumberConvert.toBufferUInt16(Version.Value));
            }
            for (int i = 0;i < Fields.Count; i++)
            {
                var f = Fields[i];   
                list.AddRange(f.getBuffer());
            }
            myval = list.ToArray();
            return myval;

        }
        /// <summary>
        /// Sums the version bytes and the field sizes in a long and narrows to int only at the end.
        /// </summary>
        public int getSize()
        {
            long retval = Version != null ? 2 : 0;
            for (int i = 0; i < Fields.Count; i++)
            {
                var f = Fields[i];
                retval += f.getSize();
            }
            return (int)retval;

        }


        public string getName()
        {
            return Name;
        }

        /// <summary>
        /// Commands gets a fresh dictionary copy, but the field objects are taken over by
        /// reference, so afterwards both messages edit the same fields. Any object that is not a
        /// MessageFactoryMessage throws. Version and DefaultNames keep their previous values.
        /// </summary>
        public void fromObject(object obj)
        {
            var lMsg = obj as MessageFactoryMessage;
            if (lMsg == null) throw new Exception("Wrong class type for copy");
            Name = lMsg.Name;
            Commands = new Dictionary<string, byte>();
            foreach (var cmd in lMsg.Commands)
            {
                Commands[cmd.Key] = cmd.Value;
            }
            Fields = new List<MessageFactoryField>();
            foreach (var f in lMsg.Fields)
            {
                Fields.Add(f);
            }
            dataEvent?.Invoke(this, new DataEventArgs(MessageDataEventType.DATA_SET));
        }


        /// <summary>
        /// Reads in the same order getBuffer writes. Any non-null Version, including 0, causes the
        /// first two bytes to be read and stored as the new version. Each field advances position
        /// by its own size and throws if the buffer is too short, leaving earlier fields already
        /// overwritten and no DataEvent raised. Returns the position just past the last field, so
        /// consecutive messages can be read from one buffer.
        /// </summary>
        public int fromBuffer(byte[] buffer, int position = 0)
        {
            if (Version != null)
            {
                Version = NumberConvert.getUInt16(buffer, position);
                position += 2;
            }
			
			for (int i = 0; i < Fields.Count; i++)
            {
                var f = Fields[i];
                position = f.fromBuffer(buffer, position);
            }
            dataEvent?.Invoke(this, new DataEventArgs(MessageDataEventType.DATA_SET));
            return position;
        }

        /// <summary>
        /// The interface form discards the end position returned by the public overload.
        /// </summary>
        void IDataSerialize.fromBuffer(byte[] buffer, int position)
        {
            fromBuffer(buffer, position);
        }


        /// <summary>
        /// Applies the set named default to every field. A field lacking that entry throws, which
        /// stops the loop with earlier fields already reset and no DataEvent raised.
        /// </summary>
        public void setDefaultValues()
        {
            foreach (MessageFactoryField f in Fields)
            {
                f.setDefaultValues(null);
            }
            dataEvent?.Invoke(this, new DataEventArgs(MessageDataEventType.DATA_SET));
        }
        /// <summary>
        /// Same as the parameterless overload but for the given set; inside each field, null or
        /// empty resolves to default.
        /// </summary>
        public void setDefaultValues(string name)
        {
            foreach (MessageFactoryField f in Fields)
            {
                f.setDefaultValues(name);
            }
            dataEvent?.Invoke(this, new DataEventArgs(MessageDataEventType.DATA_SET));
        }


        /// <summary>
        /// Returns true whenever a number field of that name exists, even if the value was equal
        /// and nothing changed; false means no field or a field of another type. The value is
        /// stored without any check against getMinValue or getMaxValue.
        /// </summary>
        public bool setAttribute(string attribute, long value)
        {
            MessageFactoryNumberField nof = getField(attribute) as MessageFactoryNumberField;
            if (nof != null)
            {
                if (nof.getValue() != value)
                {
                    nof.setValue(value);
                    fireChange(attribute, value);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the boxed current value, or null when no field has that name.
        /// </summary>
        public object getAttributeObject(string attribute)
        {
            MessageFactoryField field = getField(attribute);
            if (field != null)
            {
                return field.getValueObject();
            }
            return null;
        }
        /// <summary>
        /// Compares boxed values with Equals, so an int 5 never equals a stored long 5. Such a
        /// value is then passed to setValueObject, where number fields reject anything but long
        /// with ArgumentException.
        /// </summary>
        public bool setAttribute(string attribute, object value)
        {
            MessageFactoryField field = getField(attribute);
            if (field != null)
            {
                if (field.getValueObject()==null || !field.getValueObject().Equals(value))
                {
                    field.setValueObject(value);
                    fireChange(attribute, value);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The nullable result tells a missing or non-number field apart from a stored 0.
        /// </summary>
        public long? getAttributeLong(string attribute)
        {
            MessageFactoryNumberField nof = getField(attribute) as MessageFactoryNumberField;
            return nof != null ? (long?)nof.getValue() : null;
        }
        /// <summary>
        /// String == compares by content, so an equal string from another source fires nothing.
        /// </summary>
        public bool setAttribute(string attribute, string value)
        {
            MessageFactoryStringField nof = getField(attribute) as MessageFactoryStringField;
            if (nof != null)
            {
                if (nof.getValue() != value)
                {
                    nof.setValue(value);
                    fireChange(attribute, value);
                }
                return true;
            }
            return false;
        }
        public string getAttributeString(string attribute)
        {
            MessageFactoryStringField nof = getField(attribute) as MessageFactoryStringField;
            return nof != null ? nof.getValue() : null;
        }
        /// <summary>
        /// Same contract as the number overload: true for any bool field of that name, whether or
        /// not the value changed.
        /// </summary>
        public bool setAttribute(string attribute, bool value)
        {
            MessageFactoryBoolField bof = getField(attribute) as MessageFactoryBoolField;
            if (bof != null)
            {
                if (bof.getValue() != value)
                {
                    bof.setValue(value);
                    fireChange(attribute, value);
                }
                return true;
            }
            return false;
        }
        public bool? getAttributeBool(string attribute)
        {
            MessageFactoryBoolField bof = getField(attribute) as MessageFactoryBoolField;
            return bof != null ? (bool?)bof.getValue() : null;
        }
        /// <summary>
        /// SequenceEqual compares element by element, so a new array holding the same bytes counts
        /// as unchanged and fires nothing.
        /// </summary>
        public bool setAttribute(string attribute, byte[] value)
        {
            MessageFactoryBufferField bof = getField(attribute) as MessageFactoryBufferField;
            if (bof != null)
            {
                if (bof.getValue() == null || !bof.getValue().SequenceEqual(value))
                {
                    bof.setValue(value);
                    fireChange(attribute, value);
                }
                return true;
            }
            return false;
        }
        public byte[] getAttributeBuffer(string attribute)
        {
            MessageFactoryBufferField bof = getField(attribute) as MessageFactoryBufferField;
            return bof != null ? bof.getValue() : null;
        }

        /// <summary>
        /// The getter builds a fresh snapshot keyed by field name. The setter writes each entry
        /// through setValueObject without raising DataChanged, and every key must name an existing
        /// field.
        /// </summary>
        public Dictionary<string, object> AttributeValues
        {
            get
            {
                Dictionary<string, Object> retval = new Dictionary<string, Object>();
                foreach (var item in Fields)
                {
                    retval.Add(item.Name, item.getValueObject());
                }
                return retval;
            }
            set
            {
                foreach (var item in value)
                {
                    getField(item.Key).setValueObject(item.Value);
                }
            }
        }

        private event EventHandler<DataChangedEventArgs> dataChanged;
        /// <summary>
        /// Adding a handler first removes it, so subscribing the same delegate twice still results
        /// in one call per change.
        /// </summary>
        public event EventHandler<DataChangedEventArgs> DataChanged
        {
            add
            {
                dataChanged -= value;
                dataChanged += value;
            }
            remove
            {
                dataChanged -= value;
            }
        }

        /// <summary>
        /// Dispatches on the runtime type to the typed overloads; values of any other type raise no
        /// event.
        /// </summary>
        public void fireChange(string attributeName, object value)
        {
            if (value is long)
            {
                fireChange(attributeName, (long)value);
            }
            else if (value is bool)
            {
                fireChange(attributeName, (bool)value);
            }
            else if (value is string)
            {
                fireChange(attributeName, (string)value);
            }
        }
        /// <summary>
        /// Fills both the general ChangedValue and the typed ChangedValueLong so handlers can
        /// switch on ChangedType. The outer null check skips building the arguments when nobody
        /// listens.
        /// </summary>
        public void fireChange(string attributeName, long value)
        {
            if (dataChanged!=null)
            {
                var ea = new DataChangedEventArgs();
                ea.ChangedKey = attributeName;
                ea.ChangedType = MessageDataChangedType.LONG;
                ea.ChangedValue = value;
                ea.ChangedValueLong = value;
                dataChanged?.Invoke(this, ea);
            }
        }
        public void fireChange(string attributeName, string value)
        {
            if (dataChanged!=null)
            {
                var ea = new DataChangedEventArgs();
                ea.ChangedKey = attributeName;
                ea.ChangedType = MessageDataChangedType.STRING;
                ea.ChangedValue = value;
                ea.ChangedValueString = value;
                dataChanged?.Invoke(this, ea);
            }
        }
        public void fireChange(string attributeName, bool value)
        {
            if (dataChanged != null)
            {
                var ea = new DataChangedEventArgs();
                ea.ChangedKey = attributeName;
                ea.ChangedType = MessageDataChangedType.BOOL;
                ea.ChangedValue = value;
                ea.ChangedValueBool = value;
                dataChanged?.Invoke(this, ea);
            }
        }


        /// <summary>
        /// Built on first access from the fields present at that moment, then reused until a
        /// setDefaultValues with a dictionary changes the defaults.
        /// </summary>
        Dictionary<string, DataInfoAttribute> attributes = null;
        public Dictionary<string, DataInfoAttribute> Attributes
        {
            get
            {
                if (attributes == null)
                {
                    attributes = new Dictionary<string, DataInfoAttribute>();
                    foreach (var item in Fields)
                    {
                        attributes.Add(item.Name, item.getReflectionInfoVariable());
                    }
                }
                return attributes;
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public DataInfoAttribute getAttributeInfo(string name)
        {
            if (Attributes.ContainsKey(name))
            {
                return Attributes[name];
            }
            return null;
        }

        /// <summary>
        /// A null name is looked up as default.
        /// </summary>
        public bool hasDefault(string name)
        {
            if (name == null)
            {
                return DefaultNames.Contains("default");
            }
            else
            {
                return DefaultNames.Contains(name);
            }
        }

        /// <summary>
        /// Throws when the attribute is unknown; otherwise it dispatches on the info's runtime type
        /// and returns that type's getDefault result for the set, with null meaning default. For
        /// number attributes, a set name the field lacks yields null rather than an exception.
        /// </summary>
        public object getDefaultValue(string attributeName, string defaultName = null)
        {
            DataInfoAttribute ia = getAttributeInfo(attributeName);
            if (ia == null)
            {
                throw new Exception("Attribute " + attributeName + " not found!");
            }
            if (defaultName == null)
            {
                defaultName = "default";
            }
            DataInfoBoolAttribute bia = ia as DataInfoBoolAttribute;
            if (bia != null)
            {
                return bia.getDefault(defaultName);
            }
            DataInfoNumberAttribute lia = ia as DataInfoNumberAttribute;
            if (lia != null)
            {
                return lia.getDefault(defaultName);
            }
            DataInfoStringAttribute sia = ia as DataInfoStringAttribute;
            if (sia != null)
            {
                return sia.getDefault(defaultName);
            }
            DataInfoBufferAttribute bufia = ia as DataInfoBufferAttribute;
            if (bufia != null)
            {
                return bufia.getDefault(defaultName);
            }
            throw new Exception("Unknown attribute type: " + attributeName + " not found!");
        }

        /// <summary>
        /// Yields one entry per attribute info of the four known kinds; number entries for a set
        /// the field lacks come out as null.
        /// </summary>
        public Dictionary<string, object> getDefaultValues(string defaultName = null)
        {
            Dictionary<string, object> retval = new Dictionary<string, object>();
            if (defaultName == null)
            {
                defaultName = "default";
            }
            foreach (DataInfoAttribute ia in Attributes.Values)
            {
                DataInfoBoolAttribute bia = ia as DataInfoBoolAttribute;
                if (bia != null)
                {
                    retval.Add(ia.Name, bia.getDefault(defaultName));
                }
                DataInfoNumberAttribute lia = ia as DataInfoNumberAttribute;
                if (lia != null)
                {
                    retval.Add(ia.Name, lia.getDefault(defaultName));
                }
                DataInfoStringAttribute sia = ia as DataInfoStringAttribute;
                if (sia != null)
                {
                    retval.Add(ia.Name, sia.getDefault(defaultName));
                }
                DataInfoBufferAttribute bufia = ia as DataInfoBufferAttribute;
                if (bufia != null)
                {
                    retval.Add(ia.Name, bufia.getDefault(defaultName));
                }
            }

            return retval;
        }
        /// <summary>
        /// Writes defaults, not current values: with defaultName null it sets each field's
        /// DefaultValue property, otherwise the named entry in its Defaults dictionary.
        /// attributePrefix is prepended before lookup, so prefix ch1. with key gain looks up field
        /// ch1.gain. Unknown names throw, and each value is unboxed to the field's exact type, so
        /// an int given for a number field throws InvalidCastException. Entries handled before a
        /// failure stay applied.
        /// </summary>
        public void setDefaultValues(Dictionary<string, object> values, string defaultName = null, string attributePrefix = "")
        {
            foreach (var item in values)
            {
                var f = getField(attributePrefix+item.Key);
                if (f == null)
                {
                    throw new Exception("Unknown attribute " + attributePrefix + item.Key);
                }
                var bf = f as MessageFactoryBoolField;
                if (bf != null)
                {
                    if (defaultName == null)
                    {
                        bf.DefaultValue = (bool)item.Value;
                    }
                    else
                    {
                        bf.Defaults[defaultName] = (bool)item.Value;
                    }

                }
                else
                {
                    var nf = f as MessageFactoryNumberField;
                    if (nf != null)
                    {
                        if (defaultName == null)
                        {
                            nf.DefaultValue = (long)item.Value;
                        }
                        else
                        {
                            nf.Defaults[defaultName] = (long)item.Value;
                        }
                    }
                    else
                    {
                        var sf = f as MessageFactoryStringField;
                        if (sf != null)
                        {
                            if (defaultName == null)
                            {
                                sf.DefaultValue = (string)item.Value;
                            }
                            else
                            {
                                sf.Defaults[defaultName] = (string)item.Value;
                            }
                        }
                        else
                        {
                            var buffer = f as MessageFactoryBufferField;
                            if (buffer != null)
                            {
                                if (defaultName == null)
                                {
                                    buffer.DefaultValue = (byte[])item.Value;
                                }
                                else
                                {
                                    buffer.Defaults[defaultName] = (byte[])item.Value;
                                }
                            }
                            else
                            {
                                throw new Exception("Type mismatch");
                            }

                        }

                    }
                }
                
            }
            // The attribute infos hold copies of the defaults, so they are built anew.
            attributes = null;
            if (!DefaultNames.Contains(defaultName ?? "default"))
            {
                DefaultNames.Add(defaultName ?? "default");
            }
        }

        /// <summary>
        /// Makes each field's current value its original, so IsChanged turns false and Changes
        /// becomes empty.
        /// </summary>
        public void commit()
        {
            foreach (var item in Fields)
            {
                item.commit();
            }
        }

        /// <summary>
        /// Restores every field to the value it had at the last commit.
        /// </summary>
        public void rollback()
        {
            foreach (var item in Fields)
            {
                item.rollback();
            }
        }
        /// <summary>
        /// Stops at the first changed field it finds.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                foreach (var f in Fields)
                {
                    if (f.isChanged()) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Maps each changed field's name to a pair of original value and current value.
        /// </summary>
        public Dictionary<string, Tuple<object, object>> Changes
        {
            get
            {
                var retval = new Dictionary<string, Tuple<object, object>>();
                foreach (var f in Fields)
                {
                    if (f.isChanged())
                    {
                        retval.Add(f.Name, new Tuple<object, object>(f.getOrginalValueObject(), f.getValueObject()));
                    }
                }
                return retval;
            }
        }


        /// <summary>
        /// Writes one name=value line per field, each ending in \n: strings in double quotes, bools
        /// as true or false, numbers in decimal.
        /// </summary>
        public string export()
        {
            var retval = new StringBuilder();
            foreach (MessageFactoryField f in Fields)
            {
                var val = f.getValueObject();
                if (val is string)
                {
                    retval.Append(f.Name + "=\"" + (string)val + "\"" + "\n");
                }
                else if (val is bool)
                {
                    retval.Append(f.Name + "=" + (((bool)val) ? "true" : "false") + "\n");
                }
                else if (val is long)
                {
                    retval.Append(f.Name + "=" + ((long)val).ToString() + "\n");
                }
            }
            return retval.ToString();
        }
        /// <summary>
        /// WriteAllText replaces any existing file with the exported text.
        /// </summary>
        public void exportFile(string filename)
        {
            File.WriteAllText(filename, export());
        }

        /// <summary>
        /// The archive must already exist, since FileMode.Open throws otherwise. Any entry with the
        /// same name is deleted first, so the archive ends up with exactly one copy, and the update
        /// is written out when the archive is disposed.
        /// </summary>
        public void exportToExistingZIP(string zipPath, string filename)
        {
            string data = export();
            using (FileStream zipToOpen = new FileStream(zipPath, FileMode.Open, FileAccess.ReadWrite))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                {
                    //remove existing file
                    ZipArchiveEntry existing = archive.GetEntry(filename);
                    existing?.Delete();
                    //add config file
                    ZipArchiveEntry readmeEntry = archive.CreateEntry(filename, CompressionLevel.Optimal);
                    using (Stream writer = readmeEntry.Open())
                    using (StreamWriter writerS = new StreamWriter(writer))
                    {
                        writerS.Write(data);
                    }
                }
            }
        }

        /// <summary>
        /// Resets values to a default set before parsing, so fields missing from the text end up at
        /// their defaults rather than their previous values. A named set that some field lacks
        /// throws out of import. Without a name, a missing default entry is swallowed, but fields
        /// after the failing one keep their previous values.
        /// </summary>
        public ReflectionImportResult import(string importData, string defaultName = null)
        {
            var retval = new ReflectionImportResult();
            retval.DefaultsAvailable = false;
            retval.Loaded = new List<string>();
            retval.Missing = new List<string>();
            retval.Unknown = new List<string>();
            retval.Errors = new List<string>();
            //set defaults
            if (!string.IsNullOrEmpty(defaultName))
            {
                setDefaultValues(defaultName);
            }
            else
            {
                try
                {
                    setDefaultValues();
                }
                catch
                {
                }
            }
            // Lines are split on \n with empty lines dropped, and the Trim calls below also remove
            // a trailing \r, so CRLF text works. Lines without = are skipped silently, and only
            // the first = splits, so a value may itself contain =.
            foreach (var line in importData.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split(new char[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    var attrName = parts[0].Trim();
                    var attrVal = parts[1].Trim();
                    // true and false, in any case, go to a bool field first and otherwise to a
                    // number field as 1 or 0; for example enabled=TRUE on a uint8 field stores 1.
                    if (attrVal.ToLower() == "true")
                    {
                        if (setAttribute(attrName, true))
                        {
                            retval.Loaded.Add(attrName);

                        }
                        else if (setAttribute(attrName, 1L))
                        {
                            retval.Loaded.Add(attrName);
                        }
                        else
                        {
                            retval.Errors.Add(attrName);
                        }

                    }
                    else if (attrVal.ToLower() == "false")
                    {
                        if (setAttribute(attrName, false))
                        {
                            retval.Loaded.Add(attrName);
                        }
                        else if (setAttribute(attrName, 0L))
                        {
                            retval.Loaded.Add(attrName);
                        }
                        else
                        {
                            retval.Errors.Add(attrName);
                        }
                    }
                    else if (attrVal.StartsWith("\""))
                    {
                        // Drops the first and last character, the surrounding quotes, so "abc"
                        // becomes abc.
                        attrVal = attrVal.Substring(1, attrVal.Length - 2);
                        if (setAttribute(attrName, attrVal))
                        {
                            retval.Loaded.Add(attrName);
                        }
                        else
                        {
                            retval.Errors.Add(attrName);
                        }
                    }
                    else
                    {
                        // Any other text must parse as a decimal integer; Convert.ToInt64 throws
                        // otherwise, which aborts the whole import with the defaults already
                        // applied.
                        long val = Convert.ToInt64(attrVal);
                        if (setAttribute(attrName, val))
                        {
                            retval.Loaded.Add(attrName);
                        }
                        else
                        {
                            retval.Errors.Add(attrName);
                        }
                    }
                }
            }

            return retval;
        }
        /// <summary>
        /// Reads the whole file as text and hands it to import.
        /// </summary>
        public ReflectionImportResult importFile(string filename, string defaultName = null)
        {
            return import(File.ReadAllText(filename), defaultName);
        }
        /// <summary>
        /// Throws FileNotFoundException for a missing archive and a plain Exception when the named
        /// entry is absent; otherwise it reads the entry as text and imports it.
        /// </summary>
        public ReflectionImportResult importFileFromZIP(string zipPath, string filename, string defaultName = null)
        {
            if (!File.Exists(zipPath))
            {
                throw new FileNotFoundException(zipPath);
            }
            using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
            {
                if (fs == null)
                {
                    throw new Exception("Cannot open ZIP file: " + zipPath);
                }
                using (ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry readmeEntry = archive.GetEntry(filename);
                    if (readmeEntry != null)
                    {
                        using (Stream stream = readmeEntry.Open())
                        {
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                string data = sr.ReadToEnd();
                                return import(data, defaultName);
                            }
                        }
                    }
                    throw new Exception("File not found " + filename + " in zip " + zipPath);
                }
            }
        }

        private event EventHandler<DataEventArgs> dataEvent;

        /// <summary>
        /// Raised with DATA_SET after bulk loads; follows the same one-call-per-delegate
        /// subscription rule as DataChanged.
        /// </summary>
        public event EventHandler<DataEventArgs> DataEvent
        {
            add
            {
                dataEvent -= value;
                dataEvent += value;
            }

            remove
            {
                dataEvent -= value;
            }
        }
    }
}
