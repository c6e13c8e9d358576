/*
 * Runs one connection from a terminal. Run opens a reader and writer over the client's stream,
 * starts Transfer on a background thread and waits for it, then closes the socket and unregisters
 * the terminal. Transfer reads length-prefixed frames and turns each into a Message. A connect
 * message creates and registers a Terminal, and every later message goes to the matching Terminal
 * handler by port and type. The two threads share the terminal field and the whTimeR event, which
 * Transfer sets on exit so Run can stop waiting.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Net;
using PRITANEX.Logger;
using LanvoTo.Component.CC3.FrameTypes;

namespace LanvoTo.Component.CC3
{
    public class Proxy : MyThread
    {
        private static PRITANEX.Logger.Log logger = LogHandler.CreateLogger("cc3.proxy");
        /// <summary>
        /// Set by Transfer when a connect message arrives and read by Run after Transfer ends; it
        /// stays null until then, and every dispatch branch except connect requires it.
        /// </summary>
        public Terminal terminal;  

        public TcpClient socketTimeR;
        private NetworkStream sTimeR;
        private BinaryReader readerTimeR;
        private BinaryWriter writerTimeR;
        /// <summary>
        /// The background thread running Transfer; Run joins it in five-second steps.
        /// </summary>
        private Thread toTimeR;

        /// <summary>
        /// Starts unsignalled; Transfer sets it in its finally block, and Run waits on it for up to
        /// five seconds.
        /// </summary>
        private EventWaitHandle whTimeR = new AutoResetEvent(false);

        public Proxy(string name, TcpClient client)
            : base(name)
        {
            this.socketTimeR = client;
            // Ten minutes is 600000 ms; a read that waits longer on this socket fails with an
            // IOException, which ends Transfer through its IOException branch.
            this.socketTimeR.ReceiveTimeout = (int)TimeSpan.FromMinutes(10).TotalMilliseconds;
        }

        private void Init()
        {
            // Must run before the thread starts, because reader and writer wrap the one network
            // stream and are handed to Transfer.
            sTimeR = socketTimeR.GetStream();
            readerTimeR = new BinaryReader(sTimeR);
            writerTimeR = new BinaryWriter(sTimeR);
        }

        public override void Run()
        {
            try
            {
                logger.Info("Starting");
                Init();
                toTimeR = new Thread(Transfer);
                // A background thread does not keep the process alive if it is still blocked in a
                // read.
                toTimeR.IsBackground = true;
                toTimeR.Start(new BinaryReaderWriter(name + "(ccX -> TimeR)", whTimeR, readerTimeR, writerTimeR));

                while (Isrunning)
                {
                    // Join returning true means Transfer has exited, so the connection is over and
                    // the loop stops; otherwise Isrunning is checked again after five seconds.
                    if (toTimeR.Join(5000))
                    {
                        break;
                    }
                }

                // If the loop ended because Isrunning went false while Transfer still runs, this
                // gives it up to five seconds to finish; if Transfer already ended, the event is
                // set and this returns at once.
                whTimeR.WaitOne(5000);
            }
            catch (SocketException e)
            {
                logger.Info("Communication error with terminal. {0}", e.Message);
            }

            // Closing the socket also ends a read still blocked in Transfer, which then leaves
            // through one of its catch blocks.
            socketTimeR.Close();

            // The terminal is disposed only if Listener actually removed an entry for its serial;
            // the field is cleared either way.
            if (terminal != null)
                if ( Listener.TryRemoveTerminal(terminal.Serial) )
                    terminal.Dispose();
            terminal = null;
        }

        public override void Terminating()
        {
        }

        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// Reads from one binary reader and writes the raw data to a binary writer
        /// </summary>
        /// <param name="o">Binary reader and binary writer wrapped in a * BinaryReaderWriter object</param>
        private void Transfer(object o)
        {
            // Thread.Start passes a single object, so reader, writer, name and event arrive
            // bundled and are cast back here.
            BinaryReaderWriter brw = (BinaryReaderWriter)o;
            Thread.CurrentThread.Name = brw.Name;

            try
            {
                // Each frame read is parsed and dispatched; the writer is not written here but
                // given to the Terminal created on connect.
                BinaryReader r = brw.Reader;
                BinaryWriter w = brw.Writer;

                while (Isrunning)
                {
                    // The prefix is big-endian and counts its own two bytes. On a little-endian
                    // host, bytes 00 10 read as 0x1000 = 4096, NetworkToHostOrder swaps that to
                    // 16, and 14 more bytes are read as the body. A prefix below 2 makes len - 2
                    // negative, ReadBytes throws, and the generic catch ends the connection.
                    UInt16 length = r.ReadUInt16();
                    UInt16 len = (UInt16)IPAddress.NetworkToHostOrder((Int16)length);
                    byte[] b = r.ReadBytes(len - 2);

                    // Frame receives the prefix as read, not the swapped length; if the stream
                    // ends early, ReadBytes returns fewer bytes instead of throwing.
                    Frame frame = new Frame(length, b);
                    Message msg = new MessageFactory(frame).GetMessage();
                    if (msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_SYSTEM)
                    {
                        // Any of the five connect types on the system port creates this
                        // connection's Terminal; the continue skips the dispatch chain below.
                        if (msg.Key.MsgType == (int)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT 
                            || msg.Key.MsgType == (int)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT2
                            || msg.Key.MsgType == (int)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT3 
                            || msg.Key.MsgType == (int)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT4 
                            || msg.Key.MsgType == (int)MsgSystem_e.MSG_SYSTEM_TIMERCONNECT5)
                        {
                            terminal = new Terminal(msg, w, this);
                            // A serial that is already connected ends this connection (break). The
                            // new Terminal is neither registered nor initialised; it is disposed and
                            // cleared here so that Run does not remove the existing one by its
                            // serial.
                            if (Listener.IsKnownTerminal(terminal.Serial))
                            {
                                terminal.Dispose();
                                terminal = null;
                                break;
                            }
                            // The terminal is added to Listener before Init and HandleConnectReq
                            // run on it.
                            Listener.AddTerminal(terminal.Serial, terminal);
                            terminal.Init(msg);
                            terminal.HandleConnectReq(msg);
                            continue;
                        }
                    }

                    // Dispatch is by port and type only, and the flag is ignored. A message that
                    // matches no branch, or arrives while terminal is null, is dropped without a
                    // log entry.
                    if (msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_SYSTEM && msg.Key.MsgType==(int)MsgSystem_e.MSG_SYSTEM_LOGG && terminal != null)
                    {
                        terminal.HandleLoggMess(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_SYSTEM && msg.Key.MsgType==(int)MsgSystem_e.MSG_SYSTEM_DOWNLOAD && terminal != null)
                    {
                        // The client identifier is the proxy name up to its first colon, so
                        // "abc:123" gives "abc"; with no colon, or a colon at position 0, the
                        // whole name is used.
                        int pos = name.IndexOf(":");
                        String clientIdentifier = "";
                        if (pos > 0)
                            clientIdentifier = name.Substring(0, pos);
                        else
                            clientIdentifier = name;

                        terminal.HandleDownloadMess(msg, clientIdentifier);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_SYSTEM && msg.Key.MsgType==(int)MsgSystem_e.MSG_SYSTEM_HEARTBEAT && terminal != null)
                    {
                        terminal.HandleHeartBeat(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL &&
                            (msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_1 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_2 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_3 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_4 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_5 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_6 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_7 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_8 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_9 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_BASEPARAMETERS_10
                            ) 
                         && terminal != null)
                    {
                        // All eleven base-parameter types reach one handler, which gets the
                        // message with its type in the key.
                        terminal.HandleBaseParams(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_TERMFUNCREG && terminal != null)
                    {
                        terminal.HandleTermFuncReg(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && 
                            (msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_TERMFUNCBEGIN || 
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_TERMFUNCNEXT) 
                            && terminal != null)
                    {
                        // Begin and next of the function list share one handler, as do those of
                        // the employee list below.
                        terminal.HandleTermFuncBegin(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_TEXTLISTBEGIN && terminal != null)
                    {
                        terminal.HandleTextListBeginLocalized(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_LUNCHMENUENTRYLIST && terminal != null)
                    {
                        terminal.HandleLunchMenuEntryList(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && 
                            (msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPLISTBEGIN ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPLISTNEXT)
                            && terminal != null)
                    {
                        terminal.HandleEmpListBeginNext(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL &&
                            (msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPENTRYLIST ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_2 ||
                             msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPENTRYLIST_3             
                        )
                            && terminal != null)
                    {
                        // The three entry-list variants share one handler, although the map gives
                        // each acknowledgement its own class.
                        terminal.HandleEmpListEntry(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_WORKSYSPARAMETERS_1 && terminal != null)
                    {
                        terminal.HandleWorksys(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_CULTURE_LIST && terminal != null)
                    {
                        terminal.HandleCultureList(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_EMPREG && terminal != null)
                    {
                        terminal.HandleEmpReg(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_ALLOWEMPREG && terminal != null)
                    {
                        terminal.HandleAllowEmpRegReq(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_ACCOUNTINFO && terminal != null)
                    {
                        terminal.HandleAccountInfo(msg);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_WORKREG && terminal != null)
                    {
                        // The three work registration types share one handler and differ only in
                        // the WorkSysRegType argument.
                        terminal.HandleWorksysRegReq(msg, WorkSysRegType.Time);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_WORKNO1REG && terminal != null)
                    {
                        terminal.HandleWorksysRegReq(msg, WorkSysRegType.Unit1);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_WORKNO2REG && terminal != null)
                    {
                        terminal.HandleWorksysRegReq(msg, WorkSysRegType.Unit2);
                    }
                    else if(msg.Key.MsgPort == (int)MsgPort_e.MSG_PORT_TERMINAL && msg.Key.MsgType == (int)msgApplication_e.MSG_TERMINAL_COSTREG && terminal != null)
                    {
                        terminal.HandleCostCentreRegistrationReq(msg);
                    }
                }
            }
            catch (TerminalNotFoundException e)
            {
                // A TerminalNotFoundException from any handler ends reading on this connection and
                // is logged as a warning.
                logger.Warn("TerminalNotFoundException in Transfer({0}) - {1}", brw.Name, e.Message);
            }
            catch (EndOfStreamException e)
            {
                // ReadUInt16 throws this when the peer closes the stream, which ends the
                // connection in the normal way.
                logger.Info("EndOfStreamException in Transfer({0}): {1}", brw.Name, e.Message);
            }
            catch (IOException e)
            {
                // Covers the ten-minute receive timeout and reads broken by the network.
                logger.Info("IO error in Transfer({0}) - {1}", brw.Name, e.Message);
            }
            catch (Exception e)
            {
                // Any other exception also ends the loop, such as one caused by a prefix below 2
                // or by a read on a socket Run has closed.
                logger.Warn("Unhandled exception in Transfer({0}) - {1}", brw.Name, e.Message);
            }
            finally
            {
                // Runs however the loop ended, so Run's WaitOne returns without waiting out its
                // five seconds.
                brw.WaitHandle.Set();
            }
        }
    }

    /// <summary>
    /// An object with all the basic information required to transfer data from
    /// one binary reader to a binary writer.
    /// </summary>
    public class BinaryReaderWriter
    {
        public BinaryReader Reader { get; set; }
        public BinaryWriter Writer { get; set; }
        public String Name { get; set; }
        public EventWaitHandle WaitHandle { get; set; }

        /// <summary>
        /// Transfer uses Name for its thread name and log lines and sets WaitHandle when it exits.
        /// </summary>
        public BinaryReaderWriter(String name, EventWaitHandle wh, BinaryReader r, BinaryWriter w)
        {
            Name = name;
            WaitHandle = wh;
            Reader = r;
            Writer = w;
        }
    }
}
