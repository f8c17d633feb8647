// Stand-in for the RSG Promise library (C-Sharp-Promise): a small, working, synchronous
// promise with only the members the client calls. A callback added to a promise that has
// already settled runs at once; otherwise it runs when the promise is resolved or rejected.
// A rejection passes down a Then chain untouched until a Catch handles it; an exception
// thrown by a callback rejects the promise that the Then/Catch returned. Settling a promise
// a second time throws. Also holds RSG.Tuple, the library's pair type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    /// <summary>A promise that completes without a value.</summary>
    public interface IPromise
    {
        PromiseState CurState { get; }

        /// <summary>Runs the action once resolved; the returned promise resolves after it.</summary>
        IPromise Then(Action onResolved);

        /// <summary>Runs the handler on rejection; the returned promise then resolves.</summary>
        IPromise Catch(Action<Exception> onRejected);
    }

    /// <summary>A promise that completes with a value of type T.</summary>
    public interface IPromise<T>
    {
        PromiseState CurState { get; }

        /// <summary>Runs the action with the value; the returned promise passes the value on.</summary>
        IPromise<T> Then(Action<T> onResolved);

        /// <summary>Chains a promise without a value made from the value.</summary>
        IPromise Then(Func<T, IPromise> onResolved);

        /// <summary>Chains a promise of another value made from the value.</summary>
        IPromise<TNext> Then<TNext>(Func<T, IPromise<TNext>> onResolved);

        /// <summary>Runs the handler on rejection; the returned promise then resolves with default(T).</summary>
        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private List<Action> waiting = new List<Action>();
        private T value;
        private Exception error;

        public PromiseState CurState { get; private set; }

        public void Resolve(T result)
        {
            Settle(PromiseState.Resolved);
            value = result;
            RunWaiting();
        }

        public void Reject(Exception ex)
        {
            Settle(PromiseState.Rejected);
            error = ex;
            RunWaiting();
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            var result = new Promise<T>();
            Subscribe(v =>
            {
                try { onResolved(v); }
                catch (Exception ex) { result.Reject(ex); return; }
                result.Resolve(v);
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(v =>
            {
                try { onResolved(v).Then(() => result.Resolve()).Catch(result.Reject); }
                catch (Exception ex) { result.Reject(ex); }
            }, result.Reject);
            return result;
        }

        public IPromise<TNext> Then<TNext>(Func<T, IPromise<TNext>> onResolved)
        {
            var result = new Promise<TNext>();
            Subscribe(v =>
            {
                try { onResolved(v).Then(next => result.Resolve(next)).Catch(result.Reject); }
                catch (Exception ex) { result.Reject(ex); }
            }, result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            Subscribe(result.Resolve, ex =>
            {
                try { onRejected(ex); }
                catch (Exception inner) { result.Reject(inner); return; }
                result.Resolve(default(T));
            });
            return result;
        }

        /// <summary>
        /// Resolves with every value, in the given order, once all have resolved;
        /// rejects with the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            var list = promises.ToList();
            var values = new T[list.Count];
            var result = new Promise<IEnumerable<T>>();
            int remaining = list.Count;
            if (remaining == 0)
            {
                result.Resolve(values);
                return result;
            }
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                list[i].Then(v =>
                {
                    values[index] = v;
                    remaining--;
                    if (remaining == 0 && result.CurState == PromiseState.Pending)
                    {
                        result.Resolve(values);
                    }
                }).Catch(ex =>
                {
                    if (result.CurState == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        private void Settle(PromiseState state)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new InvalidOperationException(
                    "Cannot " + (state == PromiseState.Resolved ? "resolve" : "reject") +
                    " a promise that is already " + CurState + ".");
            }
            CurState = state;
        }

        /// <summary>Runs one of the two callbacks when settled (at once if already settled).</summary>
        internal void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            Action run = () =>
            {
                if (CurState == PromiseState.Resolved) onResolved(value);
                else onRejected(error);
            };
            if (CurState == PromiseState.Pending) waiting.Add(run);
            else run();
        }

        private void RunWaiting()
        {
            var toRun = waiting;
            waiting = new List<Action>();
            foreach (var run in toRun) run();
        }
    }

    public class Promise : IPromise
    {
        // A promise without a value is kept as a promise of a value nobody reads.
        private readonly Promise<bool> inner = new Promise<bool>();

        public PromiseState CurState { get { return inner.CurState; } }

        public void Resolve() { inner.Resolve(true); }

        public void Reject(Exception ex) { inner.Reject(ex); }

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            inner.Subscribe(_ =>
            {
                try { onResolved(); }
                catch (Exception ex) { result.Reject(ex); return; }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            inner.Subscribe(_ => result.Resolve(), ex =>
            {
                try { onRejected(ex); }
                catch (Exception thrown) { result.Reject(thrown); return; }
                result.Resolve();
            });
            return result;
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            var promise = new Promise();
            promise.Reject(ex);
            return promise;
        }
    }

    /// <summary>An immutable pair.</summary>
    public class Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
    }

    public static class Tuple
    {
        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>(item1, item2);
        }
    }
}
