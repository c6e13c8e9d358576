/*
 * Defines the base-parameter acknowledgement payload and ten versions of it, ParametersBaseAck_1
 * to ParametersBaseAck_10. Each derives from the one before and adds exactly one field at the next
 * FieldOrder number, 22 up to 31. Only the base class has a parameterless constructor, so every
 * version is built from an existing object. Built from the previous version, it copies what that
 * object has and leaves the new field zero; built from its own version, it copies everything.
 * ToString is chained the same way, with each version appending its own field to its parent's
 * text.
 */
namespace LanvoTo.Component.CC3.FrameTypes
{
	using System;
	using PRITANEX.Localization;

	public class ParametersBaseAck : Payload
	{
		/// <summary>
		/// Lengths of the firmCode and branchCode arrays, 5 and 3 bytes; the setters write into
		/// those arrays without resizing them.
		/// </summary>
		const int FIRM_CODE_LEN = 5;
		const int BRANCH_CODE_LEN = 3;

		[FieldOrder(1)]
		public byte cardTrack;

		[FieldOrder(2)]
		public byte cardNrLen;

		[FieldOrder(3)]
		public byte firmCodeLen;

		[FieldOrder(4)]
		public byte branchCodeLen;

		[FieldOrder(5)]
		public byte empNrLen;

		[FieldOrder(6)]
		public byte cardNrStart;

		[FieldOrder(7)]
		public byte firmCodeStart;

		[FieldOrder(8)]
		public byte branchCodeStart;

		[FieldOrder(9)]
		public byte[] firmCode = new byte[FIRM_CODE_LEN];

		[FieldOrder(10)]
		public byte[] branchCode = new byte[BRANCH_CODE_LEN];

		[FieldOrder(11)]
		public byte versionLen;

		[FieldOrder(12)]
		public byte versionStart;

		[FieldOrder(13)]
		public byte costCentre;

		[FieldOrder(14)]
		public byte costLen;

		[FieldOrder(15)]
		public byte teamLen;

		[FieldOrder(16)]
		public byte formLen;

		[FieldOrder(17)]
		public byte memoActive;

		/// <summary>
		/// This byte at FieldOrder 18 stays in the layout and is copied like the others;
		/// ParametersBaseAck_1 adds a separate UInt16 languageId at 22.
		/// </summary>
		[FieldOrder(18)]
		public byte NOT_USED_languageId;

		[FieldOrder(19)]
		public byte workSysActive;

		[FieldOrder(20)]
		public byte updateHour;

		[FieldOrder(21)]
		public byte updateMinute;

		public ParametersBaseAck() : base()
		{
		}

		/// <summary>
		/// Copies all 21 base fields one by one. The byte arrays are assigned by reference, so the
		/// new object and param share one firmCode and one branchCode array, and a write into
		/// either array's bytes shows in both.
		/// </summary>
		public ParametersBaseAck( ParametersBaseAck param )
		{
			cardTrack = param.cardTrack;
			cardNrLen = param.cardNrLen;
			firmCodeLen = param.firmCodeLen;
			branchCodeLen = param.branchCodeLen;
			empNrLen = param.empNrLen;
			cardNrStart = param.cardNrStart;
			firmCodeStart = param.firmCodeStart;
			branchCodeStart = param.branchCodeStart;
			firmCode = param.firmCode;
			branchCode = param.branchCode;
			versionLen = param.versionLen;
			versionStart = param.versionStart;
			costCentre = param.costCentre;
			costLen = param.costLen;
			teamLen = param.teamLen;
			formLen = param.formLen;
			memoActive = param.memoActive;
			NOT_USED_languageId = param.NOT_USED_languageId;
			workSysActive = param.workSysActive;
			updateHour = param.updateHour;
			updateMinute = param.updateMinute;
		}

		public void SetFirmCode( string code )
		{
			String2Byte( code, firmCode );
		}

		public void SetBranchCode( string code )
		{
			String2Byte( code, branchCode );
		}

		/// <summary>
		/// Prints fields 1 to 7 only; each derived version appends just its own added field after
		/// this text.
		/// </summary>
		public override string ToString()
		{
			string s = String.Format("cardTrack {0}\n", cardTrack)
				+ String.Format("cardNrLen {0}\n", cardNrLen)
				+ String.Format("firmCodeLen {0}\n", firmCodeLen)
				+ String.Format("branchCodeLen {0}\n", branchCodeLen)
				+ String.Format("empNrLen {0}\n", empNrLen)
				+ String.Format("cardNrStart {0}\n", cardNrStart)
				+ String.Format("firmCodeStart {0}\n", firmCodeStart);

			return s;
		}
	};

	public class ParametersBaseAck_1 : ParametersBaseAck
	{
		/// <summary>
		/// Upgrade constructor: copies the 21 base fields through base(param) and leaves languageId
		/// at 0.
		/// </summary>
		public ParametersBaseAck_1( ParametersBaseAck param ) : base( param )
		{
		}

		/// <summary>
		/// Same-version copy: base(param) reaches the base copy for fields 1 to 21, then languageId
		/// is copied here. Every later version repeats this pattern. For example, new
		/// ParametersBaseAck_4(p) with p a ParametersBaseAck_4 runs the copies of the base class
		/// and versions 1, 2 and 3, then copies checkRegInterval.
		/// </summary>
		public ParametersBaseAck_1( ParametersBaseAck_1 param ) : base( param )
		{
			languageId = param.languageId;
		}

