/*
 * Declares NotificationDispatcher, a void delegate that takes any action as a plain Delegate.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
	public delegate void NotificationDispatcher( Delegate action );
}
