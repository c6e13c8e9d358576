/*
 * Decodes a fixed-layout binary profile file into typed fields. ByteArray loads the first 3780
 * bytes of the file into memory and hands out values through a read cursor. Bytes and fixed-width
 * strings are read where the cursor stands, while 16- and 32-bit integers first move it to an even
 * offset and are assembled least-significant byte first. The ProfileSys constructor calls these
 * readers in exactly the order of the file's fields, so each field's offset follows from the sizes
 * and alignment of all fields before it. Of the decoded values only the version string is exposed.
 */
using System;
using System.Text;
using System.IO;

namespace CasaWinExport {
    public class ProfileSys {

        /// <summary>
        /// Width of an unused byte block that is copied raw rather than decoded.
        /// </summary>
        const int lenNotUsed = 24;

        /// <summary>
        /// Fixed byte widths of the string fields as stored in the file; GetString always advances
        /// the cursor by the full width, so a wrong value shifts every later field.
        /// </summary>
        int lenCompany = 21;
        int lenSystemnr = 11;
        int lenDatadir = 129;
        int lenUser = 129;
        int lenPassw = 129;
        byte[] noteUsed = new byte[lenNotUsed];
        int lenDSN = 129;
        int lenLang = 4;
        int lenLCompany = 41;
        int lenNotUsedSplit = 17;
        int lenNotUsedSvEth = 6;
        int lenCityMpsPath = 256;
        int lenCityMpsInputFile = 384;
        int lenCityMpsOutputFile = 384;
        int lenCityOvfTime = 6;
        int lenObbeDorInputFile = 384;
        int lenInputFile = 384;
        int lenVersion = 6;
        int lenDynImportFile = 384;
        int lenUpdatePath = 256;
        int lenLogPath = 256;
        int lenArchivePath = 256;

        private string fileName;

        private string company;
        private string systemnr;
        private short wait;
        private short cardlen;
        private short cardstart;
        private char pass;
        private char numorder;
        private char passlogwrite;
        private char passlogview;
        private short verlen;
        private short verstart;
        private short firmlen;
        private short firmstart;
        private short firm;
        private short filiallen;
        private short filialstart;
        private short filial;
        private short korrtrans;
        private short savetrans;
        private char cOrder;
        private short nProjAntalBegrepp;
        private short bProjKstActive;
        private short nProjNarvTotCheck;
        private char bProjOKABSBCheck;
        private short anstnrlen;
        private char cOnlyNarvtid2Order;
        private char cCheckOrdReg;
        private char cCheckOrdText;
        private char NotUsed_ram_col;
        private char NotUsed_err_col;
        private string datadir;
        private string caUser;
        private string caPassw;
        private short bMemo;
        private short bNote;
        private string caDSN;
        private short kund;
        private short maxpers;
        private string lang;
        private string lcompany;
        private int lPCReg_WaitTime;
        private short iFronvBreak;
        private short bClearDB;
        private string NotUsed_ord_split;
        private char ordtyp;
        private short tiondel;
        private string  NotUsed_svETH;
        private short bPCReg;
        private short vx_kopl;
        private short bTaMedLorSon;
        private short bReturnTime;
        private short bSchemaPlan;
        private short bMnplan;
        private short bKst;
        private short bFlxudd;
        private char NotUsed_iNv_col;
        private char NotUsed_iFv_col;
        private short bLunch;
        private short bTidbank;
        private short bLonovf;
        private short bMpsovf;
        private short bOdiff;
        private short iKostlen;
        private short iLaglen;
        private short iLformlen;
        private short bAterlon;
        private short bBackToHomeRst;
        private short bAttest;
        private short bKstFron;
        private short bHemKst;
        private short iODBC;
        private string caCityMpsPath;
        private string caCityMpsInputFile;
        private string caCityMpsOutputFile;
        private string caCityOvfTime;
        private short iPlansys;
        private string caObbeDorInputFile;
        private string caInputFile;
        private string caVersion;
        private short bImport;
        private short nProjBegrepp1Len;
        private short nProjBegrepp2Len;
        private short nProjBegrepp3Len;
        private short nProjBegrepp4Len;
        private short nProjKstLen;
        private byte bProjTextsFromReg;
        private short nProjStatus;
        private byte bProjTypActive;
        private byte bProjTyp1;
        private byte bProjTyp2;
        private byte bProjTyp3;
        private byte bProjTyp4;
        private byte bProjKstOwnerActive;
        private byte bProjKstOwnsBegrepp1;
        private byte bProjKstOwnsBegrepp2;
        private byte bProjKstOwnsBegrepp3;
        private byte bProjKstOwnsBegrepp4;
        private byte bProjGetTextsOwned;
        private byte bProjOnlyProjOwned;
        private byte nProjAutoOrIgnoreBegrepp1;
        private byte nProjAutoOrIgnoreBegrepp2;
        private byte nProjAutoOrIgnoreBegrepp3;
        private byte nProjAutoOrIgnoreBegrepp4;
        private byte nProjAutoOrIgnoreKst;
        private byte bProjKstAlwaysPersKst;
        private short nProjWeekGridRows;
        private short nProjStatLen;
        private short nProjAntal1Len;
        private short nProjAntal2Len;

