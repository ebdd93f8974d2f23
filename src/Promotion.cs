/*
 * Parses a JSON array into Periods, one entry per element in array order. A null array leaves the
 * list empty. The dates stay as strings and are not parsed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

// The promotions of a shop article: [{"percent":p,"startdate":d,"enddate":d},...].
public class Promotion
{
	public struct Period
	{
		public int Percent;
		public string StartDate;
		public string EndDate;
	}

	public List<Period> Periods = new List<Period>();

	public Promotion(JSONArray promos)
	{
		if (promos == null)
			return;
		foreach (JSONNode promo in promos.Childs)
			Periods.Add(new Period { Percent = promo["percent"].AsInt, StartDate = promo["startdate"], EndDate = promo["enddate"] });
	}
}
