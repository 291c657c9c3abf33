/*
 * Holds one boolean value carried as a single byte, with named default sets and an original value
 * for change tracking. fromBuffer and getBuffer convert between that byte and Value,
 * setDefaultValues copies an entry out of Defaults, and commit, rollback and isChanged compare
 * Value with OrginalValue.
 */
using BrameLix.convert;
using BrameLix.data;
using BrameLix.reflection;
using System;
using System.Collections.Generic;

namespace BrameLix.messagefactory
{
	public class MessageFactoryBoolField:MessageFactoryField
	{
        public bool Value
        {
            get;
            set;
        }
        public bool OrginalValue
        {
            get;
            private set;
        }
        public Dictionary<string,bool> Defaults
        {
            get;
            set;            
        } = new Dictionary<string, bool>();
        public bool? DefaultValue
        {
            get;
            set;
        }

        public void setValue(bool val)
        {
            Value = val;
        }
        public bool getValue()
        {
            return Value;
        }
        public override object getValueObject()
        {
            return Value;
        }

        /// <summary>
        /// Accepts only a boxed bool; any other value throws ArgumentException.
        /// </summary>
        public override void setValueObject(object value)
        {
            if (!(value is bool))
            {
                throw new ArgumentException("Argument is from wrong type!");
            }
            setValue((bool)value);
        }
        public override object getOrginalValueObject()
        {
            return OrginalValue;
        }

        /// <summary>
        /// Only the byte value 1 reads as true, so 0, 2 and 255 all read as false. Throws when
        /// position + 1 would pass the end of the buffer.
        /// </summary>
        public override int fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            Value = NumberConvert.getUInt8(buffer, position)==1;
            position += getSize();
            return position;
        }

        public override byte[] getBuffer()
        {
            byte[] retval;
            List<byte> list = new List<byte>();
            list.AddRange(NumberConvert.toBufferUInt8(this.Value ? 1 : 0));
            retval = list.ToArray();
            return retval;

        }

        /// <summary>
        /// Throws InvalidOperationException when DefaultValue has not been set.
        /// </summary>
        public bool getDefaultValue()
        {
            return DefaultValue.Value;
        }

        public override int getSize()
        {
            return 1;
        }


        /// <summary>
        /// A null or empty name means default, which is DefaultValue where Defaults has no entry of
        /// that name; a missing entry throws.
        /// </summary>
        public override void setDefaultValues(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "default";
            }
            if (!Defaults.ContainsKey(name))
            {
                if (name == "default" && DefaultValue != null) { Value = DefaultValue.Value; return; }
                throw new Exception("Default '" + name + "' not available");
            }
            Value = Defaults[name];
        }
		


		/// <summary>
		/// Publishes DefaultValue under default, then every entry of Defaults, whose own default
		/// takes its place, as in setDefaultValues.
		/// </summary>
		public override DataInfoAttribute getReflectionInfoVariable()
		{
			var retval = new DataInfoBoolAttribute();
			retval.Name = Name;
			retval.Type = Type;
			if (DefaultValue!=null)
			{
				retval.Defaults.Add("default", DefaultValue.Value);
			}
			foreach (var item in Defaults)
			{
                retval.Defaults[item.Key] = item.Value;
			}
			
			return retval;
		}

        /// <summary>
        /// Defaults is shared with the clone, and OrginalValue starts at false, so a clone of a
        /// true field reports isChanged until it is committed.
        /// </summary>
        public override MessageFactoryField Clone()
        {
            return new MessageFactoryBoolField() { Name = this.Name,Type=Type, Value=Value, DefaultValue=DefaultValue, Defaults=Defaults };
        }

        public override void commit()
        {
            OrginalValue = Value;
        }

        public override void rollback()
        {
            Value=OrginalValue;
        }
        public override bool isChanged()
        {
            return Value != OrginalValue;
        }
    }
}
