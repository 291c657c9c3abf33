/*
 * Holds one integer value whose wire width and signedness come from the Type string, such as uint8
 * or int32. fromBuffer, getBuffer and getSize each branch on Type on their own. MinValue, MaxValue
 * and Values describe the allowed values only for the reflection info, while Defaults and
 * OrginalValue support default sets and change tracking the same way as the bool field.
 */
using BrameLix.convert;
using BrameLix.data;
using BrameLix.reflection;
using System;
using System.Collections.Generic;

namespace BrameLix.messagefactory
{
	public class MessageFactoryNumberField:MessageFactoryField
	{
        public long Value
        {
            get;
            set;
        }
        public long OrginalValue
        {
            get;
            private set;
        }        
        /// <summary>
        /// Optional lower bound; when null, getMinValue falls back to the limit of Type. setValue
        /// does not enforce it.
        /// </summary>
        public long? MinValue
        {
            get;
            set;            
        }
        public long? MaxValue
        {
            get;
            set;            
        }
        /// <summary>
        /// Optional list of permitted values, exposed only as a constraint in the reflection info.
        /// </summary>
        public long[] Values
        {
            get;
            set;
        }
        public Dictionary<string, long> Defaults
        {
            get;
            set;            
        } = new Dictionary<string, long>();
        public long? DefaultValue
        {
            get;
            set;
        }

        public void setValue(long val)
        {
            Value = val;
        }
        public long getValue()
        {
            return Value;
        }
        public override object getValueObject()
        {
            return Value;
        }

        /// <summary>
        /// Only a boxed long is accepted, so a boxed int throws ArgumentException.
        /// </summary>
        public override void setValueObject(object value)
        {
            if (!(value is long))
            {
                throw new ArgumentException("Argument is from wrong type!");
            }
            setValue((long)value);
        }
        public override object getOrginalValueObject()
        {
            return OrginalValue;
        }

        /// <summary>
        /// The bounds check uses getSize; a uint16 at position 3 of a 4-byte buffer needs 3 + 2 = 5
        /// bytes and throws. For a Type none of the branches match, getSize is 0, so no byte is
        /// consumed and Value stays unchanged.
        /// </summary>
        public override int fromBuffer(byte[] buffer, int position)
        {
            if (position + getSize() > buffer.Length)
            {
                throw new Exception("buffersize(" + buffer.Length.ToString() + " bytes) to small for message(" + getSize().ToString() + " bytes)");
            }
            if (Type == "uint8")
            {
                Value = NumberConvert.getUInt8(buffer, position);
            }
            if (Type == "int8")
            {
                Value = NumberConvert.getInt8(buffer, position);
            }
            if (Type == "uint16")
            {
                Value = NumberConvert.getUInt16(buffer, position);
            }
            if (Type == "int16")
            {
                Value = NumberConvert.getInt16(buffer, position);
            }
            if (Type == "uint32")
            {
                Value = NumberConvert.getUInt32(buffer, position);
            }
            if (Type == "int32")
            {
                Value = NumberConvert.getInt32(buffer, position);
            }
            if (Type == "uint64")
            {
                Value = (long)NumberConvert.getUInt64(buffer, position);
            }
            if (Type == "int64")
            {
                Value = NumberConvert.getInt64(buffer, position);
            }
            position += getSize();
            return position;
        }

        /// <summary>
        /// Narrows Value to int before encoding; a Type that matches no branch produces an empty
        /// array.
        /// </summary>
        public override byte[] getBuffer()
        {
            byte[] retval;
            List<byte> list = new List<byte>();
            if (Type == "uint8")
            {
                list.AddRange(NumberConvert.toBufferUInt8((int)Value));
            }
            if (Type == "int8")
            {
                list.AddRange(NumberConvert.toBufferInt8((int)Value));
            }
            if (Type == "uint16")
            {
                list.AddRange(NumberConvert.toBufferUInt16((int)Value));
            }
            if (Type == "int16")
            {
                list.AddRange(NumberConvert.toBufferInt16((int)Value));
            }
            if (Type == "uint32")
            {
                list.AddRange(NumberConvert.toBufferUInt32((long)(int)Value));
            }
            if (Type == "int32")
            {
                list.AddRange(NumberConvert.toBufferInt32((long)(int)Value));
            }
            if (Type == "uint64")
            {
                list.AddRange(NumberConvert.toBufferUInt64((ulong)Value));
            }
            if (Type == "int64")
            {
                list.AddRange(NumberConvert.toBufferInt64(Value));
            }
            retval = list.ToArray();
            return retval;

        }

        /// <summary>
        /// MinValue wins when set; otherwise the per-type limit applies, and DataType throws for a
        /// Type it does not know.
        /// </summary>
        public long getMinValue()
        {
            var retval = MinValue ?? DataType.getMinValue(Type);
            return retval;
        }

        /// <summary>
        /// MaxValue wins when set; otherwise the per-type limit, e.g. 65535 for uint16.
        /// </summary>
        public long getMaxValue()
        {
            var retval = MaxValue ?? DataType.getMaxValue(Type);
            return retval;
        }

        public long getDefaultValue()
        {
            return DefaultValue.Value;
        }

        /// <summary>
        /// Width in bytes per Type; any name not listed gives 0.
        /// </summary>
        public override int getSize()
        {
            int retval = 0;
            if (Type == "uint8" || Type =="int8")
            {
                retval = 1;
            }
            if (Type == "uint16" || Type == "int16")
            {
                retval = 2;
            }
            if (Type == "uint32" || Type == "int32")
            {
                retval = 4;
            }
            if (Type == "uint64" || Type == "int64")
            {
                retval = 8;
            }            
            return retval;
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
            if (!Defaults.ContainsKey(name)) {
                if (name == "default" && DefaultValue != null) { Value = DefaultValue.Value; return; }
                throw new Exception("Default '" + name + "' not available");
            }
            Value = Defaults[name];
        }
		

		/// <summary>
		/// Publishes DefaultValue under default, followed by the Defaults entries, whose own default
		/// takes its place, as in setDefaultValues. When both
		/// MinValue and MaxValue are set, the range constraint replaces any values constraint, so
		/// at most one constraint is reported; a single bound on its own yields no range.
		/// </summary>
		public override DataInfoAttribute getReflectionInfoVariable()
		{
			var retval = new DataInfoNumberAttribute();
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
			if (Values!=null)
			{
				var constraint = new DataInfoValuesConstraint();
				constraint.Values = new List<long>();
				constraint.Values.AddRange(Values);
				retval.Constraint = constraint;
			}
			if (MinValue!=null && MaxValue!=null)
			{
				var constraint = new DataInfoRangeConstraint();
				constraint.Min = MinValue.Value;
				constraint.Max = MaxValue.Value;
				retval.Constraint = constraint;
			}
			return retval;
		}

        /// <summary>
        /// The Values array and Defaults dictionary are shared with the clone, and OrginalValue
        /// starts at 0, so a clone with a nonzero value reports isChanged until committed.
        /// </summary>
        public override MessageFactoryField Clone()
        {
            return new MessageFactoryNumberField()

            {
                Name = Name,
                Type = Type,
                Value = Value,
                MinValue = MinValue,
                MaxValue = MaxValue,
                Values = Values,
                DefaultValue = DefaultValue,
                Defaults = Defaults
            };

        }
        /// <summary>
        /// After this call isChanged is false until Value is set again.
        /// </summary>
        public override void commit()
        {
            OrginalValue = Value;
        }

        public override void rollback()
        {
            Value = OrginalValue;
        }
        public override bool isChanged()
        {
            return Value != OrginalValue;
        }

    }
}
