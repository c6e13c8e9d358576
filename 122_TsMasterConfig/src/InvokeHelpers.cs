/*
 * A delegate type that receives any method delegate and returns an object.
 */
using System;

namespace TsMasterConfig
{
    public delegate object FormsDispatcher(Delegate method);
}
