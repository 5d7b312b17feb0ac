/*
 * Holds command-line handling for the engine; the private parser fetches the process argument
 * array from System.Environment.
 */
using UnityEngine;
using System;

public class CCommandLine 
{
    public CCommandLine()
    {
    }

    public void Init()
    {
    }

    private void ParseCommandLine()
    {
        string[] CommandLineArgs = System.Environment.GetCommandLineArgs();
    }
}
