// An int kept xored with a random key so that memory scanners do not find the value.
public class SafeInt
{
	private static readonly System.Random s_random = new System.Random();
	private int m_key;
	private int m_value;

	public SafeInt(int value)
	{
		m_key = s_random.Next();
		m_value = value ^ m_key;
	}

	public int Value
	{
		get { return m_value ^ m_key; }
	}

	public void AddValue(int amount)
	{
		int value = Value + amount;
		m_key = s_random.Next();
		m_value = value ^ m_key;
	}

	public static implicit operator int(SafeInt safeInt)
	{
		return safeInt == null ? 0 : safeInt.Value;
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
