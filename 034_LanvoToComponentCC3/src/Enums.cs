 namespace LanvoTo.Component.CC3
{
    /// <summary>
    /// Error codes sent back in a negative reply. Members after the first take implicit values
    /// counting up from zero, so inserting, removing or reordering a member renumbers every later
    /// code on the wire.
    /// </summary>
    public enum Nack_e
    {
        /// <summary>
        /// Explicit zero anchors the sequence; every other code is its position in this list.
        /// </summary>
        NAK_UNKNOWNTERMINAL       = 0,
        NAK_NOENTRY                      ,
        NAK_TOOBIG                       ,
        NAK_TOOSMALL                     ,
        NAK_DBERROR                      ,
        NAK_DBNOTCONNECTED               ,
        NAK_DBNODATABASE                 ,
        NAK_DBCONSTRAINTVIOLATION        ,
        NAK_DBCONDITIONFAILED            ,
        NAK_UNKNOWNTRANSACTION           ,
        NAK_UNKNOWNFILENAME              ,
        NAK_DBIdCreationError            ,
        NAK_DBPROJPARTMISSING            ,
        NAK_DBCOMBINATIONMISSING         ,
        NAK_DBCOSTACCOUNTMISSING         ,
        NAK_DBNotImplemented             ,
        NAK_ServerTimeOut                ,
        NAK_LIMITEDACCESS                ,
        NAK_DBAccountMissing             ,
        NAK_DBTimeOverlap                ,
        NAK_DBValueNotAllowed            ,
        NAK_DBChanged                    ,
        NAK_DBNoAccessRulesFound         ,
        NAK_MedvindNotSupported          ,
        NAK_UnknownAttestLevel           ,
        NAK_NoWAttestItemFound           ,
        NAK_ParamValueError              ,
        NAK_CONDITION_WATTES             ,
        NAK_DBExist                      ,
        NAK_DateParamOutOfRange          ,
        NAK_Absence_Interval             ,
        NAK_Overtime_Interval            ,
        NAK_Password_Expired             ,
        NAK_CheckUserError               ,
        NAK_ChangePasswordError          ,
        NAK_ChangePasswordFailed         ,
        NAK_ChangePasswordUnknown        ,
        NAK_InternalErrorException       ,
        NAK_ServerDisconnected           ,
        /// <summary>
        /// Last member; new codes must be appended after it to keep existing values stable.
        /// </summary>
        NAK_AbsenceFromDateAfterToDate        
    }

    /// <summary>
    /// Channel a message belongs to. Values are positional from zero, so order must match the peer.
    /// </summary>
    public enum MsgPort_e
    {
        /// <summary>
        /// Connection and system messages travel on this channel, see MsgSystem_e.
        /// </summary>
        MSG_PORT_SYSTEM = 0,
        /// <summary>
        /// Terminal requests travel on this channel, see msgApplication_e.
        /// </summary>
        MSG_PORT_TERMINAL,
        MSG_PORT_MASTER,
        MSG_PORT_WEB
    }

    /// <summary>
    /// Values are implicit and positional, so the letter beside each member tracks its number;
    /// reordering breaks both the wire value and the letter mapping.
    /// </summary>
    public enum MsgSystem_e  // To be received, Within 10 sec after connecting, an MSG_SYSTEM_TIMERCONNECT (A) must be sent.
    {
        MSG_SYSTEM_TIMERCONNECT = 0,   // A  // Timer client establishes a connection with master component.                
        MSG_SYSTEM_HEARTBEAT,          // B  // The master keeps sending heartbeats to terminal to verify that all is ok.                              
        MSG_SYSTEM_TIME,               // C  // Client asks which is the current time.                                                   
        MSG_SYSTEM_RESTART,            // D  // Client asks if service has to be restarted.                                                         
        MSG_SYSTEM_DOWNLOAD,           // E  // Client asks if there is a new version of the client software.                        
        MSG_SYSTEM_DOWNLOADREADY,      // F  // Address where to read the new version.                                               
        MSG_SYSTEM_MASTERCONNECT,      // G  // Other Implement (f ex master simulation program) establish a connection with master component.
        MSG_SYSTEM_TIMERCONNECT2,      // H  // Connect2 : Timer Client establishes connection with Master component.  
        MSG_SYSTEM_TIMERCONNECT3,      // I  // Connect3 : Timer Client establishes connection with Master component. 
        MSG_SYSTEM_LOGG,               /* J  // Logg functionality. DBPC -> RC and back
                                        * ---- DATA ----
                                        * Int - Message number. Relates to scp Resource file.
                                        * Short - Resoursce code for connected system 
                                        * Short - Msg specific parameter (user). -1 if not defined.
                                        * Short - Msg specific parameter (oid). -1 if not defined.
                                        * String - Additional text with msg specific info
                                        */
        MSG_SYSTEM_WEBCONNECT,         // K // Web client establishes connection with Master component.
        /// <summary>
        /// Members from here on rely on position alone; TIMERCONNECT4 carries no letter but still
        /// takes the next value after L.
        /// </summary>
        MSG_SYSTEM_WEBPRECONNECT,      // L // Web server tell client to connect thru masterproxy
        /// <summary>
        /// A later connect variant signals a newer protocol version, so a terminal picks the
        /// variant matching what it can send.
        /// </summary>
        MSG_SYSTEM_TIMERCONNECT4,      // Same as MSG_SYSTEM_TIMERCONNECT3 but with protocol version = 2
        MSG_SYSTEM_WEBCONNECT_ATTEST,  // N // Web client establishes connection with Master component. Attest edition
        /// <summary>
        /// Protocol version 3 adds the ability to send the id as a string; older variants do not
        /// support this.
        /// </summary>
        MSG_SYSTEM_TIMERCONNECT5       // Same as MSG_SYSTEM_TIMERCONNECT4 but with protocol version = 3, supports sending opring id as a string.
    }

    /// <summary>
    /// Terminal request codes. Unlike the other enums every value is explicit, so reordering lines
    /// does not change the wire value, but a number must never be reused.
    /// </summary>
    public enum msgApplication_e
    {
        MSG_TERMINAL_EMPLISTBEGIN	           =	0,
        MSG_TERMINAL_EMPLISTNEXT	           =	1,
        MSG_TERMINAL_EMPENTRY		           =	2,
        MSG_TERMINAL_EMPREG		               =	3,
        MSG_TERMINAL_EMPREGUPDATE	           =	4,
        MSG_TERMINAL_BASEPARAMETERS	           =	5,
        MSG_TERMINAL_WORKSYSPARAMETERS	       =	6,
        MSG_TERMINAL_TERMFUNCBEGIN	           =	7,
        MSG_TERMINAL_TERMFUNCNEXT	           =	8,
        MSG_TERMINAL_MEMO		               =	9,
        MSG_TERMINAL_MEMODELETE		           =	10,
        MSG_TERMINAL_ACCOUNTINFO	           =	11,
        /// <summary>
        /// Placeholder that keeps value 12 occupied so it is not reassigned.
        /// </summary>
        MSG_TERMINAL_NOTUSED_1		           =	12,
        MSG_TERMINAL_WORKREG		           =	13,
        MSG_TERMINAL_WORKNO1REG		           =	14,
        MSG_TERMINAL_WORKNO2REG		           =	15,
        MSG_TERMINAL_WORKSTATUSREG	           =	16,
        MSG_TERMINAL_COSTREG		           =	17,
        MSG_TERMINAL_COSTTEAMREG	           =	18,
        MSG_TERMINAL_COSTHOMEREG	           =	19,
        MSG_TERMINAL_TERMFUNCREG	           =	20,
        MSG_TERMINAL_EMPTIMEOFFSETREG	       =	21,
        MSG_TERMINAL_EMPDELETE		           =	22,
        MSG_TERMINAL_TERMFUNCUPDATE	           =	23,
        MSG_TERMINAL_TERMREGUPDATE	           =	24,
        MSG_TERMINAL_TERMREGDELETE	           =	25,
        MSG_TERMINAL_BASEPARUPDATE	           =	26,
        MSG_TERMINAL_RESTART		           =	27,
        MSG_TERMINAL_EMPGENERALUPDATE	       =	28,	//	EmpGeneralUpdate
        MSG_TERMINAL_EMPENTRYLIST	           =	29,
        /// <summary>
        /// Numbered variants extend an earlier message with extra fields; the original codes stay
        /// valid for terminals that still send them.
        /// </summary>
        MSG_TERMINAL_BASEPARAMETERS_1	       =	30,
        MSG_TERMINAL_CULTURE_LIST              =    31,
        MSG_TERMINAL_TEXTLISTBEGIN             =	32,
        MSG_TERMINAL_TEXTLISTNEXT              =	33,
        MSG_TERMINAL_BASEPARAMETERS_2          =	34,
        MSG_TERMINAL_WORKSYSPARAMETERS_1       =	35, // DateTimeFormat
        MSG_TERMINAL_BASEPARAMETERS_3          =	36, // LanguageResource
        MSG_TERMINAL_EMPENTRY_2                =	37,
        MSG_TERMINAL_EMPENTRYLIST_2	           =	38,
        MSG_TERMINAL_EMPREGUPDATE_2	           =	39, // New registration fields PinCode and CardId  
        MSG_TERMINAL_ALLOWEMPREG               =	40, // To check if registrations are allowed. 
        MSG_TERMINAL_BASEPARAMETERS_4          =	41, // New parameter 52.
        MSG_TERMINAL_EMPENTRYLIST_3	           =	42, // New terminal functions and new response
        MSG_TERMINAL_EMPENTRY_3                =	43, // New terminal functions and new response
        MSG_TERMINAL_LUNCHREG                  =    44, // Register lunches and kiosks
        MSG_TERMINAL_KIOSKREG                  =    45, // Register lunches and kiosks
        MSG_TERMINAL_REPRESREG                 =    46, // Register lunches and kiosks
        MSG_TERMINAL_LUNCHMENUID               =    47, // Register lunchmenu for a foodtype.
        MSG_TERMINAL_LUNCHMENUENTRYLIST        =    48, // Returns a list with all carte/lunchmenu entries.
        MSG_TERMINAL_LUNCHMENU_UPDATE          =    49, // Update one lunchment for a food type and a date.
        /// <summary>
        /// Refers to the NAK_CONDITION_WATTES error code.
        /// </summary>
        MSG_TERMINAL_BASEPARAMETERS_5          =    50, // New BP - Max age before error is reported in NACK_CONDITION_WATTES
        MSG_TERMINAL_BASEPARAMETERS_6          =    51, // New BP - Ask for new BP Anonumys with user
        MSG_TERMINAL_BASEPARAMETERS_7          =    52, // New BP - DistincByTermFunc
        MSG_TERMINAL_REPRESREG_1               =    53, // Added new fields. Plan and TaskiAccount in next resource.
        MSG_TERMINAL_BASEPARAMETERS_8          =    54, // New BP - RegisterDayWeekStartOnMonday
        MSG_TERMINAL_BASEPARAMETERS_9          =    55, // New BP - LunchRegParams
        MSG_TERMINAL_LUNCHREG_1                =    56, // CollectorGroup, BookingId, isEvaluating
        MSG_TERMINAL_BASEPARAMETERS_10         =    57, // New BP - CalendarTime to predefined.
        
        /// <summary>
        /// Kept far from the sequential range so new request codes can be added after 57 without
        /// colliding with it.
        /// </summary>
        MSG_TERMINAL_RESTART_NOW               =   255 // Terminalservice has been restarted
	}

}
