/*
 * Describes fixed-width export fields and renders dates, times, time spans and payroll account
 * sums as padded text for one field at a time. Each DataField holds a name, width, alignment code
 * (Adjust), pad or separator character (Fill), decimal separator and decimal count, and every Form
 * method reads these to choose a layout. Most methods build a raw string and then pass it to
 * FormString, which enforces the width. The others check the width and pad the string themselves.
 * LoadDataFields builds DataField lists from a text spec. Every unsupported setting or value
 * throws a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

namespace LanvoTo.FileExport.Formatting {
	/// <summary>
	/// Holds no state and has only a parameterless constructor.
	/// </summary>
	public class Formatting {
	public Formatting() {
	}
	}

	/// <summary>
	/// The fields are public and may be set by a constructor or directly by LoadDataFields after
	/// construction.
	/// </summary>
	public class DataField {
	  public string Name ;
	  public int Length;
	  public string Adjust;
	  public char Fill;
	  public string Separator;
	  /// <summary>
	  /// Used by FormMinutes and FormHoursMinutes as the rounding precision, and by the percent
	  /// formatters to choose between a two-decimal and a whole-number layout.
	  /// </summary>
	  public int NumberOfDecimals = 2;

	  /// <summary>
	  /// Every public constructor first runs the private one, so any field it does not set keeps
	  /// that constructor's defaults.
	  /// </summary>
	  public DataField(string n, int l, string a, char f, string s, int decimals): this()  {
	    Name = n;
	    Length = l;
	    Adjust= a;
	    Fill = f;
	    Separator = s;
	    NumberOfDecimals = decimals;
	  } 

	  public DataField(string n, int l, string a, char f, string s): this()  {
	    Name = n;
	    Length = l;
	    Adjust= a;
	    Fill = f;
	    Separator = s;
	  } 

	  public DataField(string n, int l, string a, char f): this()  {
	    Name = n;
	    Length = l;
	    Adjust= a;
	    Fill = f;
	  } 

	  public DataField(string n, int l, string a): this()  {
	    Name = n;
	    Length = l;
	    Adjust= a;
	  } 

	  public DataField(string n, int l): this()  {
	    Name = n;
	    Length = l;
	  } 

	  public DataField(string n): this()  {
	    Name = n;
	  } 


	  /// <summary>
	  /// Defaults: no width (Length 0), empty Adjust, space Fill, empty Separator and 2 decimals.
	  /// </summary>
	  private DataField() {
	    Name = string.Empty;
	    Length = 0;
	    Adjust = "";
	    Fill = ' ';
	    Separator = "";
	    NumberOfDecimals = 2;
	  }
	  public string PrintString() {
	    // For example, DataField("Amt",8,"R",'0',",") prints as (Amt,8,R,'0') ",".
	    string s = "({0},{1:D},{2},'{3:c}') \"{4}\"";
	    return String.Format(s,Name,Length,Adjust,Fill,Separator);
	  }

	  public void WriteString(TextWriter wr) {
	    wr.Write("{0}",PrintString());
	  }
	  /// <summary>
	  /// A Length of 0 means the field has no fixed width, and source is returned unchanged.
	  /// Otherwise source longer than Length throws. "R" or "D" left-pads, which right-aligns the
	  /// text, and "L" right-pads. Any other Adjust is accepted only for an empty source, which
	  /// becomes Length spaces. Example: Length 5, "R", Fill '0', source "42" gives "00042".
	  /// </summary>
	  public string FormString(string source) {
	    string res = "";
	    if (Length>0) {
	      if (source.Length>Length) {
		throw new Exception("Field: '"+Name+"' ("+Length+") is to short for '"+source+"'");
	      } else {
		if (Adjust.Equals("R") || Adjust.Equals("D") ) {
		  res = source.PadLeft(Length,Fill);
		} else if (Adjust.Equals("L")) {
		  res = source.PadRight(Length,Fill);
		} else if (source.Length == 0) {
		  res = source.PadRight(Length,' ');		  
		} else {
		  throw new Exception("Field: "+Name+" (string adjust '"+Adjust+"') is to not 'R' or 'L'");
		}
	      }
	    } else {
	      res = source;
	    }
	    return res;
	  }
//**************************
  public string FormDate(DateTime dt) {
	    // Adjust chooses the order of the date parts and Length chooses the layout. "YYMMDD"
	    // accepts any Length of 6 or more and right-pads with Fill. "D" is year-first: 6 gives
	    // yyMMdd, 8 gives yyyyMMdd, and 10 puts Fill between the parts, so Fill '-' gives
	    // yyyy-MM-dd. "DN" is day-first: 6 gives ddMMyy and 8 gives ddMMyyyy.
	    string res = "";
	    switch (Adjust) {
	    case "YYMMDD" :
	      if (Length >= 6) {
		res = String.Format("{0:D2}{1:D2}{2:D2}",dt.Year % 100,dt.Month,dt.Day);
		if (Length > res.Length) {
		  res = res.PadRight(Length,Fill);
		}
	      } else {
		throw new Exception("Invalid length for date field: '"+Name+"', " + Length);
	      }
	      break;
	    case "D" :
	      switch (Length) {
	      case 6 :
		res = String.Format("{0:D2}{1:D2}{2:D2}",dt.Year % 100,dt.Month,dt.Day);
		break;
	      case 8 :
		res = String.Format("{0:D4}{1:D2}{2:D2}",dt.Year,dt.Month,dt.Day);
		break;
	      case 10 :
		res = String.Format("{0:D4}{3}{1:D2}{3}{2:D2}",dt.Year,dt.Month,dt.Day,Fill);
		break;
	      default:
		throw new Exception("Invalid length for date field: '"+Name+"', " + Length);
	      }
	      break;
	    case "DN" :
	      switch (Length) {
	      case 6 :
		res = String.Format("{0:D2}{1:D2}{2:D2}",dt.Day,dt.Month,dt.Year % 100);
		break;
	      case 8 :
		res = String.Format("{0:D2}{1:D2}{2:D4}",dt.Day,dt.Month,dt.Year);
		break;
	      default:
		throw new Exception("Invalid length for date field: '"+Name+"', " + Length);
	      }
	      break;
	    default :
	      throw new Exception("Adjustment for date field: '"+Name+"', '"+Adjust+"'");
	    }
	    return res;
	  }
	  /// <summary>
	  /// Adjust must be "T". Fill acts here as the separator, not as padding: Length 4 gives HHmm,
	  /// 5 gives HH&lt;Fill&gt;mm, 6 gives HHmmss and 8 gives HH&lt;Fill&gt;mm&lt;Fill&gt;ss.
	  /// </summary>
	  public string FormTime(DateTime dt) {
	    string res = "";
	    switch (Adjust) {
	    case "T" :
	      switch (Length) {
	      case 4 :
		res = String.Format("{0:D2}{1:D2}",dt.Hour,dt.Minute);
		break;
	      case 5 :
		res = String.Format("{0:D2}{1:c}{2:D2}",dt.Hour,Fill,dt.Minute);
		break;
	      case 6 :
		res = String.Format("{0:D2}{1:D2}{2:D2}",dt.Hour,dt.Minute,dt.Second);
		break;
	      case 8 :
		res = String.Format("{0:D2}{1:c}{2:D2}{3:c}{4:D2}",dt.Hour,Fill,dt.Minute,Fill,dt.Second);
		break;
	      default:
		throw new Exception("Invalid length for time field: '"+Name+"', '"+Length+"'");
	      }
	      break;
	    default :
	      throw new Exception("Adjustment for time field: '"+Name+"', '"+Adjust+"'");
	    }
	    return res;
	  }
	  /// <summary>
	  /// Uses the same layouts with the span's Hours, Minutes and Seconds components, so whole days
	  /// are dropped: 1 day 2 hours gives hours "02". A negative span yields negative components
	  /// such as "-05".
	  /// </summary>
	  public string FormTime(System.TimeSpan dt) {
	    string res = "";
	    switch (Adjust) {
	    case "T" :
	      switch (Length) {
	      case 4 :
		res = String.Format("{0:D2}{1:D2}",dt.Hours,dt.Minutes);
		break;
	      case 5 :
		res = String.Format("{0:D2}{1:c}{2:D2}",dt.Hours,Fill,dt.Minutes);
		break;
	      case 6 :
		res = String.Format("{0:D2}{1:D2}{2:D2}",dt.Hours,dt.Minutes,dt.Seconds);
		break;
	      case 8 :
		res = String.Format("{0:D2}{1:c}{2:D2}{3:c}{4:D2}",dt.Hours,Fill,dt.Minutes,Fill,dt.Seconds);
		break;
	      default:
		throw new Exception("Invalid length for time field: '"+Name+"', '"+Length+"'");
	      }
	      break;
	    default :
	      throw new Exception("Adjustment for time field: '"+Name+"', '"+Adjust+"'");
	    }
	    return res;
	  }

	  //**************************
	  public string FormMinutes(TimeSpan ats) {
	    string res = "";
	    string fs = "{0}";
	    res = String.Format(fs,Math.Round(ats.Duration().TotalMinutes,NumberOfDecimals));
	    if (res.Length>Length) {
	      throw new Exception("Too short space for data in field: '"+Name+"'");
	    }
	    switch (Adjust) {
	    case "D" :
	    case "R" :
	      res = res.PadLeft(Length,Fill);
	      break;
	    case "L" :
	      res = res.PadRight(Length,Fill);
	      break;
	    }
	    return res;
	  }
	  //**************************
	  public string FormHoursMinutes(System.TimeSpan accountValue, PayrollAccountCodeUnit unit, PayrollAccountCodeRoundOffRule roundOff) {
	    double hours = 0;
	    string res = string.Empty;
	    switch (unit) {
	      case PayrollAccountCodeUnit.DecimalHour :
		hours = Math.Abs(accountValue.TotalHours);
		break;
	      default :
		throw new Exception(String.Format("Unsupported PayrollAccountUnit ({0})",unit.ToString()));
	    }
	    switch (roundOff) {
	      case PayrollAccountCodeRoundOffRule.Decimal2 :
		hours = Math.Round(hours,NumberOfDecimals);
		break;
	      default :
		throw new Exception(String.Format("Unsupported PayrollAccountCodeRoundOffRule ({0})",roundOff.ToString()));
	    }
	    switch (unit) {
	      case PayrollAccountCodeUnit.DecimalHour :
		res = string.Format("{0}{1}{2:00}",(int)hours,Separator,(hours - (int)hours)*100);
		break;
	      default :
		throw new Exception(String.Format("Unsupported PayrollAccountUnit ({0})",unit.ToString()));
	    }
	    return FormString(res);
	  }
	  //**************************
	  public string FormDecimalHours(TimeSpan ats) {
	    string res = "";
	    string fs = "{0}{1}{2:00}";
	    double hours = Math.Round(ats.Duration().TotalHours,2,MidpointRounding.AwayFromZero);
	    res = String.Format(fs,(int)hours,Separator,(hours - (int)hours)*100);
	    if (res.Length>Length) {
	      throw new Exception("Too short space for data in field: '"+Name+"'");
	    }
	    switch (Adjust) {
	    case "D" :
	    case "R" :
	      res = res.PadLeft(Length,Fill);
	      break;
	    case "L" :
	      res = res.PadRight(Length,Fill);
	      break;
	    }
	    return res;
	  }

	  /// <summary>
	  /// The sign is read from the Hours and Minutes components and is "-" or a space. The digits
	  /// hhmm are left-padded to Length-1 and the sign is put in front. "A" writes minutes as they
	  /// are. "D" turns minutes into hundredths of an hour (45 minutes becomes 75). Example:
	  /// -1h30m, "D", Length 6, Fill '0' gives "-00150".
	  /// </summary>
	  public string FormTimeSpan(TimeSpan ats) {
	    string res = "";
	    string sign = (ats.Hours<0 || ats.Minutes < 0) ? "-" : " " ;
	    switch (Adjust) {
	    case "A" :
	      if (Length == 0) {
		throw new Exception("Zero length not allowed for TimeSpan field: '"+Name+"'");
	      } 
	      res = sign+string.Format("{0:D2}{1:D2}",Math.Abs(ats.Hours),Math.Abs(ats.Minutes)).PadLeft(Length-1,Fill);
	      break;
	    case "D" :
	      if (Length == 0) {
		throw new Exception("Zero length not allowed for TimeSpan field: '"+Name+"'");
	      } 
	      res = sign+string.Format("{0:D2}{1:D2}",Math.Abs(ats.Hours),Math.Abs(ats.Minutes*100/60)).PadLeft(Length-1,Fill);
	      break;
	    default:
	      throw new Exception("Adjustment for TimeSpan field: '"+Name+"', '"+Adjust+"'");
	    }
	    return res;
	  }
	  
	  /// <summary>
	  /// Computes the percentage as account minutes over schema minutes times 100, using its
	  /// absolute value. When the schema time is zero, it uses ag.percent if percentValid is set
	  /// and throws otherwise. With 2 decimals the layout is the integer part, then Separator, then
	  /// two digits: 150/480 minutes is 31.25 and gives "31,25". With 0 decimals the truncated
	  /// integer is zero-padded to Length 3 or 2. In the fallback branch the value is not rounded
	  /// before it is split.
	  /// </summary>
	  public string FormAccountPercent(PayrollAccountGroupingSums ag) {
	    double val = 0;
	    string res = string.Empty;
	    if (ag.SchemaWorkTime.TotalMinutes != 0) {
	      val = Math.Abs(100*(ag.AccountValue.TotalMinutes/ag.SchemaWorkTime.TotalMinutes));
	      if (NumberOfDecimals == 2) {
		val = Math.Round(val,2);
		res = string.Format("{0}{1}{2:00}",(int)val,Separator,100*Math.Round(val - (int)val,2));
	      } else if (NumberOfDecimals == 0 && Length == 3) {
		res = string.Format("{0:000}",(int)val);
	      } else if (NumberOfDecimals == 0 && Length == 2) {
		res = string.Format("{0:00}",(int)val);
	      } else {
		throw new Exception(string.Format("Field: {0} has unsupported number of decimals {1} and or field length {2}.", Name, NumberOfDecimals, Length));
	      }
	    } else if (ag.percentValid) {
	      val = ag.percent.Value * 100;
	      if (NumberOfDecimals == 2) {
		res = string.Format("{0}{1}{2:00}",(int)val, Separator, 100*Math.Round(val - (int)val,2));
	      } else if (NumberOfDecimals == 0 && Length == 3) {
		res = string.Format("{0:000}",(int)val);
	      } else if (NumberOfDecimals == 0 && Length == 2) {
		res = string.Format("{0:00}",(int)val);
	      } else {
		throw new Exception(string.Format("Field: {0} has unsupported number of decimals {1} and or field length {2}.", Name, NumberOfDecimals, Length));
	      }
	    } else {
	      throw new Exception(string.Format("Procentuell frånvaro går inte att räkna fram. Schematid saknas för dagen."));
	    }
	    return FormString(res);
	  }

	  /// <summary>
	  /// Uses the same three layouts as FormAccountPercent, applied to lastDayPercent times 100
	  /// without taking an absolute value.
	  /// </summary>
	  public string FormLastDayPercent(PayrollAccountGroupingSums ag) {
	    double val = 0;
	    string res = string.Empty;
	    val = ag.lastDayPercent * 100;
	    if (NumberOfDecimals == 2) {
	      res = string.Format("{0}{1}{2:00}",(int)val, Separator, 100*Math.Round(val - (int)val,2));
	    } else if (NumberOfDecimals == 0 && Length == 3) {
	      res = string.Format("{0:000}",(int)val);
	    } else if (NumberOfDecimals == 0 && Length == 2) {
	      res = string.Format("{0:00}",(int)val);
	    } else {
	      throw new Exception(string.Format("Field: {0} has unsupported number of decimals {1} and or field length {2}.", Name, NumberOfDecimals, Length));
	    }
	    return FormString(res);
	  }

	  /// <summary>
	  /// Snaps the ratio to 1, 0.75, 0.5, 0.25 or 0.125 when it lies within 0.005 of one of them.
	  /// It then prints whole percent and hundredths: 0.126 snaps to 0.125, giving 12 and 50 and so
	  /// "1250". A ratio of 1 gives "10000", which is five characters.
	  /// </summary>
	  public string FormAndApproximatePercent(PayrollAccountGroupingSums ag) {
	    string res = string.Empty;
	    if (ag.SchemaWorkTime.TotalMinutes == 0) {
	      throw new Exception(string.Format("Procentuell frånvaro går inte att räkna fram. Schematid saknas för dagen."));
	    }
	    double procent = ag.AccountValue.TotalMinutes / ag.SchemaWorkTime.TotalMinutes;
	    double epsilon = 0.005;
	    if (Math.Abs(1.00 - procent) <= epsilon) {
	      procent = 1.00;
	    } else if (Math.Abs(0.75 - procent) <= epsilon) {
	      procent = 0.75;
	    } else if (Math.Abs(0.50 - procent) <= epsilon) {
	      procent = 0.50;
	    } else if (Math.Abs(0.25 - procent) <= epsilon) {
	      procent = 0.25;
	    } else if (Math.Abs(0.125 - procent) <= epsilon) {
	      procent = 0.125;
	    }
	    int nr = (int)(procent * 100);
	    int nro = (int)((procent * 100 - nr)*100);
	    res = string.Format("{0:00}{1:00}",nr,nro);
	    return FormString(res);
	  }

	  /// <summary>
	  /// Works in stages: it picks a raw quantity by unit, rounds it by the code's rule, lays it
	  /// out by unit, optionally adds a sign, and then applies FormString.
	  /// </summary>
	  public string FormAccountTime(PayrollAccountGroupingSums ag) {
	    double val = 0;
	    double valhour = 0;
	    string res = string.Empty;	    
	    switch (ag.AccountCode.Unit) {
	      case PayrollAccountCodeUnit.LastDay :
		// Counts days inclusively, so equal start and last dates give 1.
		val = (ag.AccountLastDate.Date - ag.AccountStartDate.Date).TotalDays + 1;
		break;
	      case PayrollAccountCodeUnit.WorkDay :
		val = ag.AccountDays;
		break;
	      case PayrollAccountCodeUnit.Hour :
		// Reads only the hours component (0–23), not the total hours.
		val = Math.Abs(ag.AccountValue.Hours);
		break;
	      case PayrollAccountCodeUnit.Hours :
	      case PayrollAccountCodeUnit.DecimalHour :
		val = Math.Abs(ag.AccountValue.TotalHours);
		break;
	      case PayrollAccountCodeUnit.DayHourMinute :
		val = Math.Abs(ag.AccountValue.Hours);
		valhour = Math.Abs(ag.AccountValue.Minutes);
		break;
	      case PayrollAccountCodeUnit.Minute :
		val = Math.Abs(ag.AccountValue.TotalMinutes);
		break;
	      case PayrollAccountCodeUnit.Percent :
		if (ag.SchemaWorkTime.TotalMinutes != 0) {
		  val = Math.Abs(ag.AccountValue.TotalMinutes / ag.SchemaWorkTime.TotalMinutes*100);
		} else {
		  throw new Exception(string.Format("Procentuell frånvaro går inte att räkna fram. Schematid saknas för dagen."));
		}
		break;
	      case PayrollAccountCodeUnit.DayCount :
		val = ag.AccountValue.NumberOf;
		break;
	      default :
		throw new Exception(String.Format("Unsupported PayrollAccountUnit ({0})",ag.AccountCode.Unit.ToString()));
	    }
	    switch (ag.AccountCode.RoundOffRule) {
	      case PayrollAccountCodeRoundOffRule.HalfAHour :
		// Rounds HalfAHour up to a whole number and DecimalHourRule down to one.
		val = Math.Ceiling(val);
		break;
	      case PayrollAccountCodeRoundOffRule.DecimalHourRule :
		val = Math.Floor(val);
		break;
	      case PayrollAccountCodeRoundOffRule.None :
	      case PayrollAccountCodeRoundOffRule.Decimal2 :
		val = Math.Round(val,2);
		break;
	      case PayrollAccountCodeRoundOffRule.Decimal2Truncate :
		// Cuts the value at two decimals without rounding, so 7.4999 becomes 7.49.
		val = Math.Truncate(100.0*val)/100.0;
		break;
	      default :
		throw new Exception(String.Format("Unsupported PayrollAccountCodeRoundOffRule ({0})",ag.AccountCode.RoundOffRule.ToString()));
	    }
	    switch (ag.AccountCode.Unit) {
	      case PayrollAccountCodeUnit.DayCount :
		res = string.Format("{0}{1}00",val,Separator);
		break;
	      case PayrollAccountCodeUnit.Hour :
	      case PayrollAccountCodeUnit.WorkDay :
	      case PayrollAccountCodeUnit.LastDay :
		res = string.Format("{0}{1}00",val,Separator);
		break;
	      case PayrollAccountCodeUnit.Minute :
		res = string.Format("{0}",val);
		break;
	      case PayrollAccountCodeUnit.Hours :
	      case PayrollAccountCodeUnit.DecimalHour :
	      case PayrollAccountCodeUnit.Percent :
		res = string.Format("{0}{1}{2:00}",(int)val,Separator,100*(val - (int)val));
		break;
	      case PayrollAccountCodeUnit.DayHourMinute :
		// Example: 2h05m gives "02"+Separator+"05".
		res = string.Format("{0:00}{1}{2:00}",val,Separator,valhour);
		break;
	    }
	    // With "D", a negative value gets "-" and any other value gets a space, and the digits are
	    // padded to Length-1 so the total is Length. A Length of 0 adds no padding and no space.
	    if (Adjust=="D") {
	      string sign = ag.AccountValue.IsNeg ? "-" : (Length == 0 ? "" : " ");
	      res = sign  + (Length == 0 ? res : res.PadLeft(Length - 1, Fill));
	    }
	    return FormString(res);
	  }


	  /// <summary>
	  /// Each '|'-separated entry has the form name;length;adjust;fill;separator;decimals, and the
	  /// parts after the name are optional. The fill is the first character, or a space when that
	  /// part is empty. Example: "Amt;8;R;0" gives Name Amt, Length 8, Adjust R, Fill '0'. Fields
	  /// are appended to the existing list, and an empty input adds one field with an empty name. A
	  /// non-numeric length or decimals part throws from Convert, otherwise the result is true.
	  /// </summary>
	  public static bool LoadDataFields(string LoneFaltList, ref List<DataField> datalist) {
	    bool ok = false;
	    string[] felistor;
	    DataField df;
	    foreach (string fullfelista in LoneFaltList.Split('|')) {
	      felistor = fullfelista.Split(';');

	      df = new DataField(felistor[0]);
				if (felistor.Length >= 2) df.Length = Convert.ToInt32(felistor[1]);
				if (felistor.Length >= 3) df.Adjust = felistor[2];
				if (felistor.Length >= 4) df.Fill = Convert.ToChar((felistor[3]+" ").Substring(0,1));
				if (felistor.Length >= 5) df.Separator = felistor[4];
				if (felistor.Length >= 6) df.NumberOfDecimals = Convert.ToInt32(felistor[5]);
	      datalist.Add(df);
	    }
	    ok = true;
	    return ok;
	  }

	  /// <summary>
	  /// char.IsNumber also accepts Unicode numeric characters other than 0–9, and an empty string
	  /// returns true.
	  /// </summary>
	  public static bool IsNumeric(string num) {
	    bool ok = true;
	    foreach (char c in num) {
	      if (!char.IsNumber(c)) {
		ok = false;
		break;
	      }
	    }
	    return ok;
	  }
	}
}
