//   helper class to execute commands from console by calling exactly conformant code from command line input
//

using UnityEngine;
using System;
using System.Reflection;


public class DebugCommandExecutor
{
	const char kCommandTerminatorChar = ';';
	const char kCommandArgsSeparatorChar = ',';
	const char kTypesMethodSeparator = '.';
	const char kAssemblyNameSeparator = ':';
	const string kValueParseMethodName = "Parse";
	const string kStringValueParseMethodName = "Copy";
	const string kStringTypeName = "System.String";

	public static bool CommandStringTerminated( string executeString )
	{
		// True only when the last ';' is the final character, so "a;" passes and "a;b" fails; null
		// or empty input returns false.
		return !string.IsNullOrEmpty( executeString ) ? executeString.Length - 1 == executeString.LastIndexOf( kCommandTerminatorChar ) : false;
	}

	//	execute command from script: "[Assembly:]Namespace.Type.Method(arg, arg);" calls that public static
	//	method with each argument made by its parameter type's static Parse (a string's by Copy); the
	//	method's result is returned and resultCode is 0, or -1 when no such method takes that many arguments
	//	(of overloads, the first one taking that many)
	public static object Execute( string executeString, out int resultCode )
	{
		object cmdResult = null;
		resultCode = -1;

		if ( CommandStringTerminated( executeString ) )
		{
			string command = executeString.Substring( 0, executeString.Length - 1 ).Trim();
			int argsStart = command.IndexOf( '(' );
			string call = argsStart < 0 ? command : command.Substring( 0, argsStart );
			string argsText = argsStart < 0 ? string.Empty : command.Substring( argsStart + 1 ).TrimEnd( ' ', ')' );
			string[] args = argsText.Trim().Length == 0 ? new string[ 0 ] : argsText.Split( kCommandArgsSeparatorChar );

			int typeStart = call.IndexOf( kAssemblyNameSeparator ) + 1;
			int methodStart = call.LastIndexOf( kTypesMethodSeparator );
			if ( methodStart > typeStart )
			{
				string typeName = call.Substring( typeStart, methodStart - typeStart ).Trim() + ( typeStart > 0 ? ", " + call.Substring( 0, typeStart - 1 ) : string.Empty );
				Type type = Type.GetType( typeName );
				string methodName = call.Substring( methodStart + 1 ).Trim();
				MethodInfo method = type != null ? Array.Find( type.GetMethods( BindingFlags.Public | BindingFlags.Static ), m => m.Name == methodName && m.GetParameters().Length == args.Length ) : null;
				if ( method != null )
				{
					ParameterInfo[] parameters = method.GetParameters();
					object[] values = new object[ args.Length ];
					for ( int i = 0; i < args.Length; ++i )
					{
						Type parameterType = parameters[ i ].ParameterType;
						string parseName = parameterType.FullName == kStringTypeName ? kStringValueParseMethodName : kValueParseMethodName;
						values[ i ] = parameterType.GetMethod( parseName, new Type[] { typeof( string ) } ).Invoke( null, new object[] { args[ i ].Trim() } );
					}
					cmdResult = method.Invoke( null, values );
					resultCode = 0;
				}
			}
		}

		return cmdResult;
    }

}
