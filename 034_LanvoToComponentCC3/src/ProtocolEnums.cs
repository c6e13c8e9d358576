// The CC3 protocol's header values, message groups and reply codes, as the frame handlers use them.
namespace LanvoTo.Component.CC3
{
    /// <summary>
    /// Header flags byte; the values are Flags_e's (a NAK is Response|ErrorResponse).
    /// </summary>
    public static class Flags
    {
        public const byte Unknown = (byte)Flags_e.FLAG_EVENT;
        public const byte Request = (byte)Flags_e.FLAG_REQUEST;
        public const byte Response = (byte)Flags_e.FLAG_ACK;
        public const byte ErrorResponse = (byte)Flags_e.FLAG_REQUEST;
    }

    /// <summary>
    /// Header protocol byte of the frames the server sends.
    /// </summary>
    public static class ProtocolEnum
    {
        public const byte LxHpeP2P = 1;
    }

    /// <summary>
    /// Header protocol version byte of the frames the server sends (version 2 would carry FrameHeader2's extra byte).
    /// </summary>
    public static class ProtocolVerEnum
    {
        public const byte Nap = 1;
    }

    /// <summary>
    /// Port of the messages the server starts itself (events and commands travel on the system port).
    /// </summary>
    public enum MsgType
    {
        Event = MsgPort_e.MSG_PORT_SYSTEM,
        Command = MsgPort_e.MSG_PORT_SYSTEM
    }

    /// <summary>
    /// System-port events the server sends.
    /// </summary>
    public enum EventType
    {
        Time = MsgSystem_e.MSG_SYSTEM_TIME
    }

    /// <summary>
    /// System-port commands the server sends.
    /// </summary>
    public enum CommandTypes
    {
        RESTART = MsgSystem_e.MSG_SYSTEM_RESTART
    }

    /// <summary>
    /// The request variants of the terminal port, named after what they ask for (values of msgApplication_e).
    /// </summary>
    public enum StatusType
    {
        REQ_BASE_PARAMETERS = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS,
        REQ_BASE_PARAMETERS1 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_1,
        REQ_BASE_PARAMETERS2 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_2,
        REQ_BASE_PARAMETERS3 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_3,
        REQ_BASE_PARAMETERS4 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_4,
        REQ_BASE_PARAMETERS5 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_5,
        REQ_BASE_PARAMETERS6 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_6,
        REQ_BASE_PARAMETERS7 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_7,
        REQ_BASE_PARAMETERS8 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_8,
        REQ_BASE_PARAMETERS9 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_9,
        REQ_BASE_PARAMETERS10 = msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_10,
        REQ_EMP_ENTRY_LIST = msgApplication_e.MSG_TERMINAL_EMPENTRYLIST,
        REQ_EMP_ENTRY_LIST2 = msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_2,
        REQ_EMP_ENTRY_LIST3 = msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_3
    }

    /// <summary>
    /// Reason codes of the NAKs the server sends (NackReason.ReasonCode), Nack_e's values where one names the case.
    /// </summary>
    public enum ErrorCode
    {
        NOT_VALID_TERMINAL = Nack_e.NAK_UNKNOWNTERMINAL,
        TERMFUNCREG_FAILURE = Nack_e.NAK_NOENTRY,
        DATABASE_ERROR = Nack_e.NAK_DBERROR,
        SOFTWARE_NOT_AVAILABLE = Nack_e.NAK_UNKNOWNFILENAME,
        REGISTRATION_FAILURE_IN_THE_FUTURE = Nack_e.NAK_DateParamOutOfRange,
        REGISTRATION_FAILURE = Nack_e.NAK_InternalErrorException,
        // A lunch stamp inside planned attendance: appended after Nack_e's last code.
        LUNCH_PRESENCE = Nack_e.NAK_AbsenceFromDateAfterToDate + 1
    }

    /// <summary>
    /// Entry types of the terminal-function list (TermFuncEntryAck.C7TYP).
    /// </summary>
    public enum AllowedEntries
    {
        GroupHeader = 0,
        Reasons = 1
    }
}
