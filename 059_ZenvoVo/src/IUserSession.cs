/*
 * Contract for a session that runs an action on the object at a relative URI, with a description,
 * a cache key and an optional timeout. It also fetches objects, reports progress, queues
 * invocations, logs off and changes server.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;

using LanvoTo.WebTime.Bocif.Client;

namespace ZenvoVo
{
    public interface IUserSession
    {
        R Invoke<R, T>(string description, string relativeUri, string resultCacheKey, Action<R, T> action);
        R Invoke<R, T>(string description, string relativeUri, string resultCacheKey, TimeSpan timeout, Action<R, T> action);

        T GetObject<T>(string relativeUri);
        void RegisterProgressCallback(System.Action<ProgressCallbackArgs> callback);
        void EnqueueInvocation(InvocationRequest request);

        void Logoff();
        void ChangeServer();
    }
}
