using System;
using System.Runtime.Serialization;

namespace Fdt.ClrExtension.Exceptions
{
   /// <summary>
   /// A failure of the CLR extension itself, or a remote exception that could not be rebuilt.
   /// </summary>
   [Serializable]
   public class ClrExtensionException : Exception
   {
      public ClrExtensionException(String message) : base(message)
      {
      }

      public ClrExtensionException(String message, Exception innerException) : base(message, innerException)
      {
      }

      protected ClrExtensionException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}

namespace Fdt.ClrExtension.Common.Exceptions
{
   /// <summary>
   /// A call that reached the other side for an object it no longer knows.
   /// </summary>
   [Serializable]
   public class RemoteCallException : Exception
   {
      public RemoteCallException(String message) : base(message)
      {
      }

      protected RemoteCallException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
   }
}