        private short nProjAntal;
        private short MaxHistPers;
        private byte bShowProjNotOwned;
        private UInt32 dwDBPwd1;
        private UInt32 dwDBPwd2;
        private UInt32 dwDBPwd3;
        private byte bMultiLonRuns;
        private string caDynImportFile;
        private string caUpdatePath;
        private string caLogPath;
        private string caArchivePath;
        private short bOvModellMorgonKvall;
        private short iSemFaktDecimal;

        /// <summary>
        /// Decoded from its 6-byte field; Configuration reads it through SystemVersion.
        /// </summary>
        public string Version { get { return caVersion; } }

        /// <summary>
        /// Reads the whole profile in one pass. The order of the calls is the file layout: moving,
        /// adding or removing one read changes the offset of everything after it. I/O exceptions
        /// from ByteArray, and an IndexOutOfRangeException from a read past the buffer, propagate
        /// to the caller.
        /// </summary>
        public ProfileSys(String fileName) {
            this.fileName = fileName;
            ByteArray br = new ByteArray(this.fileName);
            br.Reset();
            // company takes bytes 0–20 and systemnr 21–31, so the first 16-bit read lands at
            // offset 32 without padding.
            this.company = br.GetString(lenCompany);
            this.systemnr = br.GetString(lenSystemnr);
            this.wait = br.GetInt16();
            this.cardlen = br.GetInt16();
            this.cardstart = br.GetInt16();
            // Single-byte flags are widened to char without decoding, so byte values 0–255 map to
            // U+0000–U+00FF.
            this.pass = (Char)br.GetByte();
            this.numorder = (Char)br.GetByte();
            this.passlogwrite = (Char)br.GetByte();
            this.passlogview = (Char)br.GetByte();
            this.verlen = br.GetInt16();
            this.verstart = br.GetInt16();
            this.firmlen = br.GetInt16();
            this.firmstart = br.GetInt16();
            this.firm = br.GetInt16();
            this.filiallen = br.GetInt16();
            this.filialstart = br.GetInt16();
            this.filial = br.GetInt16();
            this.korrtrans = br.GetInt16();
            this.savetrans = br.GetInt16();
            this.cOrder = (char)br.GetByte();
            // Worked alignment: the ten 16-bit fields from verlen leave the cursor at 62, cOrder
            // takes byte 62, and GetInt16 skips byte 63, so this field comes from bytes 64–65.
            this.nProjAntalBegrepp = br.GetInt16();
            this.bProjKstActive = br.GetInt16();
            this.nProjNarvTotCheck = br.GetInt16();
            this.bProjOKABSBCheck = (char)br.GetByte();
            this.anstnrlen = br.GetInt16();
            this.cOnlyNarvtid2Order = (char)br.GetByte();
            this.cCheckOrdReg = (char)br.GetByte();
            this.cCheckOrdText = (char)br.GetByte();
            this.NotUsed_ram_col = (char)br.GetByte();
            this.NotUsed_err_col = (char)br.GetByte();
            // Strings start wherever the cursor is, with no alignment, even at odd offsets.
            this.datadir = br.GetString(lenDatadir);
            this.caUser = br.GetString(lenUser);
            this.caPassw = br.GetString(lenPassw);
            this.bMemo = br.GetInt16();
            this.bNote = br.GetInt16();
            // Replaces the array created at the field's declaration with a new 24-byte copy; it is
            // not decoded further.
            this.noteUsed = br.GetByte(lenNotUsed);
            this.caDSN = br.GetString(lenDSN);
            this.kund = br.GetInt16();
            this.maxpers = br.GetInt16();
            this.lang = br.GetString(lenLang);
            this.lcompany = br.GetString(lenLCompany);
            // A 32-bit field aligned to an even offset, not to a multiple of four, because padd is
            // 2.
            this.lPCReg_WaitTime = br.GetInt32();
            this.iFronvBreak = br.GetInt16();
            this.bClearDB = br.GetInt16();
            this.NotUsed_ord_split = br.GetString(lenNotUsedSplit);
            // GetChar is the same one-byte read as the (char)GetByte() casts above.
            this.ordtyp = br.GetChar();
            this.tiondel = br.GetInt16();
            this.NotUsed_svETH = br.GetString(lenNotUsedSvEth);
            this.bPCReg = br.GetInt16();
            this.vx_kopl = br.GetInt16();
            this.bTaMedLorSon = br.GetInt16();
            this.bReturnTime = br.GetInt16();
            this.bSchemaPlan = br.GetInt16();
            this.bMnplan = br.GetInt16();
            this.bKst = br.GetInt16();
            this.bFlxudd = br.GetInt16();
            this.NotUsed_iNv_col = br.GetChar();
            this.NotUsed_iFv_col = br.GetChar();
            this.bLunch = br.GetInt16();
            this.bTidbank = br.GetInt16();
            this.bLonovf = br.GetInt16();
            this.bMpsovf = br.GetInt16();
            this.bOdiff = br.GetInt16();
            this.iKostlen = br.GetInt16();
            this.iLaglen = br.GetInt16();
            this.iLformlen = br.GetInt16();
            this.bAterlon = br.GetInt16();
            this.bBackToHomeRst = br.GetInt16();
            this.bAttest = br.GetInt16();
            this.bKstFron = br.GetInt16();
            this.bHemKst = br.GetInt16();
            this.iODBC = br.GetInt16();
            this.caCityMpsPath = br.GetString(lenCityMpsPath);
            this.caCityMpsInputFile = br.GetString(lenCityMpsInputFile);
            this.caCityMpsOutputFile = br.GetString(lenCityMpsOutputFile);
            this.caCityOvfTime = br.GetString(lenCityOvfTime);
            this.iPlansys = br.GetInt16();
            this.caObbeDorInputFile = br.GetString(lenObbeDorInputFile);
            this.caInputFile = br.GetString(lenInputFile);
            this.caVersion = br.GetString(lenVersion);
            this.bImport = br.GetInt16();
            this.nProjBegrepp1Len = br.GetInt16();
            this.nProjBegrepp2Len = br.GetInt16();
            this.nProjBegrepp3Len = br.GetInt16();
            this.nProjBegrepp4Len = br.GetInt16();
            this.nProjKstLen = br.GetInt16();
            this.bProjTextsFromReg = br.GetByte();
            this.nProjStatus = br.GetInt16();
            this.bProjTypActive = br.GetByte();
            this.bProjTyp1 = br.GetByte();
            this.bProjTyp2 = br.GetByte();
            this.bProjTyp3 = br.GetByte();
            this.bProjTyp4 = br.GetByte();
            this.bProjKstOwnerActive = br.GetByte();
            this.bProjKstOwnsBegrepp1 = br.GetByte();
            this.bProjKstOwnsBegrepp2 = br.GetByte();
            this.bProjKstOwnsBegrepp3 = br.GetByte();
            this.bProjKstOwnsBegrepp4 = br.GetByte();
            this.bProjGetTextsOwned = br.GetByte();
            this.bProjOnlyProjOwned = br.GetByte();
            this.nProjAutoOrIgnoreBegrepp1 = br.GetByte();
            this.nProjAutoOrIgnoreBegrepp2 = br.GetByte();
            this.nProjAutoOrIgnoreBegrepp3 = br.GetByte();
            this.nProjAutoOrIgnoreBegrepp4 = br.GetByte();
            this.nProjAutoOrIgnoreKst = br.GetByte();
            this.bProjKstAlwaysPersKst = br.GetByte();
            this.nProjWeekGridRows = br.GetInt16();
            this.nProjStatLen = br.GetInt16();
            this.nProjAntal1Len = br.GetInt16();
            this.nProjAntal2Len = br.GetInt16();
            this.nProjAntal = br.GetInt16();
            this.MaxHistPers = br.GetInt16();
            this.bShowProjNotOwned = br.GetByte();
            // Three 32-bit values read as unsigned, each after aligning the cursor to an even
            // offset.
            this.dwDBPwd1 = br.GetUInt32();
            this.dwDBPwd2 = br.GetUInt32();
            this.dwDBPwd3 = br.GetUInt32();
            this.bMultiLonRuns = br.GetByte();
            this.caDynImportFile = br.GetString(lenDynImportFile);
            this.caUpdatePath = br.GetString(lenUpdatePath);
            this.caLogPath = br.GetString(lenLogPath);
            this.caArchivePath = br.GetString(lenArchivePath);
            this.bOvModellMorgonKvall = br.GetInt16();
            // Last field read; any bytes after it in the 3780-byte buffer are left unread.
            this.iSemFaktDecimal = br.GetInt16();
        }
    }
    /// <summary>
    /// Class to handle binary files of CasaWin PRO
    /// </summary>
    public class ByteArray {
        /// <summary>
        /// Read cursor into buf; every Get method advances it by the bytes it consumes, plus any
        /// alignment padding.
        /// </summary>
        private int pos;
        private string fileName;
        private byte[] buf;

