/*
 * Identifies a tuning state by a base hash string and a diff hash string. It compares itself with
 * another signature, or with a JSON object holding the same two fields.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZendaTro
{
public struct TuningSignature
{
	public string BaseSHA1;
	public string DiffSHA1;
	public double Time;

	/// <summary>
	/// Reads only the two hash fields; Time keeps its default of 0.
	/// </summary>
	public static TuningSignature Create(JObject signature)
	{
		TuningSignature result = default(TuningSignature);
		result.BaseSHA1 = signature.get("BaseSHA1").Value<string>();
		result.DiffSHA1 = signature.get("DiffSHA1").Value<string>();
		return result;
	}

	public override bool Equals(object obj)
	{
		if (obj is TuningSignature)
		{
			return this == (TuningSignature)obj;
		}
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return BaseSHA1.GetHashCode() ^ DiffSHA1.GetHashCode();
	}

	/// <summary>
	/// Joins the two hashes with a dot; for example, base abc and diff def give abc.def.
	/// </summary>
	public override string ToString()
	{
		return BaseSHA1 + "." + DiffSHA1;
	}

	public static bool operator ==(TuningSignature a, TuningSignature b)
	{
		if(System.Object.ReferenceEquals(a, b))
		{
			return true;
		}
		return a.BaseSHA1 == b.BaseSHA1 && a.DiffSHA1 == b.DiffSHA1;
	}

	public static bool operator !=(TuningSignature a, TuningSignature b)
	{
		return !(a == b);
	}

	/// <summary>
	/// A field missing from b is compared as string.Empty rather than null.
	/// </summary>
	public static bool operator ==(TuningSignature a, JObject b)
	{
		return (
			(string)a.BaseSHA1 == b.get<string>("BaseSHA1", string.Empty)
				&& (string)a.DiffSHA1 == b.get<string>("DiffSHA1", string.Empty));
	}

	public static bool operator !=(TuningSignature a, JObject b)
	{
		return !(a == b);
	}
}
}
