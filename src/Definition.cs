/*
 * One translation entry: a lookup key, its translated text, a description, a date parsed by
 * GameTools.ParseDate, and a forceChange flag.
 */
using System;

[Serializable]
public class Definition
{
	public string Key;

	public string Trad;

	public string Description;

	public DateTime Date;

    public bool forceChange;

	public Definition()
	{
		Key = "not set";
		Trad = "not set";
		Description = "not set";
	}

	public Definition(string clef, string trad, string desc, string date)
	{
		Key = clef;
		Trad = trad;
		Description = desc;
		Date = GameTools.ParseDate(date);
	}
}
