/*
 * Payload layouts for the connect exchange and for file download. ConnectReq carries the
 * terminal's product and serial numbers. ConnectAck carries modes, heartbeat interval, clock, a
 * 128-byte time zone, software ids and versions, and a 37-byte database id. DownloadReq and
 * DownloadReady name a file in a 129-byte field. Each ToString gives text for logging.
 */
using System;

namespace LanvoTo.Component.CC3.FrameTypes
{
    public class ConnectReq : Payload
    {
        [FieldOrder(1)]
        public UInt32 prodNo;

        [FieldOrder(2)]
        public UInt16 serialNo;

        public override string ToString()
        {
            String str = String.Format("prodNo: {0}\n", prodNo) +
                         String.Format("serialNo: {0}\n", serialNo);
            return str;
        }
    }

    public class ConnectAck : Payload
    {
        const int MAX_TIMEZONE_LEN = 128;
        const int MAX_GUID_LEN = 37;

        [FieldOrder(1)]
        public byte connectionMode;
        [FieldOrder(2)]
        public byte terminalMode;
        /// <summary>
        /// The heartbeat interval and the ids and versions below are unsigned 32-bit values. The
        /// time zone and database id are byte arrays created at full length.
        /// </summary>
        [FieldOrder(3)]
        public UInt32 intervalTimerHeartBeat;
        [FieldOrder(4)]
        public UInt32 currentTime;
        [FieldOrder(5)]
        public byte[] timeZone = new byte[MAX_TIMEZONE_LEN];
        [FieldOrder(6)]
        public UInt32 primOsId;
        [FieldOrder(7)]
        public UInt32 primOsVer;
        [FieldOrder(8)]
        public UInt32 secOsId;
        [FieldOrder(9)]
        public UInt32 secOsVer;
        [FieldOrder(10)]
        public UInt32 primApId;
        [FieldOrder(11)]
        public UInt32 primApVer;
        [FieldOrder(12)]
        public UInt32 secApId;
        [FieldOrder(13)]
        public UInt32 secApVer;
        [FieldOrder(14)]
        public UInt16 nrEmpToRequest;
        [FieldOrder(15)]
        public byte[] dbGuid = new byte[MAX_GUID_LEN];

        public override string ToString() 
        {
        	// currentTime is treated as seconds and added to midnight 1970-01-01 in local kind, so
        	// 86400 is shown as 1970-01-02 00:00:00.
        	TimeSpan timespan = new TimeSpan(0, 0, (int)currentTime);
            DateTime datetime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
            datetime = datetime.Add(timespan);
	
	        String str = 
                String.Format("connectionMode: {0}\n", connectionMode) +
                String.Format("terminalMode: {0}\n", terminalMode) +
                String.Format("intervalTimerHeartBeat: {0}\n", intervalTimerHeartBeat) +
                String.Format("currentTime: {0} {1}\n", currentTime, datetime) +
                String.Format("timeZone: {0}\n", Converter.BytesToString(timeZone)) +
                String.Format("dbGuid: {0}\n", Converter.BytesToString(dbGuid));

            return str;
        }

    }

    public class DownloadReq : Payload
    {
        /// <summary>
        /// DownloadReady uses the same 129-byte file name length; keep the two constants equal.
        /// </summary>
        const int MAX_FILENAMEPATH = 129;

        [FieldOrder(1)]
        public byte[] fileName = new byte[MAX_FILENAMEPATH];

        public DownloadReq() { }

        public override string ToString()
        {
            String str = String.Format("filename:{0:X}",fileName);
            return str;
        }
    }

    public class DownloadReady : Payload
    {
        const int MAX_FILENAMEPATH = 129;

        [FieldOrder(1)]
        public byte status;
        [FieldOrder(2)]
        public byte[] fileName = new byte[MAX_FILENAMEPATH];

        public DownloadReady() { }

        public override string ToString()
        {
            String str = String.Format("status:{0} filename:{1:X}\n",
                status, fileName);
            return str;
        }
              
    }
}
