using System;
using System.Data;
using System.Collections.Generic;

using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import {
  /// <summary>
  /// Contains a row from the c7termreg table.
  /// Extracts the different types of data from the row
  /// </summary>
  public class C7TermRegRow {
    /// <summary>
    /// Wraps one table row; every property reads from it on each access, so values are never
    /// cached.
    /// </summary>
    private DataRow dr;

    public Boolean IsDefined { get; set; }
    public C7TermRegRow (DataRow dr) {
      IsDefined = false;
      this.dr = dr;
    }

    public string Termnum {
      get {
        // A DBNull in the column fails the string cast, so the column must hold a value.
        return ((string)dr["c7termnum"]).Trim ();
      }
    }
    public string IpAdr {
      get {
        return ((string)dr["c7ipadress"]).Trim ();
      }
    }
    public string Kommentar {
      get {
        return ((string)dr["c7kommentar"]).Trim ();
      }
    }
    // Extracts inforamtion about the different grouops.
    // The groups are stored in the tables as follows:
    // c7persgrupp1 .. c7persgrupp10
    public string[] TermGrupps {
      get {
        // SortedList both drops duplicate groups and returns them in ordinal key order, not column
        // order.
        SortedList<string, string> grps = new SortedList<string, string> ();
        
        for (int i=0 ; i<10 ; i++) {
          string f = string.Format ("c7persgrupp{0}", i+1);
          string grp = ((string)dr[f]).Trim ();
          // Blank group columns are skipped, so the result can hold anywhere from zero to ten
          // entries.
          if (!grp.Equals ("") && !grps.ContainsKey (grp)) {
            grps.Add (grp, grp);
          }
        }


        return new List<string>(grps.Values).ToArray ();
      }
    }

    // The group a terminal is use for
    public string TheGroup {
      get {
        // Takes the first non-default group in sorted order; with none found the text "Not Found"
        // is returned instead.
        foreach (string g in TermGrupps) {
          // Group 99 is used as default group. Ignore it.
          if (!g.Equals ("0099")) {
            return g;
          }
        }
        return "Not Found";
      }
    }

    public int SerieNr {
      get {
        return (int)dr ["c7serienr"];
      }
    }

    public TimeRTerminal CreateTerminal () {
      return TimeRTerminalHelper.CreateTimeRTerminal (this);
    }
  }
}
