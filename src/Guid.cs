/*
 * Holds a 128-bit identifier as two 64-bit halves parsed from a 32-digit hex string, the "N" form
 * of System.Guid, and prints it back in the same form. Equality compares both halves, and zero in
 * both counts as undefined.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
[Serializable]
public struct Guid
{
	public ulong high;
	public ulong low;

	public Guid(System.Guid guid)
	{
		// The "N" format gives 32 hex digits without hyphens, so the first 16 go to high and the
		// last 16 to low.
		string guidStr = guid.ToString("N");
		high = GetHigh(guidStr);
		low = GetLow(guidStr);
	}
	
	public Guid(string guid)
	{
		high = GetHigh(guid);
		low = GetLow(guid);
	}
	
	public bool Undefined
	{
		get { return high == 0 && low == 0; }
	}
	
	public void SetGuid(System.Guid guid)
	{
		string guidStr = guid.ToString("N");
		high = GetHigh(guidStr);
		low = GetLow(guidStr);
	}
	
	public void SetGuid(string guid)
	{
		high = GetHigh(guid);
		low = GetLow(guid);
	}
	
	public override string ToString()
	{
		return string.Format("{0:x16}{1:x16}", high, low);
	}
	
	private static ulong GetHigh(string guid)
	{
		// A short string gives 0 instead of throwing: a 20-character string fills high and leaves
		// low at 0.
		if(guid.Length < 16)
		{
			return 0;
		}
		
		return ulong.Parse( guid.Substring(0, 16), System.Globalization.NumberStyles.HexNumber );
	}
	
	private static ulong GetLow(string guid)
	{
		if(guid.Length < 32)
		{
			return 0;
		}
		
		return ulong.Parse( guid.Substring(16, 16), System.Globalization.NumberStyles.HexNumber );
	}
	
	
	public static bool operator == (Guid left, Guid right)
	{
		return (left.high == right.high) && (left.low == right.low);
	}
	public static bool operator != (Guid left, Guid right)
	{
		return (left.high != right.high) || (left.low != right.low);
	}
	
	public override int GetHashCode()
	{
		// Each half is cut to its low 32 bits and the sum wraps, so equal values always give equal
		// hashes.
		return (int)high + (int)low;
	}

	public override bool Equals(object obj)
	{
		if(obj is Guid)
		{
			Guid obj_ = (Guid)obj;
			return obj_ == this;
		}
		
		return base.Equals(obj);
	}
}

}
