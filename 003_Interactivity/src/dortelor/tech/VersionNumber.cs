/*
 * Parses a dotted version string into numeric parts and orders versions part by part, with
 * equality and every relational operator built on one comparison; the text is kept only for
 * display.
 */
using System;
using System.Collections.Generic;
namespace dortelor.tech
{
	
	public class VersionNumber {
		string mVersionNumberText;
		List<UInt32> mVersionNumbers = new List<UInt32>();

		/// <summary>
		/// Each dot-separated part must parse as UInt32, so an empty or non-numeric part, as in
		/// "1..2", or a value over UInt32 range makes Convert throw.
		/// </summary>
		public VersionNumber(string versionNumber) {
			mVersionNumberText = versionNumber;
			string[] versionParts = versionNumber.Split ('.');
			
			foreach (string part in versionParts) {
				mVersionNumbers.Add (Convert.ToUInt32(part));
			}
		}
		
		public override string ToString()
		{
			return mVersionNumberText;
		}

		public override bool Equals(object obj) {
			if ( obj is VersionNumber == false ) {
				return false;
			}
			
			return (this == (VersionNumber)obj);
		}
		
		/// <summary>
		/// XOR of the parts gives equal versions equal hashes, since equality requires identical
		/// part lists.
		/// </summary>
		public override int GetHashCode () {
			int hash = 0;
			foreach(int number in mVersionNumbers) {
				hash = hash ^ number;
			}
			
			return hash;
		}
		
		/// <summary>
		/// Numeric, so 1.10 beats 1.9 at index 1 (10 &gt; 9); with a matching prefix the longer
		/// list wins: 1.2 vs 1.2.0 returns 2 - 3 = -1.
		/// </summary>
		static int Compare( VersionNumber num1, VersionNumber num2 ) {
			int minLength = Math.Min ( num1.mVersionNumbers.Count, num2.mVersionNumbers.Count );
			
			for ( int count = 0; count < minLength; count++ ) {
				if ( num1.mVersionNumbers[count] > num2.mVersionNumbers[count] ) {
					return 1;
				}
				else if ( num1.mVersionNumbers[count] < num2.mVersionNumbers[count] ) {
					return -1;
				}
			}
			return (num1.mVersionNumbers.Count - num2.mVersionNumbers.Count);
		}
		
		public static bool operator == ( VersionNumber num1, VersionNumber num2 ) {
			// Two nulls are equal and one null equals nothing, so Compare never sees null here.
			if ( ReferenceEquals ( num1, null ) || ReferenceEquals ( num2, null ) ) {
				return ReferenceEquals ( num1, num2 );
			}
			return ( VersionNumber.Compare ( num1, num2 ) == 0 );
		}
		
		public static bool operator != ( VersionNumber num1, VersionNumber num2 ) {
			return !( num1 == num2 );
		}
		
		public static bool operator < ( VersionNumber num1, VersionNumber num2 ) {
			return ( VersionNumber.Compare ( num1, num2 ) < 0 );
		}
		
		public static bool operator > ( VersionNumber num1, VersionNumber num2 ) {
			return ( VersionNumber.Compare ( num1, num2 ) > 0 );
		}
		
		public static bool operator >= ( VersionNumber num1, VersionNumber num2 ) {
			return ( VersionNumber.Compare ( num1, num2 ) >= 0 );
		}
		
		public static bool operator <= ( VersionNumber num1, VersionNumber num2 ) {
			return ( VersionNumber.Compare ( num1, num2 ) <= 0 );
		}
	}
}