        /// <summary>
        /// Alignment unit for multi-byte integers; CheckPadd rounds pos up to a multiple of this
        /// before 16- and 32-bit reads.
        /// </summary>
        int padd = 2;

        /// <summary>
        /// Loads the file once; all later reads work on the in-memory copy. Bytes beyond 3780 are
        /// ignored, and buffer positions not filled by the single Read call stay zero. A missing
        /// file makes File.OpenRead throw.
        /// </summary>
        public ByteArray(String fileName) {
            this.fileName = fileName;
            Stream s = File.OpenRead(fileName);
            int len = 3780;
            this.buf = new byte[len];
            s.Read(this.buf, 0, this.buf.Length);
            s.Close();
            this.pos = 0;
        }

        /// <summary>
        /// Moves the cursor back to the start so the fields can be read again from offset 0.
        /// </summary>
        public void Reset() {
            this.pos = 0;
        }

        /// <summary>
        /// Throws IndexOutOfRangeException if reading size bytes from pos would pass the end of the
        /// buffer, before any byte is consumed.
        /// </summary>
        private void CheckSize(int size) {
            if (pos + size > buf.Length) {
                throw new IndexOutOfRangeException("ByteArray.CheckSize");
            }
        }

        /// <summary>
        /// Rounds pos up to the next even offset: 63 becomes 64, and 64 stays 64.
        /// </summary>
        private void CheckPadd() {
            while (this.pos % this.padd != 0) {
                this.pos++;
            }
        }

