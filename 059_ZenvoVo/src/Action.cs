/*
 * Declares a one-argument delegate that returns a result; the result type parameter comes first.
 */
using System;

using System.Windows.Forms;

using PRITANEX.Shared.Items;
using System.Runtime.CompilerServices;

namespace ZenvoVo
{
    public delegate R Action<R, T>(T obj);
}
