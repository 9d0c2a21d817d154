// Stand-in helper for the DMM SDK (DMM.Unity): the observable its calls return. The answer is made when a
// caller subscribes, on the caller's thread: OnNext then OnCompleted, or OnError if making it failed.
using System;

namespace DMM.Unity
{
    class Answer<T> : IObservable<T>
    {
        readonly Func<T> make;

        public Answer(Func<T> make)
        {
            this.make = make;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            T value;
            try
            {
                value = make();
            }
            catch (Exception e)
            {
                observer.OnError(e);
                return Done.Instance;
            }
            observer.OnNext(value);
            observer.OnCompleted();
            return Done.Instance;
        }

        class Done : IDisposable
        {
            public static readonly Done Instance = new Done();
            public void Dispose() { }
        }
    }
}
