/*
 * Stands in for a wrapped container behind thirteen FDT container and DTM event interfaces, so
 * calls made on these interfaces pass through here first. Each member follows one pattern: it logs
 * a "Calling" entry with its arguments, forwards the call to the wrapped object (cast to the
 * matching interface where needed), logs a "Returned from" entry, and on any exception logs the
 * exception text and returns a default of empty string, false or null. Three private trace helpers
 * build the text and pass a LogEvent to the shared EventFileRecorder. The finalizer stops and
 * disposes that recorder and clears the field, which ends logging.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Utility;

namespace FDConfigurator
{
    /// <summary>
    /// Leitet die Aufrufe eines empfangenen IFdtContainer-Objekts weiter und protokolliert jeden Aufruf
    /// mit Parametern, Rückgabewert und Fehlern im EventFileRecorder-Objekt.
    /// </summary>
    [ComVisible(true)] // must be true
    public class InterceptingFdtContainer :
        IFdtContainer,
        IDtmEvents,
        IDtmEvents2,
        IDtmAuditTrailEvents,
        IFdtActiveX,
        IFdtActiveX2,
        IFdtBulkData,
        IFdtDialog,
        IFdtTopology,
        IFdtBtmTopology,
        IDtmRedundancyEvents,
        IDtmSingleDeviceDataAccessEvents,
        IDtmSingleInstanceDataAccessEvents
    {
        private string _dtmId;
        /// <summary>
        /// The wrapped container that receives every forwarded call. It is typed as IFdtContainer,
        /// so each member reaches the other twelve interfaces by casting it. When the object lacks
        /// the target interface, that cast throws InvalidCastException, and the member's catch logs
        /// it like any other failure.
        /// </summary>
        private readonly IFdtContainer _originFdtContainer;
        /// <summary>
        /// Shared recorder for all trace entries. It is not readonly because the finalizer sets it
        /// to null. Every logging path checks for null, so a wrapper built with a null recorder
        /// still forwards calls but writes nothing.
        /// </summary>
        private EventFileRecorder _eventLogger;


        /// <summary>
        /// Stores the arguments without checking them. A null fdtContainer is not rejected here; it
        /// shows up later as a NullReferenceException inside each member's try block, where it is
        /// logged and the default result is returned.
        /// </summary>
        public InterceptingFdtContainer(string dtmId, IFdtContainer fdtContainer, EventFileRecorder eventFileRecorder)
        {
            _dtmId = dtmId;
            _originFdtContainer = fdtContainer;
            _eventLogger = eventFileRecorder;
        }

        /// <summary>
        /// Destruktor stoppt das Logging, damit die Eventfiles ordnungsgemäß geschlossen werden. 
        /// </summary>
        ~InterceptingFdtContainer()
        {
            // Skips the shutdown entirely when no recorder was supplied at construction.
            if (_eventLogger != null)
            {
                // The using block disposes the recorder after StopRecording, whether or not
                // stopping succeeded, so disposal still happens when StopRecording throws.
                using (_eventLogger)
                {
                    // Exceptions from StopRecording are caught here so they do not escape the
                    // finalizer. The empty catch records nothing about the failure.
                    try
                    {
                        _eventLogger.StopRecording();
                    }
                    catch (Exception)
                    { }
                }
                // After this, any later TraceMessageAndPrefix call skips logging instead of
                // writing to the disposed recorder.
                _eventLogger = null;
            }
        }

        #region Interface Callbacks

        #region IFdtContainer

        /// <summary>
        /// This member is the template for all the forwarding members below: read the name, trace
        /// before the call, forward, trace the result, and in a catch log the error and fall back
        /// to the initial value. It takes no arguments, so the entry reads just "Calling
        /// &lt;name&gt;" because TraceCallingFdtInterface drops an empty parameter string.
        /// </summary>
        string IFdtContainer.GetXmlSchemaPath()
        {
            // The method name comes from reflection on the running member, so each log entry names
            // the member that was actually entered.
            string methodName = MethodBase.GetCurrentMethod().Name;
            // This fallback is returned only when the forwarded call throws. If the wrapped
            // container itself returns null, that null is passed on rather than this empty string.
            string value = "";
            try
            {
                // The entry is written before forwarding, so the log shows the attempt even when
                // the call throws. A failed call then appears as a Calling entry followed by the
                // exception entry, with no Returned entry.
                TraceCallingFdtInterface(methodName, string.Empty);
                value = _originFdtContainer.GetXmlSchemaPath();
                // A null or empty path is traced as a bare "Returned from <name>", because
                // TraceEndOfFdtCallback leaves out the return-value suffix for empty text.
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                // Logs the exception message with its Source text in front: Source "Foo" and
                // Message "Bad" give "FooBad". The exception is not rethrown, so the caller only
                // ever sees the empty fallback.
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Example: systemTag "Dev1" with a true result produces the entries "Calling &lt;name&gt;
        /// (systemTag=Dev1)" and "Returned from &lt;name&gt; with return value True".
        /// </summary>
        bool IFdtContainer.LockDataSet(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            // False is also the failure result, so a caller cannot tell an exception from a
            // genuine refusal; only the log shows the difference.
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = _originFdtContainer.LockDataSet(systemTag);
                // value is assigned before this trace runs. If logging the return fails, the catch
                // still leaves the real result in value to be returned.
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Uses the same pattern as LockDataSet. A null systemTag concatenates as empty text, so
        /// the entry then reads "(systemTag=)".
        /// </summary>
        bool IFdtContainer.SaveRequest(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = _originFdtContainer.SaveRequest(systemTag);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Counterpart of LockDataSet with identical logging. Each call is forwarded on its own,
        /// and this wrapper keeps no lock state between LockDataSet and UnlockDataSet.
        /// </summary>
        bool IFdtContainer.UnlockDataSet(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = _originFdtContainer.UnlockDataSet(systemTag);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        #endregion

        #region IDtmEvents

        /// <summary>
        /// Event members return nothing, so TraceEndOfFdtCallback receives string.Empty and the
        /// exit entry has no return value.
        /// </summary>
        void IDtmEvents.OnApplicationClosed(string invokeId)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // The cast on the next line reaches IDtmEvents through the wrapped object. If that
                // object does not implement the interface, InvalidCastException is raised and the
                // catch logs it.
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId);
                ((IDtmEvents)_originFdtContainer).OnApplicationClosed(invokeId);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                // Exceptions in event members are logged and dropped, so whoever raised the event
                // never learns that forwarding failed.
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Two parameters are joined with ", " in the trace, for example "(systemTag=A,
        /// channelPath=B)".
        /// </summary>
        void IDtmEvents.OnChannelFunctionChanged(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", channelPath=" + channelPath);
                ((IDtmEvents)_originFdtContainer).OnChannelFunctionChanged(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The bool is concatenated as its string form, so the flag shows as "success=True" or
        /// "success=False".
        /// </summary>
        void IDtmEvents.OnDownloadFinished(string invokeId, bool success)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", success=" + success);
                ((IDtmEvents)_originFdtContainer).OnDownloadFinished(invokeId, success);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The error text goes into the trace exactly as passed, inside the parentheses of the
        /// Calling entry.
        /// </summary>
        void IDtmEvents.OnErrorMessage(string systemTag, string errorMessage)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", errorMessage=" + errorMessage);
                ((IDtmEvents)_originFdtContainer).OnErrorMessage(systemTag, errorMessage);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// A single-parameter event, traced as "(systemTag=...)" and forwarded with the argument
        /// unchanged.
        /// </summary>
        void IDtmEvents.OnFunctionChanged(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmEvents)_originFdtContainer).OnFunctionChanged(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The Returned entry holds only the method name, not invokeId, so invokeId appears in the
        /// Calling entry alone.
        /// </summary>
        void IDtmEvents.OnInvokedFunctionFinished(string invokeId, bool success)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", success=" + success);
                ((IDtmEvents)_originFdtContainer).OnInvokedFunctionFinished(invokeId, success);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        void IDtmEvents.OnNavigation(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmEvents)_originFdtContainer).OnNavigation(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// onlineState is traced as True or False, for example "(systemTag=A, onlineState=False)".
        /// </summary>
        void IDtmEvents.OnOnlineStateChanged(string systemTag, bool onlineState)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", onlineState=" + onlineState);
                ((IDtmEvents)_originFdtContainer).OnOnlineStateChanged(systemTag, onlineState);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Arguments are forwarded in the order received and are never altered; the wrapper only
        /// records them.
        /// </summary>
        void IDtmEvents.OnParameterChanged(string systemTag, string parameter)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", parameter=" + parameter);
                ((IDtmEvents)_originFdtContainer).OnParameterChanged(systemTag, parameter);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Forwarded after logging. Like every void member here, it writes no return value on exit.
        /// </summary>
        void IDtmEvents.OnPreparedToRelease(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmEvents)_originFdtContainer).OnPreparedToRelease(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Same shape as OnPreparedToRelease; only the forwarded member differs.
        /// </summary>
        void IDtmEvents.OnPreparedToReleaseCommunication(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmEvents)_originFdtContainer).OnPreparedToReleaseCommunication(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The functionCall text is logged verbatim before forwarding.
        /// </summary>
        void IDtmEvents.OnPrint(string systemTag, string functionCall)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", functionCall=" + functionCall);
                ((IDtmEvents)_originFdtContainer).OnPrint(systemTag, functionCall);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// All four arguments are traced in declaration order, for example "(systemTag=A,
        /// title=Load, percent=40, show=True)". Each progress update writes two entries, so
        /// frequent updates grow the log at the same rate.
        /// </summary>
        void IDtmEvents.OnProgress(string systemTag, string title, short percent, bool show)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", title=" + title + ", percent=" + percent + ", show=" + show);
                ((IDtmEvents)_originFdtContainer).OnProgress(systemTag, title, percent, show);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The full response string goes into the Calling entry, so a large response is logged at
        /// full length.
        /// </summary>
        void IDtmEvents.OnScanResponse(string invokeId, string response)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", response=" + response);
                ((IDtmEvents)_originFdtContainer).OnScanResponse(invokeId, response);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Mirrors OnDownloadFinished: invokeId and the success flag are logged, then forwarded.
        /// </summary>
        void IDtmEvents.OnUploadFinished(string invokeId, bool success)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", success=" + success);
                ((IDtmEvents)_originFdtContainer).OnUploadFinished(invokeId, success);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        #endregion

        #region IDtmEvents2

        /// <summary>
        /// The xmldoc argument is logged in full in the Calling entry. The forward casts to
        /// IDtmEvents2, which the wrapped object must also implement for the call to get through.
        /// </summary>
        void IDtmEvents2.OnStateChanged(string systemTag, string xmldoc)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", xmldoc=" + xmldoc);
                ((IDtmEvents2)_originFdtContainer).OnStateChanged(systemTag, xmldoc);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        #endregion

        #region IDtmAuditTrailEvents

        /// <summary>
        /// Records systemTag and the logEntry text in this trace before handing both to the wrapped
        /// object unchanged.
        /// </summary>
        void IDtmAuditTrailEvents.OnAuditTrailEvent(string systemTag, string logEntry)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", logEntry=" + logEntry);
                ((IDtmAuditTrailEvents)_originFdtContainer).OnAuditTrailEvent(systemTag, logEntry);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Returns the wrapped container's answer. False is also what the caller gets when the cast
        /// or the forwarded call throws.
        /// </summary>
        bool IDtmAuditTrailEvents.OnEndTransaction(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                functionCallSuccessfull = ((IDtmAuditTrailEvents)_originFdtContainer).OnEndTransaction(systemTag);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        /// <summary>
        /// This wrapper keeps no transaction state: OnStartTransaction and OnEndTransaction are
        /// forwarded independently of each other.
        /// </summary>
        bool IDtmAuditTrailEvents.OnStartTransaction(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                functionCallSuccessfull = ((IDtmAuditTrailEvents)_originFdtContainer).OnStartTransaction(systemTag);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        #endregion

        #region IFdtActiveX

        /// <summary>
        /// The request is identified by invokeId alone, and the result is traced as True or False.
        /// </summary>
        bool IFdtActiveX.CloseActiveXControlRequest(string invokeId)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId);
                functionCallSuccessfull = ((IFdtActiveX)_originFdtContainer).CloseActiveXControlRequest(invokeId);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        /// <summary>
        /// Logs systemTag and functionCall, then forwards both to the IFdtActiveX side of the
        /// wrapped object.
        /// </summary>
        bool IFdtActiveX.OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", functionCall=" + functionCall);
                functionCallSuccessfull = ((IFdtActiveX)_originFdtContainer).OpenActiveXControlRequest(systemTag, functionCall);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        #endregion

        #region IFdtActiveX2

        /// <summary>
        /// IFdtActiveX2 members cast separately from IFdtActiveX. A wrapped object that has only
        /// the older interface fails these casts and returns false after logging.
        /// </summary>
        bool IFdtActiveX2.CloseChannelActiveXControlRequest(string invokeId)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId);
                functionCallSuccessfull = ((IFdtActiveX2)_originFdtContainer).CloseChannelActiveXControlRequest(invokeId);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        /// <summary>
        /// The channel variant labels its first argument "channelPath=" in the trace, where the
        /// non-channel variants use "systemTag=".
        /// </summary>
        bool IFdtActiveX2.OpenChannelActiveXControlRequest(string channelPath, string functionCall)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "channelPath=" + channelPath + ", functionCall=" + functionCall);
                functionCallSuccessfull = ((IFdtActiveX2)_originFdtContainer).OpenChannelActiveXControlRequest(channelPath, functionCall);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        bool IFdtActiveX2.OpenDialogActiveXControlRequest(string systemTag, string functionCall)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", functionCall=" + functionCall);
                functionCallSuccessfull = ((IFdtActiveX2)_originFdtContainer).OpenDialogActiveXControlRequest(systemTag, functionCall);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        bool IFdtActiveX2.OpenDialogChannelActiveXControlRequest(string channelPath, string functionCall)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "channelPath=" + channelPath + ", functionCall=" + functionCall);
                functionCallSuccessfull = ((IFdtActiveX2)_originFdtContainer).OpenDialogChannelActiveXControlRequest(channelPath, functionCall);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        #endregion

        #region IFdtBulkData

        /// <summary>
        /// Path results are traced verbatim as the return value. An empty result drops the suffix,
        /// so an empty path and a null path produce the same exit entry.
        /// </summary>
        string IFdtBulkData.GetInstanceRelatedPath(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtBulkData)_originFdtContainer).GetInstanceRelatedPath(systemTag);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        string IFdtBulkData.GetProjectRelatedPath(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtBulkData)_originFdtContainer).GetProjectRelatedPath(systemTag);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        #endregion

        #region IFdtDialog

        /// <summary>
        /// The Calling entry is written before forwarding, so the request is logged even before the
        /// forwarded call returns. The answer text then appears in the Returned entry.
        /// </summary>
        string IFdtDialog.UserDialog(string systemTag, string userMessage)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", userMessage=" + userMessage);
                value = ((IFdtDialog)_originFdtContainer).UserDialog(systemTag, userMessage);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        #endregion

        #region IFdtTopology

        /// <summary>
        /// Traced with deviceType and channelPath. The returned text, when not empty, is written as
        /// the return value.
        /// </summary>
        string IFdtTopology.CreateChild(string deviceType, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "deviceType=" + deviceType + ", channelPath=" + channelPath);
                value = ((IFdtTopology)_originFdtContainer).CreateChild(deviceType, channelPath);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        bool IFdtTopology.DeleteChild(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", channelPath=" + channelPath);
                value = ((IFdtTopology)_originFdtContainer).DeleteChild(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Returns whatever text the wrapped object produces; the full text is also copied into the
        /// exit entry.
        /// </summary>
        string IFdtTopology.GetChildNodes(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", channelPath=" + channelPath);
                value = ((IFdtTopology)_originFdtContainer).GetChildNodes(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// The IDtm result is not turned into text. The exit entry always reads "with return value
        /// of type IDtm", even when the wrapped container returned null.
        /// </summary>
        IDtm IFdtTopology.GetDtmForSystemTag(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            // null is the fallback on failure. On success the object is handed back as the wrapped
            // container returned it, without being wrapped.
            IDtm value = null;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtTopology)_originFdtContainer).GetDtmForSystemTag(systemTag);
                TraceEndOfFdtCallback(methodName, "of type IDtm");
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Has no parameters, so the Calling entry is just "Calling &lt;name&gt;". The whole list
        /// text is logged as the return value.
        /// </summary>
        string IFdtTopology.GetDtmInfoList()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, string.Empty);
                value = ((IFdtTopology)_originFdtContainer).GetDtmInfoList();
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        string IFdtTopology.GetParentNodes(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtTopology)_originFdtContainer).GetParentNodes(systemTag);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// The trace label "destinationchannelPath=" copies the parameter name exactly.
        /// </summary>
        bool IFdtTopology.MoveChild(string systemTag, string destinationchannelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", destinationchannelPath=" + destinationchannelPath);
                value = ((IFdtTopology)_originFdtContainer).MoveChild(systemTag, destinationchannelPath);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// The bool result is traced and returned. False is also the outcome when the call throws.
        /// </summary>
        bool IFdtTopology.ReleaseDtmForSystemTag(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtTopology)_originFdtContainer).ReleaseDtmForSystemTag(systemTag);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        #endregion

        #region IFdtBtmTopology

        /// <summary>
        /// Shares its signature with IFdtTopology.CreateChild but is a separate explicit
        /// implementation forwarded through an IFdtBtmTopology cast. Each interface therefore
        /// reaches the wrapped object's own implementation for that interface.
        /// </summary>
        string IFdtBtmTopology.CreateChild(string deviceType, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "deviceType=" + deviceType + ", channelPath=" + channelPath);
                value = ((IFdtBtmTopology)_originFdtContainer).CreateChild(deviceType, channelPath);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        bool IFdtBtmTopology.DeleteChild(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", channelPath=" + channelPath);
                value = ((IFdtBtmTopology)_originFdtContainer).DeleteChild(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        string IFdtBtmTopology.GetChildNodes(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", channelPath=" + channelPath);
                value = ((IFdtBtmTopology)_originFdtContainer).GetChildNodes(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Like GetDtmForSystemTag, the exit entry reads "of type IBtm" whatever the actual result
        /// is, including null.
        /// </summary>
        IBtm IFdtBtmTopology.GetBtmForSystemTag(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            IBtm value = null;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtBtmTopology)_originFdtContainer).GetBtmForSystemTag(systemTag);
                TraceEndOfFdtCallback(methodName, "of type IBtm");
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        /// <summary>
        /// Parameterless like GetDtmInfoList; the returned list text is logged in full.
        /// </summary>
        string IFdtBtmTopology.GetBtmInfoList()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, string.Empty);
                value = ((IFdtBtmTopology)_originFdtContainer).GetBtmInfoList();
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        string IFdtBtmTopology.GetParentNodes(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string value = "";
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtBtmTopology)_originFdtContainer).GetParentNodes(systemTag);
                TraceEndOfFdtCallback(methodName, value);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        bool IFdtBtmTopology.MoveChild(string systemTag, string destinationchannelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag + ", destinationchannelPath=" + destinationchannelPath);
                value = ((IFdtBtmTopology)_originFdtContainer).MoveChild(systemTag, destinationchannelPath);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        bool IFdtBtmTopology.ReleaseBtmForSystemTag(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool value = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                value = ((IFdtBtmTopology)_originFdtContainer).ReleaseBtmForSystemTag(systemTag);
                TraceEndOfFdtCallback(methodName, value.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return value;
        }

        #endregion

        #region IDtmRedundancyEvents

        /// <summary>
        /// The two arguments are joined in the trace, and the wrapped object's bool answer is
        /// returned. False is returned on any exception.
        /// </summary>
        bool IDtmRedundancyEvents.OnAddedRedundantChild(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag+ ", channelPath=" + channelPath);
                functionCallSuccessfull = ((IDtmRedundancyEvents)_originFdtContainer).OnAddedRedundantChild(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        /// <summary>
        /// Counterpart of OnAddedRedundantChild with the same logging and fallback.
        /// </summary>
        bool IDtmRedundancyEvents.OnRemovedRedundantChild(string systemTag, string channelPath)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            bool functionCallSuccessfull = false;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag+ ", channelPath=" + channelPath);
                functionCallSuccessfull = ((IDtmRedundancyEvents)_originFdtContainer).OnRemovedRedundantChild(systemTag, channelPath);
                TraceEndOfFdtCallback(methodName, functionCallSuccessfull.ToString());
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
            return functionCallSuccessfull;
        }

        #endregion

        #region IDtmSingleDeviceDataAccessEvents

        /// <summary>
        /// A void event with one argument, forwarded through an IDtmSingleDeviceDataAccessEvents
        /// cast.
        /// </summary>
        void IDtmSingleDeviceDataAccessEvents.OnDeviceItemListChanged(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmSingleDeviceDataAccessEvents)_originFdtContainer).OnDeviceItemListChanged(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }
      
        /// <summary>
        /// Unlike the other members, this one writes two extra entries before forwarding. On
        /// success a call produces four entries: Calling with both arguments, then "INVOKEID=" plus
        /// invokeId, then "RESPONSE=" plus response, then Returned.
        /// </summary>
        void IDtmSingleDeviceDataAccessEvents.OnItemListResponse(string invokeId, string response)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", response=" + response);
                // The label is passed as the prefix, so it appears before the value: invokeId "7"
                // becomes "INVOKEID=7".
                TraceMessageAndPrefix(invokeId, "INVOKEID=");
                TraceMessageAndPrefix(response, "RESPONSE=");
                ((IDtmSingleDeviceDataAccessEvents)_originFdtContainer).OnItemListResponse(invokeId, response);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// The response is logged once, inside the Calling entry, before forwarding.
        /// </summary>
        void IDtmSingleDeviceDataAccessEvents.OnReadResponse(string invokeId, string response)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", response=" + response);
                ((IDtmSingleDeviceDataAccessEvents)_originFdtContainer).OnReadResponse(invokeId, response);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Same shape as OnReadResponse, forwarding to OnWriteResponse instead.
        /// </summary>
        void IDtmSingleDeviceDataAccessEvents.OnWriteResponse(string invokeId, string response)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                TraceCallingFdtInterface(methodName, "invokeId=" + invokeId + ", response=" + response);
                ((IDtmSingleDeviceDataAccessEvents)_originFdtContainer).OnWriteResponse(invokeId, response);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }

        #endregion

        #region IDtmSingleInstanceDataAccessEvents

        /// <summary>
        /// Forwarded through an IDtmSingleInstanceDataAccessEvents cast. A wrapped object without
        /// that interface causes a logged InvalidCastException.
        /// </summary>
        void IDtmSingleInstanceDataAccessEvents.OnInstanceItemListChanged(string systemTag)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                TraceCallingFdtInterface(methodName, "systemTag=" + systemTag);
                ((IDtmSingleInstanceDataAccessEvents)_originFdtContainer).OnInstanceItemListChanged(systemTag);
                TraceEndOfFdtCallback(methodName, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessageAndPrefix(ex.Message, ex.Source);
            }
        }



        #endregion

        #endregion

        #region Log Functions

        /// <summary>
        /// Builds "Calling " plus the name, adding the parameters in parentheses only when they are
        /// not null or empty. For example, name M with "systemTag=A" gives "Calling M
        /// (systemTag=A)", while string.Empty gives "Calling M".
        /// </summary>
        private void TraceCallingFdtInterface(string text, string optionalParameters)
        {
            if (!string.IsNullOrEmpty(optionalParameters))
            {
                text += " (" + optionalParameters + ")";
            }
            TraceMessageAndPrefix(text, "Calling ");
        }

        /// <summary>
        /// Builds "Returned from " plus the name, adding " with return value " and the value only
        /// when the value is not null or empty. For example, "True" gives "Returned from M with
        /// return value True", while void members passing string.Empty get "Returned from M".
        /// </summary>
        private void TraceEndOfFdtCallback(string text, string returnValue)
        {
            if (!string.IsNullOrEmpty(returnValue))
            {
                text += " with return value " + returnValue;
            }
            TraceMessageAndPrefix(text, "Returned from ");
        }

        /// <summary>
        /// Single sink for every entry: the prefix goes before the text, and each entry is typed
        /// MESSAGE with the fixed source "DtmCallbackInterceptor". This includes exception entries,
        /// so failures are not marked by a different type. The LogEvent is built even when the
        /// recorder is null and is then discarded.
        /// </summary>
        private void TraceMessageAndPrefix(string text, string prefix)
        {
            LogEvent logEvent = new LogEvent();
            logEvent.Type = LogEventTypeEnum.MESSAGE;
            logEvent.Message = prefix + text;
            logEvent.Source = "DtmCallbackInterceptor";
            // Reads the field at call time, so entries stop as soon as the finalizer has cleared
            // it.
            if (_eventLogger != null)
            {
                _eventLogger.LogEvent(logEvent);
            }
        }

        #endregion
    }

}
