/*
 * Signature for handlers of model change notifications: the sender plus EventArgs.
 */
using System;

namespace LanvoTo.WebTime.DataModels
{
    public delegate void ModelChangedEventHandler(object sender, EventArgs args);
}
