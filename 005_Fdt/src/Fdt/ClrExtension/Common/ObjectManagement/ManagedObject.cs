/*
 * Abstract base that pairs a managed object with the ObjectReference identifying it; subclasses
 * supply the object through GetObject.
 */
using System;
using Fdt.ClrExtension.Common.Messages;


namespace Fdt.ClrExtension.Common.ObjectManagement
{
    internal abstract class ManagedObject
    {
        public abstract Object GetObject();
        public ObjectReference Reference { get; private set; }


        protected ManagedObject(Type interfaceType)
        {
            Reference = new ObjectReference(interfaceType);
        }

        protected ManagedObject(ObjectReference objectReference)
        {
            Reference = objectReference;
        }

        /// <summary>
        /// The default result is false; ManagedLocalObject overrides it.
        /// </summary>
        public virtual bool Release()
        {
            return false;
        }

    }
}
