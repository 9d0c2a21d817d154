// Stand-in for the DMM SDK's payment data (DMM.Unity): the order the game fills and the answer of
// RestApiHelper.Request.PostPayment.
using System.Collections.Generic;

namespace DMM.Unity
{
    public class PaymentItem
    {
        public string itemId;
        public string itemName;
        public int unitPrice;
        public int quantity;
        public string imageUrl;
        public string description;
    }

    public class Payment
    {
        public string callbackUrl;
        public string finishPageUrl;
        public string message;
        public List<PaymentItem> paymentItems = new List<PaymentItem>();

        public string paymentId;
        public string status;
        public long orderedTime;
        public string transactionUrl;
        public long executedTime;
        public string userId;
    }

    public class PaymentResult
    {
        readonly Payment entry;

        public PaymentResult(Payment entry)
        {
            this.entry = entry;
        }

        public Payment GetFirstEntry()
        {
            return entry;
        }
    }
}
