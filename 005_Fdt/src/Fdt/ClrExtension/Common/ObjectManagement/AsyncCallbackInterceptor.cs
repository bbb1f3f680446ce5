/*
 * Connects local asynchronous callbacks to a remote caller. The delegates it hands out forward
 * completion and progress notifications through the reverse-invoke proxy, keyed by the Id of the
 * async-result reference given to the constructor. On completion, the IAsyncResult is first
 * registered in the managed object table under that reference, and only then is the remote side
 * notified with its IsCompleted flag. Generic progress callbacks are built by closing
 * ProgressCallbackImpl<T> over a type known only at run time, because the delegate type depends on
 * the progress-info type.
 */
using System;

using Fdt;
using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement
{
  class AsyncCallbackInterceptor
  {
    readonly IReverseInvokeProxy _reverseInvokeProxy;
    readonly ManagedObjectTable _managedObjectTable;
    readonly ObjectReference _asyncResultReference;

    public AsyncCallbackInterceptor(IReverseInvokeProxy reverseInvokeProxy, ManagedObjectTable managedObjectTable, ObjectReference asyncResultReference)
    {
      _reverseInvokeProxy = reverseInvokeProxy;
      _managedObjectTable = managedObjectTable;
      _asyncResultReference = asyncResultReference;
    }

    /// <summary>
    /// Converts the private method group to an AsyncCallback bound to this instance, so every
    /// delegate returned shares the same reference and table.
    /// </summary>
    public AsyncCallback GetAsyncCallback()
    {
      return AsyncCallback;
    }

    public Delegate GetProgressCallback()
    {
      return new ProgressCallback(ProgressCallback);
    }

    private void ProgressCallback(ProgressInfo progressInfo, object asyncState)
    {
      _reverseInvokeProxy.InvokeProgressCallback(_asyncResultReference.Id, progressInfo);
    }

    /// <summary>
    /// For a progressInfoType of int, this closes ProgressCallbackImpl&lt;int&gt; and returns a
    /// ProgressCallback&lt;int&gt;; Activator.CreateInstance relies on the nested class's implicit
    /// parameterless constructor.
    /// </summary>
    public Delegate GetProgressCallback(Type progressInfoType)
    {
      Type closedType = typeof(ProgressCallbackImpl<>).MakeGenericType(progressInfoType);

      ProgressCallbackImpl impl = (ProgressCallbackImpl)Activator.CreateInstance(closedType);

      return impl.GetDelegate(_reverseInvokeProxy, _asyncResultReference.Id);
    }

    private void AsyncCallback(IAsyncResult asyncResult)
    {
      if (asyncResult == null)
        throw new ArgumentNullException("asyncResult");

      // The result is added to the table before the notification goes out, so it is already
      // registered under the reference when the remote side hears of it.
      _managedObjectTable.AddLocalObject(asyncResult, _asyncResultReference);
      _reverseInvokeProxy.InvokeAsyncCallback(_asyncResultReference.Id, asyncResult.IsCompleted);
    }

    #region Generic Stuff

    /// <summary>
    /// The non-generic base lets GetProgressCallback call GetDelegate without knowing TProgressInfo
    /// at compile time.
    /// </summary>
    abstract class ProgressCallbackImpl
    {
      public abstract Delegate GetDelegate(IReverseInvokeProxy reverseInvokeProxy, Guid asyncInvokeId);
    }

    class ProgressCallbackImpl<TProgressInfo> : ProgressCallbackImpl
    {
      IReverseInvokeProxy _reverseInvokeProxy;
      Guid _asyncInvokeId;

      /// <summary>
      /// Stores the proxy and id on this instance; a fresh instance is created for each
      /// GetProgressCallback(Type) call, so delegates do not share state.
      /// </summary>
      public override Delegate GetDelegate(IReverseInvokeProxy reverseInvokeProxy, Guid asyncInvokeId)
      {
        _reverseInvokeProxy = reverseInvokeProxy;
        _asyncInvokeId = asyncInvokeId;

        return new ProgressCallback<TProgressInfo>(ProgressCallback);
      }

      private void ProgressCallback(ProgressInfo<TProgressInfo> progressInfo, object asyncState)
      {
        _reverseInvokeProxy.InvokeProgressCallback(_asyncInvokeId, progressInfo);
      }
    }

    #endregion
  }
}
