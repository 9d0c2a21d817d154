// Stand-in for the ootii Message Dispatcher plug-in (com.ootii.Messages): AddListener and SendMessage
// as src calls them. A message goes at once to every listener of its type (src always passes a delay
// of 0). A listener whose component has been destroyed is dropped instead of called (src never
// removes its listeners).
using System.Collections.Generic;

namespace com.ootii.Messages
{
    public interface IMessage
    {
        object Data { get; }
    }

    public delegate void MessageHandler(IMessage rMessage);

    public static class MessageDispatcher
    {
        static readonly Dictionary<string, List<MessageHandler>> listeners = new Dictionary<string, List<MessageHandler>>();

        public static void AddListener(string rMessageType, MessageHandler rHandler)
        {
            List<MessageHandler> list;
            if (!listeners.TryGetValue(rMessageType, out list))
            {
                list = new List<MessageHandler>();
                listeners[rMessageType] = list;
            }
            if (!list.Contains(rHandler)) list.Add(rHandler);
        }

        public static void SendMessage(object rSender, string rType, object rData, float rDelay)
        {
            List<MessageHandler> list;
            if (!listeners.TryGetValue(rType, out list)) return;
            var message = new Message { Data = rData };
            foreach (MessageHandler handler in list.ToArray())
            {
                var owner = handler.Target as UnityEngine.Object;
                if (!ReferenceEquals(owner, null) && owner == null)
                {
                    list.Remove(handler);
                    continue;
                }
                handler(message);
            }
        }

        sealed class Message : IMessage
        {
            public object Data { get; set; }
        }
    }
}
