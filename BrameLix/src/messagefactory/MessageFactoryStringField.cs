/*
 * Holds one fixed-size text field of a message. Its value is capped at Size characters, decoded
 * from and encoded into a range of Size bytes, and compared with a committed copy to track edits.
 * fromBuffer and getBuffer use ASCII only when Encoding is exactly ASCII, and UTF-8 otherwise,
 * including when Encoding is null. Named default sets filled by MessageFactory.load are applied
 * through setDefaultValues.
 */
using System;
using System.Collections.Generic;
using BrameLix.convert;
using BrameLix.data;

namespace BrameLix.messagefactory
{
    public class MessageFactoryStringField : MessageFactoryField
    {
        public string Encoding { get; set; }

        public int Size { get; set; }

        private string _value;

        public string Value
        {
            get { return _value; }
            // Truncates to Size characters, not bytes: with Size 4, ABCDEF becomes ABCD. Null is
            // kept as null.
            set
            {
                if (value == null)
                {
                    _value = null;
                }
                else
                {
                    if (value.Length > Size)
                    {
                        _value = value.Substring(0, Size);
                    }
                    else
                    {
                        _value = value;
                    }
                }
            }
        }

        public override object getValueObject()
        {
            return Value;
        }

        public override void setValueObject(Object value)
        {
            // null also fails the is check, so it is rejected here rather than clearing the value.
            if (!(value is string))
            {
                throw new ArgumentException("Argument is from wrong type!");
            }

            setValue((string)value);
        }

        public override object getOrginalValueObject()
        {
            return OrginalValue;
        }

        public string OrginalValue { get; private set; }

        public Dictionary<string, string> Defaults { get; set; } = new Dictionary<string, string>();

        public string DefaultValue { get; set; }

        public void setValue(string val)
        {
            Value = val;
        }

        public string getValue()
        {
            return Value;
        }

        public override int fromBuffer(byte[] buffer, int position)
        {
            // Needs Size bytes starting at position: with a 10-byte buffer, position 6 and Size 8,
            // 14 exceeds 10 and the call throws.
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length + " bytes) to small for message(" + getSize() +
                                    " bytes)");
            }

            if (Encoding == "ASCII")
            {
                // The decoded text passes through the Value setter, so it is also capped at Size
                // characters.
                Value = NumberConvert.getStringASCII(buffer, position, Size);
            }
            else
            {
                Value = NumberConvert.getStringUTF8(buffer, position, Size);
            }

            // Returns the position just past this field, so the caller can read the next field
            // from there.
            position += getSize();
            return position;
        }

        public override byte[] getBuffer()
        {
            List<byte> result = new List<byte>();

            if (Encoding == "ASCII")
            {
                result.AddRange(NumberConvert.toBufferStringASCII(Value, Size));
            }
            else
            {
                result.AddRange(NumberConvert.toBufferStringUTF8(Value, Size));
            }


            return result.ToArray();
        }

        public string getDefaultValue()
        {
            return DefaultValue;
        }

        public override int getSize()
        {
            return Size;
        }

        /// <summary>
        /// null or empty selects default, which is DefaultValue where Defaults has no entry of that
        /// name; an unknown name throws.
        /// </summary>
        public override void setDefaultValues(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "default";
            }

            if (!Defaults.ContainsKey(name))
            {
                if (name == "default" && DefaultValue != null) { Value = DefaultValue; return; }
                throw new Exception("Default '" + name + "' not available");
            }

            Value = Defaults[name];
        }

        public override DataInfoAttribute getReflectionInfoVariable()
        {
            DataInfoStringAttribute info = new DataInfoStringAttribute();
            info.Name = this.Name;
            info.Type = this.Type;
            info.Size = this.Size;

            // DefaultValue is listed first under the key default, followed by every named set; an entry
            // default of Defaults takes its place, as in setDefaultValues.
            if (DefaultValue != null)
            {
                info.Defaults.Add("default", DefaultValue);
            }

            foreach (KeyValuePair<string, string> d in Defaults)
            {
                info.Defaults[d.Key] = d.Value;
            }

            return info;
        }

        public override MessageFactoryField Clone()
        {
            // Size is assigned before Value, so the setter truncates with the copied size. The
            // clone shares the same Defaults dictionary object. Its OrginalValue starts null, so
            // isChanged reports true for a non-null value until commit.
            return new MessageFactoryStringField()
            {
                Name = this.Name, Type = this.Type, Size = this.Size, Value = this.Value,
                DefaultValue = this.DefaultValue,
                Defaults = this.Defaults
            };
        }

        public override void commit()
        {
            OrginalValue = Value;
        }

        public override void rollback()
        {
            // Goes through the setter, so the restored text is capped again at the current Size.
            Value = OrginalValue;
        }

        public override bool isChanged()
        {
            // String != compares contents, so equal text held in different string instances counts
            // as unchanged.
            return Value != OrginalValue;
        }
    }
}
