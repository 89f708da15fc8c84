using UnityEngine;

/// <summary>
/// Visits every index below the element count exactly once, in an order scrambled by stepping a
/// random skip through the smallest prime at or above the count.
/// </summary>
public class PrimeSearch
{
	private int m_count;
	private int m_prime;
	private int m_skip;
	private int m_position;
	private int m_searches;

	public void Initialize(int elementCount)
	{
		m_count = elementCount;
		m_prime = Mathf.Max(elementCount, 2);
		while (!IsPrime(m_prime))
		{
			m_prime++;
		}
		// Any skip from 1 to prime - 1 shares no factor with the prime, so prime steps reach every
		// position once.
		m_skip = Random.Range(1, m_prime);
		m_position = Random.Range(0, m_prime);
		m_searches = 0;
	}

	/// <summary>
	/// Returns -1 once every index has been given.
	/// </summary>
	public int GetNext()
	{
		if (m_searches >= m_count)
		{
			return -1;
		}
		do
		{
			m_position = (m_position + m_skip) % m_prime;
		}
		while (m_position >= m_count);
		m_searches++;
		return m_position;
	}

	public PrimeSearch Clone()
	{
		return (PrimeSearch)MemberwiseClone();
	}

	private static bool IsPrime(int n)
	{
		for (int d = 2; d * d <= n; d++)
		{
			if (n % d == 0)
			{
				return false;
			}
		}
		return true;
	}
}
