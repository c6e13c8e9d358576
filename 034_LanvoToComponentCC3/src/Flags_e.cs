namespace LanvoTo.Component.CC3
{
    /// <summary>
    /// <br>Different soc module flags.</br>
    /// <br>The flags is used in offline mode, then the terminal waits for an ack or nak from the server.</br>
    /// </summary>
    public enum Flags_e
    {
        /// <summary>
        /// Values start at 0 and follow in order, so they must stay in this order if stored or sent
        /// as numbers.
        /// </summary>
        FLAG_EVENT = 0,
        FLAG_REQUEST,
        FLAG_ACK,
        FLAG_NAK,
    }
}
