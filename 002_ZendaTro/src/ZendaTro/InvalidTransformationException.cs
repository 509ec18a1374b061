/*
 * Exception type with the three usual constructors, each passing its arguments to the matching
 * System.Exception constructor.
 */
using System;

namespace ZendaTro
{
	public class InvalidTransformationException : Exception
	{
		public InvalidTransformationException() : base() {}
		public InvalidTransformationException(string message) : base( message) {}
		public InvalidTransformationException(string message, Exception inner) : base( message, inner) {}
	}
}
