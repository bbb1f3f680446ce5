// A stand-in for the communication types of the FDT 2 standard assemblies (Fdt.Communication),
// written for this project because no registry serves them. Only what the CLR extension names.
using System;
using System.Runtime.Serialization;

namespace Fdt.Communication
{
    public delegate void AbortCallback(AbortMessage abortMessage);

    public delegate void SubscriptionCallback(TransactionResponse transactionResponse);

    public interface ISubscription
    {
        IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState);
        SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult);
        IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);
        UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult);
    }

    [DataContract] public class AbortMessage { }
    [DataContract] public class TransactionResponse { }
    [DataContract] public class SubscribeRequest { }
    [DataContract] public class SubscribeResponse { }
    [DataContract] public class UnsubscribeRequest { }
    [DataContract] public class UnsubscribeResponse { }
    [DataContract] public class ScanRequest { }
}
