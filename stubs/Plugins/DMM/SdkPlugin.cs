// Stand-in for the DMM SDK's native plug-in (DMM.Unity.SdkPlugin): the payment web view is not shown; it
// answers Cancelled, so nothing is ever paid.
using System;
using UnityEngine;

namespace DMM.Unity
{
    public enum WebViewEventKind
    {
        Succeeded,
        Failed,
        Cancelled,
    }

    public class WebViewEvent
    {
        public WebViewEventKind kind;
        public string value;

        public override string ToString()
        {
            return kind + " " + value;
        }
    }

    public static class SdkPlugin
    {
        public static IObservable<WebViewEvent> OpenPaymentViewAsObservable(Payment payment)
        {
            return new Answer<WebViewEvent>(() =>
            {
                Debug.Log("[DMM] payment view for " + payment.paymentId + ": cancelled");
                return new WebViewEvent { kind = WebViewEventKind.Cancelled, value = payment.paymentId };
            });
        }
    }
}
