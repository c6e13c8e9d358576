using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using DatabaseAdministrator;

namespace DbUpgrader
{
	/// <summary>
	/// A conversion step is a subclass of a metadata "ConversionAction" that invokes 
	/// work on the database.
	/// A conversion Step may include variable steps(like "for each t in tables where ..."
	/// ) when the same work needs to be done on many tables.  The sig of the steps is 
	/// that given the variables, a finite number of work steps result.  Because the 
	/// steps are numerous, the INumberSteps will not be invoked.
	/// </summary>
	public abstract class DbConverter
	{
		/// <summary>
		/// Member for Summary
		/// </summary>
		private string m_summary;
		
		/// <summary>
		/// The overall list of conversion steps handling the conversion task
		/// </summary>
		protected List<DbConversion> m_listConversions;

		/// <summary>
		/// Summation of the conversion steps handled
		/// </summary>
		public virtual string Summary
		{
			get
			{
				return m_summary;
			}
		}

		/// <summary>
		/// Description (Summary + details)
		/// </summary>
		public string Description
		{
			get
			{
				string ret = this.Summary;

				// A converter built with the default constructor and never given a conversion has
				// a null list, so Description is just the Summary.
				if (m_listConversions != null)
				{
					// The count line appears only for two or more conversions; a single conversion
					// is listed without a heading.
					if (m_listConversions.Count > 1)
						ret += " - " + m_listConversions.Count + " conversions" + Environment.NewLine;
					
					foreach (DbConversion cnv in m_listConversions)
					{
						ret += cnv.ToString() + Environment.NewLine;
					}
				}				

				return ret;
			}
		}

		/// <summary>
		/// Backing for Conversions collection property
		/// </summary>
		public List<DbConversion> Conversions
		{
			get
			{
				return m_listConversions;
			}
		}

		/// <summary>
		/// Default Ctor
		/// </summary>
		public DbConverter()
		{
		}

		/// <summary>
		/// Preferred Ctor
		/// </summary>
		/// <param name="listConversions"></param>
		/// <param name="summary"></param>
		public DbConverter(List<DbConversion> listConversions, string summary)
			:this()
		{
			m_listConversions = listConversions;
			m_summary = summary;
		}

		/// <summary>
		/// Add a conversion step to this converter instance.
		/// Invoked by derived class as needed.
		/// </summary>
		/// <param name="conversion"></param>
		protected void AddConversion(DbConversion conversion)
		{
			// The list is created lazily, so it stays null until the first conversion is added.
			if (m_listConversions == null)
			{
				m_listConversions = new List<DbConversion>();
			}
			m_listConversions.Add(conversion);
		}

		/// <summary>
		/// Process the conversion(s) provided in the conversion context command.
		/// Incrementally look at the individual commands, try them, and return 
		/// a "translog" on the relative outcome.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns>A string containing log text returned by the database</returns>
		public StringBuilder Process(DbProviderSpecifics provider)
		{
			StringBuilder sb = new StringBuilder();

			// A null list yields an empty log rather than an error.
			if (m_listConversions != null)
			{
				// Conversions run in the order they were added, each sent as its own command, and
				// any failure propagates out and leaves later conversions unrun.
				foreach (DbConversion cnv in m_listConversions)
				{
					sb.Append(cnv.ProcessAllConversionSteps(provider));
				}
			}
			return sb;
		}

		/// <summary>
		/// Intended for use in an interactive situation where "echo" needed
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Description;
		}
	}
}
