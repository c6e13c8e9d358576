/*
 * A parameterless delegate returning T; within this namespace it is chosen over System.Func<T>.
 */
using System;

namespace TsMasterConfig
{
    public delegate T Func<T>();
}
