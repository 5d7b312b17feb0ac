/*
 * Holds string names for game events; test is one command name.
 */
using System.Security;
using UnityEngine;

public class GameEventMsg
{
	public static string test = "CS_TEST";
}
