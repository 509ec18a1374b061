//   helper class to execute commands from console by calling exactly conformant code from command line input
//

using UnityEngine;
using System;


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

	//	execute command from script
	public static object Execute( string executeString, out int resultCode )
	{
		object cmdResult = null;
		resultCode = -1;

		return cmdResult;
    }

}
