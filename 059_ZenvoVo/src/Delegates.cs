/*
 * Declares delegates for action execution, item discard confirmation, menu clicks, selection
 * changing and changed, logging by trace level, invocation results and a two-argument function.
 */
using System;
using System.Diagnostics;

namespace ZenvoVo
{
    public delegate void ActionExecutedEventHandler(object sender, ActionExecutedEventArgs args);

    public delegate void ConfirmItemDiscardEventHandler(object sender, ConfirmItemDiscardEventArgs args);

    public delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);

    /// <summary>
    /// Receives one result together with its index, the total result count and the caller's state
    /// object.
    /// </summary>
    public delegate void InvocationResultCallback(object state, int resultIndex, int resultCount, object result);

    public delegate void LoggingHandler(TraceLevel level, string text);

    public delegate void MenuItemClickedEventHandler(object sender, MenuItemClickedEventArgs args);

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs args);

    public delegate void SelectedItemChangingEventHandler(object sender, SelectedItemChangingEventArgs args);
}
