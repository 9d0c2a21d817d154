// Stand-in for the UniRx plug-in: only the Subscribe forms src calls (BL/Title.cs, BL/Collaboration.cs,
// BL/PurchaseDiamond.cs subscribe to the DMM SDK stand-in's IObservable<T> answers) with an onNext
// action, and with onNext + onError actions. The IDisposable returned is the source's subscription;
// without an onError action an error is thrown on, as UniRx does.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new ActionObserver<T>(onNext, onError));
        }

        sealed class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> onNext;
            readonly Action<Exception> onError;
            bool stopped;

            public ActionObserver(Action<T> onNext, Action<Exception> onError)
            {
                this.onNext = onNext;
                this.onError = onError;
            }

            public void OnNext(T value)
            {
                if (!stopped && onNext != null) onNext(value);
            }

            public void OnError(Exception error)
            {
                if (stopped) return;
                stopped = true;
                if (onError != null) onError(error);
                else ExceptionDispatchInfo.Capture(error).Throw();
            }

            public void OnCompleted()
            {
                stopped = true;
            }
        }
    }
}