		[FieldOrder(22)]
		public UInt16 languageId;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("languageId {0}\n", languageId);

			return s;
		}
	};

	public class ParametersBaseAck_2 : ParametersBaseAck_1
	{
		public ParametersBaseAck_2( ParametersBaseAck_1 param ) : base( param )
		{
		}

		public ParametersBaseAck_2( ParametersBaseAck_2 param ) : base( param )
		{
			proximityReader = param.proximityReader;
		}

		[FieldOrder(23)]
		public byte proximityReader;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("proximityReader {0}\n", proximityReader);

			return s;
		}
	};

	public class ParametersBaseAck_3 : ParametersBaseAck_2
	{
		/// <summary>
		/// For a ParametersBaseAck_2 source, base(param) picks the ParametersBaseAck_2 copy
		/// constructor as the most specific match, so fields 1 to 23 are copied and scanAll stays
		/// 0. A newer object passed here, such as a ParametersBaseAck_5, resolves to the
		/// ParametersBaseAck_3 copy constructor instead, and its later fields are dropped.
		/// </summary>
		public ParametersBaseAck_3( ParametersBaseAck_2 param ) : base( param )
		{
		}

		public ParametersBaseAck_3( ParametersBaseAck_3 param ) : base( param )
		{
			scanAll = param.scanAll;
		}

		[FieldOrder(24)]
		public byte scanAll;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("scanAll {0}\n", scanAll);

			return s;
		}
	};

	public class ParametersBaseAck_4 : ParametersBaseAck_3
	{
		public ParametersBaseAck_4( ParametersBaseAck_3 param ) : base( param )
		{
		}

		public ParametersBaseAck_4( ParametersBaseAck_4 param ) : base( param )
		{
			checkRegInterval = param.checkRegInterval;
		}

		[FieldOrder(25)]
		public byte checkRegInterval;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("checkRegInterval {0}\n", checkRegInterval);

			return s;
		}
	};

	public class ParametersBaseAck_5 : ParametersBaseAck_4
	{
		public ParametersBaseAck_5( ParametersBaseAck_4 param ) : base( param )
		{
		}

		public ParametersBaseAck_5( ParametersBaseAck_5 param ) : base( param )
		{
			applicationMode = param.applicationMode;
		}

		[FieldOrder(26)]
		public byte applicationMode;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("applicationMode {0}\n", applicationMode);

			return s;
		}
	};

	public class ParametersBaseAck_6 : ParametersBaseAck_5
	{
		public ParametersBaseAck_6( ParametersBaseAck_5 param ) : base( param )
		{
		}

		public ParametersBaseAck_6( ParametersBaseAck_6 param ) : base( param )
		{
			cardNoDefault = param.cardNoDefault;
		}

		[FieldOrder(27)]
		public byte cardNoDefault;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("cardNoDefault {0}\n", cardNoDefault);

			return s;
		}
	};

	public class ParametersBaseAck_7 : ParametersBaseAck_6
	{
		public ParametersBaseAck_7( ParametersBaseAck_6 param ) : base( param )
		{
		}

		public ParametersBaseAck_7( ParametersBaseAck_7 param ) : base( param )
		{
			lunchKstLen = param.lunchKstLen;
		}

		[FieldOrder(28)]
		public byte lunchKstLen;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("lunchKstLen {0}\n", lunchKstLen);

			return s;
		}
	};

	public class ParametersBaseAck_8 : ParametersBaseAck_7
	{
		public ParametersBaseAck_8( ParametersBaseAck_7 param ) : base( param )
		{
		}

		public ParametersBaseAck_8( ParametersBaseAck_8 param ) : base( param )
		{
			lunchRepSign = param.lunchRepSign;
		}

		[FieldOrder(29)]
		public byte lunchRepSign;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("lunchRepSign {0}\n", lunchRepSign);

			return s;
		}
	};

	public class ParametersBaseAck_9 : ParametersBaseAck_8
	{
		public ParametersBaseAck_9( ParametersBaseAck_8 param ) : base( param )
		{
		}

		public ParametersBaseAck_9( ParametersBaseAck_9 param ) : base( param )
		{
			lunchRegAntal = param.lunchRegAntal;
		}

		[FieldOrder(30)]
		public byte lunchRegAntal;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("lunchRegAntal {0}\n", lunchRegAntal);

			return s;
		}
	};

	public class ParametersBaseAck_10 : ParametersBaseAck_9
	{
		public ParametersBaseAck_10( ParametersBaseAck_9 param ) : base( param )
		{
		}

		public ParametersBaseAck_10( ParametersBaseAck_10 param ) : base( param )
		{
			kundanpassning = param.kundanpassning;
		}

		/// <summary>
		/// kundanpassning at FieldOrder 31 is the last field of the chain, and the next free
		/// FieldOrder number is 32.
		/// </summary>
		[FieldOrder(31)]
		public byte kundanpassning;

		public override string ToString()
		{
			string s = base.ToString() + String.Format("kundanpassning {0}\n", kundanpassning);

			return s;
		}
	};
};
