/// <summary>
/// The program's own version: sent to the server, and compared with the update source's exe_ver.sw.
/// </summary>
public static class ProgramUpdate
{
    const int ProgramVersion = 1;

    public static int GetProgramCurrentVersion()
    {
        return ProgramVersion;
    }
}
