/*
 * Base type for message fields: it carries only Name and Type, and every operation throws
 * NotSupportedException unless a subclass overrides it, so a plain instance supports nothing
 * beyond its two properties.
 */
using System;
using BrameLix.data;

namespace BrameLix.messagefactory
{
    public class MessageFactoryField
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public virtual object getValueObject()
        {
            throw new NotSupportedException();
        }

        public virtual void setValueObject(Object value)
        {
            throw new NotSupportedException();
        }

        public virtual object getOrginalValueObject()
        {
            throw new NotSupportedException();
        }

        public virtual MessageFactoryField Clone()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overrides read getSize bytes starting at position and return the position after them, as
        /// MessageFactoryStringField does.
        /// </summary>
        public virtual int fromBuffer(byte[] buffer, int position)
        {
            throw new NotSupportedException();
        }

        public virtual byte[] getBuffer()
        {
            throw new NotSupportedException();
        }

        public virtual int getSize()
        {
            throw new NotSupportedException();
        }

        public virtual void setDefaultValues(string name)
        {
            throw new NotSupportedException();
        }

        public virtual DataInfoAttribute getReflectionInfoVariable()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// commit, rollback and isChanged work as a set: commit saves the current value, rollback
        /// restores the saved value, and isChanged compares the current value against it.
        /// </summary>
        public virtual void commit()
        {
            throw new NotSupportedException();
        }

        public virtual void rollback()
        {
            throw new NotSupportedException();
        }

        public virtual bool isChanged()
        {
            throw new NotSupportedException();
        }
    }
}
