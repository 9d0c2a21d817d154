// Stand-in for the DMM SDK's REST helper (DMM.Unity.RestApiHelper): Batch.PostMakeRequest posts the form to
// the given URL (the game's server URL, i.e. the server stand-in) with HttpClient and answers its status,
// headers and body; Request.PostPayment answers a new payment order made here (nothing is charged).
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace DMM.Unity
{
    public class MakeRequestResult
    {
        public int rc;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public string body;
    }

    public static class RestApiHelper
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static class Batch
        {
            public static IObservable<MakeRequestResult> PostMakeRequest(string url, Dictionary<string, string> postData)
            {
                return new Answer<MakeRequestResult>(() =>
                {
                    Debug.Log("[DMM] PostMakeRequest " + url);
                    using (var response = http.PostAsync(url, new FormUrlEncodedContent(postData)).GetAwaiter().GetResult())
                    {
                        var result = new MakeRequestResult();
                        result.rc = (int)response.StatusCode;
                        foreach (var h in response.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) result.headers[h.Key] = string.Join(", ", h.Value);
                        result.body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        return result;
                    }
                });
            }
        }

        public static class Request
        {
            static int lastPaymentId;

            public static IObservable<PaymentResult> PostPayment(Payment payment)
            {
                return new Answer<PaymentResult>(() =>
                {
                    // Nothing is sent; the real SDK posts the order to the platform's payment API.
                    lastPaymentId++;
                    payment.paymentId = "standin-payment-" + lastPaymentId;
                    payment.status = "CREATED";
                    payment.orderedTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    Debug.Log("[DMM] PostPayment " + payment.paymentId + " (" + payment.paymentItems.Count + " item(s), message " + payment.message + ")");
                    return new PaymentResult(payment);
                });
            }
        }
    }
}