        /// <summary>
        /// Any non-zero byte reads as true; no alignment is applied.
        /// </summary>
        public bool GetBool() {
            CheckSize(1);
            byte b = buf[pos];
            pos++;
            if (b == 0) {
                return false;
            }
            return true;
        }

        public char GetChar() {
            return (char) GetByte();
        }


        public byte GetByte() {
            CheckSize(1);
            byte by = buf[pos];
            pos++;
            return by;
        }

        /// <summary>
        /// Copies len bytes from the cursor into a new array and advances past them, without
        /// alignment.
        /// </summary>
        public byte[] GetByte(int len) {
            CheckSize(len);
            byte[] res = new byte[len];
            for (int i = 0; i < len; i++) {
                res[i] = buf[pos + i];
            }
            pos += len;
            return res;
        }

        /// <summary>
        /// Assembles four bytes least-significant first: the loop starts at the highest byte and
        /// shifts it up. The bytes 78 56 34 12 (hex) give 0x12345678.
        /// </summary>
        public UInt32 GetUInt32() {
            CheckPadd();
            CheckSize(4);
            UInt32 n = 0;
            for (int i = 0; i < 4; i++) {
                n <<= 8;
                n += buf[pos + 4 - 1 - i];
            }
            pos += 4;
            return n;
        }

        /// <summary>
        /// Reinterprets the unsigned bits, so with the default unchecked conversion 0xFFFFFFFF
        /// becomes -1.
        /// </summary>
        public Int32 GetInt32() {
            return (Int32) GetUInt32();
        }

        /// <summary>
        /// Same scheme on two bytes: 34 12 (hex) gives 0x1234.
        /// </summary>
        public UInt16 GetUInt16() {
            CheckPadd();
            CheckSize(2);
            UInt16 n = 0;
            for (int i = 0; i < 2; i++) {
                n <<= 8;
                n += buf[pos + 2 - 1 - i];
            }
            pos += 2;
            return n;
        }

        /// <summary>
        /// 0xFFFF becomes -1 under the default unchecked conversion.
        /// </summary>
        public Int16 GetInt16() {
            return (Int16)GetUInt16();
        }

        /// <summary>
        /// Reads a NUL-terminated string from a field of fixed width maxLength. Text stops at the
        /// first NUL or at maxLength bytes and is decoded with Encoding.Default; the cursor then
        /// skips the rest, so it always moves by exactly maxLength. Example: a width-21 field
        /// holding "ABC" then NULs gives "ABC", with 3 bytes read and 18 skipped.
        /// </summary>
        public string GetString(int maxLength) {
            CheckSize(maxLength);
            int len = strLen();
            if (len > maxLength) {
                len = maxLength;
            }
            byte[] str = new byte[len];
            for (int i = 0; i < len; i++) {
                str[i] = buf[pos++];
            }
            string s = Encoding.Default.GetString(str);
            pos += (maxLength - str.Length);
            return s;
        }

        /// <summary>
        /// Counts bytes from the cursor up to the first NUL without moving pos; GetString caps the
        /// count at the field width.
        /// </summary>
        private int strLen() {
            int tmppos = pos;
            int n = 0;
            while (buf[tmppos] != 0) {
                tmppos++;
                n++;
            }
            return n;
        }
    }
}
