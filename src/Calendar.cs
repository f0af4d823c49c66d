using System;

/// <summary>
/// Date fields of a time in ms since 1970-01-01 00:00 UTC (the game clock), read in UTC.
/// get: 4 year, 5 month 1..12, 6 day 1..31, 7 hour 0..23, 8 minute 0..59.
/// </summary>
internal class Calendar {
	public DateTime m_dt;

	public Calendar () {
		m_dt = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	}

	public static Calendar getInstance () {
		return new Calendar ();
	}

	public void setTimeInMillis (long t) {
		m_dt = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks (t * TimeSpan.TicksPerMillisecond);
	}

	public int get (int f) {
		switch (f) {
		case 4:
			return m_dt.Year;
		case 5:
			return m_dt.Month;
		case 6:
			return m_dt.Day;
		case 7:
			return m_dt.Hour;
		case 8:
			return m_dt.Minute;
		}
		return 0;
	}
}
