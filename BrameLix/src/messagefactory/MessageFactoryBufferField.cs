/*
 * Models a fixed-size raw byte field in a message layout, with a working value, a committed value
 * and named defaults. The Value setter copies every array it receives and cuts it to Size.
 * fromBuffer, setValue, setDefaultValues and rollback all assign through that setter. commit
 * records the current Value as the original, and isChanged compares the two.
 * getReflectionInfoVariable turns the field's name, type, size and defaults into a
 * DataInfoBufferAttribute.
 */
using BrameLix.data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameLix.messagefactory
{
    public class MessageFactoryBufferField : MessageFactoryField
    {
        public int Size { get; set; }
        private byte[] _value;
        public byte[] Value
        {
            get => _value;
            set
            {
                // Null clears the value, since there is nothing to copy.
                if (value == null)
                {
                    this._value = null;
                    return;
                }
                else if (value.Length > this.Size)
                {
                    // Longer input is cut to its first Size bytes: with Size 4, a six-byte array
                    // keeps only bytes 0 to 3. The cut uses Size as it stands at the moment of
                    // assignment.
                    this._value = new byte[this.Size];
                    Array.Copy(value, this._value, this.Size);
                }
                else
                {
                    // Shorter input is copied at its own length and not padded to Size.
                    this._value = new byte[value.Length];
                    Array.Copy(value, this._value, value.Length);
                }
            }
        }
        public override object getValueObject()
        {
            return this.Value;
        }

        public override void setValueObject(object value)
        {
            // Only a byte array is accepted; null also fails this test and throws.
            if (!(value is byte[])) throw new ArgumentException("Argument is from wrong type!");
            this.setValue((byte[])value);
        }

        public override object getOrginalValueObject()
        {
            return this.OrginalValue;
        }

        public byte[] OrginalValue { get; private set; }
        public byte[] DefaultValue { get; set; }
        public Dictionary<string, byte[]> Defaults { get; set; } = new Dictionary<string, byte[]>();
        public void setValue(byte[] val)
        {
            this.Value = val;
        }
        public byte[] getValue()
        {
            return this.Value;
        }

        public override int fromBuffer(byte[] buffer, int position)
        {
            // At least Size bytes must remain from position.
            if (position + this.getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            // Takes the whole rest of the buffer; the setter then trims it to Size bytes, which
            // the check above guarantees are present.
            this.Value = buffer.Skip(position).ToArray();
            position += this.getSize();
            // Returns the offset just after this field, so the next field can be read from there.
            return position;
        }
        public override byte[] getBuffer()
        {
            // Returns the stored array itself, not a copy.
            return this.Value;
        }
        public byte[] getDefaultValue()
        {
            return this.DefaultValue;
        }
        public override int getSize()
        {
            return this.Size;
        }

        public override void setDefaultValues(string name)
        {
            // A null or empty name selects the "default" entry, which is DefaultValue where Defaults
            // has none; a name that is absent throws.
            if (string.IsNullOrEmpty(name))
                name = "default";
            if (!this.Defaults.ContainsKey(name))
            {
                if (name == "default" && this.DefaultValue != null) { this.Value = this.DefaultValue; return; }
                throw new Exception("Default '" + name + "' not available");
            }
            this.Value = this.Defaults[name];
        }

        public override data.DataInfoAttribute getReflectionInfoVariable()
        {
            var attribute = new DataInfoBufferAttribute();
            attribute.Name = this.Name;
            attribute.Type = this.Type;
            attribute.Size = this.Size;
            // DefaultValue is offered under the name "default", ahead of the named Defaults; an entry
            // "default" of Defaults takes its place, as in setDefaultValues.
            if (this.DefaultValue != null)
                attribute.Defaults.Add("default", this.DefaultValue);
            foreach (var def in this.Defaults)
                attribute.Defaults[def.Key] = def.Value;
            return attribute;
        }

        public override MessageFactoryField Clone()
        {
            // The clone shares the DefaultValue array and the Defaults dictionary with this field,
            // and OrginalValue is not carried over.
            return new MessageFactoryBufferField()
            {
                Name = this.Name,
                Type = this.Type,
                Value = this.Value,
                Size = this.Size,
                DefaultValue = this.DefaultValue,
                Defaults = this.Defaults
            };
        }

        public override void commit()
        {
            // Stores the same array reference as Value, so isChanged is false right after a
            // commit.
            this.OrginalValue = this.Value;
        }
        public override void rollback()
        {
            this.Value = this.OrginalValue;
        }
        public override bool isChanged()
        {
            // Compares contents, since rollback copies the original through the Value setter.
            if (this.Value == null || this.OrginalValue == null) return this.Value != this.OrginalValue;
            return !this.Value.SequenceEqual(this.OrginalValue);
        }
    }
}
