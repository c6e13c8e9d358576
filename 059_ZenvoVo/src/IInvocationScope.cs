/*
 * Contract to enter and leave a scope and run callbacks in it.
 */
using System;

namespace ZenvoVo
{
    public interface IInvocationScope
    {
        void Enter();
        void Leave();
        void InvokeCallback(Delegate callback);
    }
}
