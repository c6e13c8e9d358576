/*
 * Builds one shared lookup table from a message's port, type and flag to the class that represents
 * its payload. The private constructor fills every entry with Dictionary.Add, and GetMap creates
 * that instance on first use and returns the same one afterwards, exposing the dictionary itself
 * through Map. A key with a null value is known to the table but names no payload type, which
 * differs from a key that is absent. Requests, acknowledgements and events of one message type are
 * separate keys, so each can map to a different class or to none.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Component.CC3.FrameTypes;

namespace LanvoTo.Component.CC3
{
    public class MessageMap
    {
        /// <summary>
        /// Keyed by port, message type and flag; the value is the payload class for that message,
        /// or null when the message is listed without one.
        /// </summary>
        Dictionary<MessageKey, Type> map;

        /// <summary>
        /// Returns the live dictionary, not a copy, so anything a caller adds or removes changes
        /// the table for every user of the shared instance.
        /// </summary>
        public Dictionary<MessageKey, Type> Map
        {
            get { return map; }
        }

        /// <summary>
        /// Private, so GetMap is the only way to get an instance. Dictionary.Add throws
        /// ArgumentException when a key equal to an earlier one is added, so each port, type and
        /// flag triple may appear only once here, and a duplicate makes the first GetMap call fail;
        /// equality is decided by MessageKey.
        /// </summary>
        private MessageMap()
        {
            map = new Dictionary<MessageKey, Type>();

            // All five connect variants share ConnectReq for the request, so the payload class
            // does not tell them apart; only the message type in the key does.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT,
                Flags_e.FLAG_REQUEST),
                typeof(ConnectReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT2,
                Flags_e.FLAG_REQUEST),
                typeof(ConnectReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT3,
                Flags_e.FLAG_REQUEST),
                typeof(ConnectReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT4,
                Flags_e.FLAG_REQUEST),
                typeof(ConnectReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT5,
                Flags_e.FLAG_REQUEST),
                typeof(ConnectReq));

            // Acknowledgements of the same five connect variants likewise share ConnectAck.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT,
                Flags_e.FLAG_ACK),
                typeof(ConnectAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT2,
                Flags_e.FLAG_ACK),
                typeof(ConnectAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT3,
                Flags_e.FLAG_ACK),
                typeof(ConnectAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT4,
                Flags_e.FLAG_ACK),
                typeof(ConnectAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIMERCONNECT5,
                Flags_e.FLAG_ACK),
                typeof(ConnectAck));

            // Base-parameter requests for every variant are listed with a null value, so they name
            // no payload class, while each acknowledgement further down has its own class.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_10,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_9,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_8,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_7,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_6,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_5,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_4,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_3,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_2,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_1,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS,
                Flags_e.FLAG_REQUEST),
                null);

            // Each base-parameter variant, from _10 down to the plain one, maps its
            // acknowledgement to a matching ParametersBaseAck class; Proxy still sends all eleven
            // message types to the same handler.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_10,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_10));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_9,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_9));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_8,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_8));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_7,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_7));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_6,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_6));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_5,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_5));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_4,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_4));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_3,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_3));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_2,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_2));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_1,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck_1));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_BASEPARAMETERS,
                Flags_e.FLAG_ACK),
                typeof(ParametersBaseAck));

            // The employee list starts with EMPLISTBEGIN, whose request has a payload class; the
            // request for EMPLISTNEXT has none, and both acknowledgements share EmplistXyAck.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPLISTBEGIN,
                Flags_e.FLAG_REQUEST),
                typeof(EmpListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPLISTBEGIN,
                Flags_e.FLAG_ACK),
                typeof(EmplistXyAck));

            // Null here: the NEXT request is known to the table but carries no payload class.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPLISTNEXT,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPLISTNEXT,
                Flags_e.FLAG_ACK),
                typeof(EmplistXyAck));

            // All three entry-list request variants share EmpEntryListReq, but their
            // acknowledgements differ: EmpEntryListAck, EmpEntry2ListAck and EmpEntry3ListAck.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST,
                Flags_e.FLAG_REQUEST),
                typeof(EmpEntryListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_2,
                Flags_e.FLAG_REQUEST),
                typeof(EmpEntryListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_3,
                Flags_e.FLAG_REQUEST),
                typeof(EmpEntryListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST,
                Flags_e.FLAG_ACK),
                typeof(EmpEntryListAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_2,
                Flags_e.FLAG_ACK),
                typeof(EmpEntry2ListAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_3,
                Flags_e.FLAG_ACK),
                typeof(EmpEntry3ListAck));

            // The text list has only a BEGIN pair, both directions typed.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TEXTLISTBEGIN,
                Flags_e.FLAG_REQUEST),
                typeof(TextListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TEXTLISTBEGIN,
                Flags_e.FLAG_ACK),
                typeof(TextListAck));

            // The function list follows the same begin and next pattern as the employee list:
            // BEGIN has TermFuncListReq, the NEXT request is null, and both acknowledgements use
            // TermFuncListAck.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN,
                Flags_e.FLAG_REQUEST),
                typeof(TermFuncListReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN,
                Flags_e.FLAG_ACK),
                typeof(TermFuncListAck));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCNEXT,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCNEXT,
                Flags_e.FLAG_ACK),
                typeof(TermFuncListAck));

            // These three system messages use FLAG_EVENT instead of a request and acknowledgement
            // pair; in Proxy's dispatch only LOGG reaches the terminal, and TIME and RESTART match
            // no branch.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_TIME,
                Flags_e.FLAG_EVENT),
                typeof(TimeEvent));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_LOGG,
                Flags_e.FLAG_EVENT),
                typeof(LoggEvent));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_RESTART,
                Flags_e.FLAG_EVENT),
                typeof(RestartEvent));

            // The culture list request carries nothing; only its acknowledgement has a class,
            // CultureList.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_CULTURE_LIST,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_CULTURE_LIST,
                Flags_e.FLAG_ACK),
                typeof(CultureList));

            // Heartbeat is listed for both request and acknowledgement, with no payload class in
            // either direction.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_HEARTBEAT,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_HEARTBEAT,
                Flags_e.FLAG_ACK),
                null);

            // The lunch menu request uses LunchMenuReq and its acknowledgement uses MenuList, so
            // class names do not follow the message name here.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_LUNCHMENUENTRYLIST,
                Flags_e.FLAG_REQUEST),
                typeof(LunchMenuReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_LUNCHMENUENTRYLIST,
                Flags_e.FLAG_ACK),
                typeof(MenuList));

            // The work-system parameters request is bare; its acknowledgement is read as
            // ParameterWorkSys.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKSYSPARAMETERS_1,
                Flags_e.FLAG_REQUEST),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKSYSPARAMETERS_1,
                Flags_e.FLAG_ACK),
                typeof(ParameterWorkSys));

            // From here the registration messages carry a payload class on the request and null on
            // the acknowledgement.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPREG,
                Flags_e.FLAG_REQUEST),
                typeof(EmpRegReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_EMPREG,
                Flags_e.FLAG_ACK),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_ALLOWEMPREG,
                Flags_e.FLAG_REQUEST),
                typeof(AllowEmpRegReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_ALLOWEMPREG,
                Flags_e.FLAG_ACK),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCREG,
                Flags_e.FLAG_REQUEST),
                typeof(TermFuncReg));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_TERMFUNCREG,
                Flags_e.FLAG_ACK),
                null);

            // Download pairs its request with a FLAG_EVENT entry, DownloadReady, instead of an
            // acknowledgement.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_DOWNLOAD,
                Flags_e.FLAG_REQUEST),
                typeof(DownloadReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_SYSTEM,
                MsgSystem_e.MSG_SYSTEM_DOWNLOAD,
                Flags_e.FLAG_EVENT),
                typeof(DownloadReady));

            // Account info is typed in both directions, unlike the registrations around it.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_ACCOUNTINFO,
                Flags_e.FLAG_REQUEST),
                typeof(AccountInfoReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_ACCOUNTINFO,
                Flags_e.FLAG_ACK),
                typeof(AccountInfoAck));

            // WORKREG, WORKNO1REG and WORKNO2REG share WorkRegReq; Proxy tells them apart by
            // message type and passes WorkSysRegType Time, Unit1 or Unit2 to one handler.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKREG,
                Flags_e.FLAG_REQUEST),
                typeof(WorkRegReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKREG,
                Flags_e.FLAG_ACK),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKNO1REG,
                Flags_e.FLAG_REQUEST),
                typeof(WorkRegReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKNO1REG,
                Flags_e.FLAG_ACK),
                null);

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKNO2REG,
                Flags_e.FLAG_REQUEST),
                typeof(WorkRegReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_WORKNO2REG,
                Flags_e.FLAG_ACK),
                null);

            // The cost-centre registration follows the same pattern, with a typed request and a
            // null acknowledgement.
            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_COSTREG,
                Flags_e.FLAG_REQUEST),
                typeof(CostCentreRegistrationReq));

            map.Add(new MessageKey(MsgPort_e.MSG_PORT_TERMINAL,
                msgApplication_e.MSG_TERMINAL_COSTREG,
                Flags_e.FLAG_ACK),
                null);
        }

        /// <summary>
        /// The shared instance, created by the first GetMap call and kept from then on.
        /// </summary>
        private static MessageMap theMap;
        public static MessageMap GetMap()
        {
            // Only the first call builds the table; every later call returns the same object and
            // the same dictionary.
            if (theMap == null)
            {
                theMap = new MessageMap();
            }

            return theMap;
        }
    }
}
