using System;
using System.IO;
using UnityEngine;

public class CDataManager
{
    public const string UnpackedAbPath = "unpackedab";
    private const string Prefix = "code_outlived";

    public int OuterDataID;
    public string OuterDataParentFullPath;
    public string OuterDataFullPath;
    public string UnpackedAbFullPath;
    public string InnerDataFullPath;
    public bool UnpackedDataOk = false;
	public bool EnableUnpackedAb = false;
    public string ServerListPath;
	
    public string InnerDataPath = "res_base";

    public void InitPaths()
    {
        CLog.LogFormat(e_LogLevel.Normal, null, "Application.dataPath: {0}", Application.dataPath);
        CLog.LogFormat(e_LogLevel.Normal, null, "Application.streamingAssetsPath: {0}", Application.streamingAssetsPath);
        CLog.LogFormat(e_LogLevel.Normal, null, "Application.persistentDataPath: {0}", Application.persistentDataPath);
        CLog.LogFormat(e_LogLevel.Normal, null, "Application.temporaryCachePath: {0}", Application.temporaryCachePath);

        // set the outer assets, which can be updated, to this dir
        OuterDataID = 1;
        OuterDataParentFullPath = string.IsNullOrEmpty(OuterDataParentFullPath) ?
            Application.persistentDataPath :
            OuterDataParentFullPath;
        // clear, compare to OuterDataID
        CFileSystem.TraverseDir(OuterDataParentFullPath, this.DeleteExpireDataDir);
		
#if UNITY_IPHONE
        const string Platform = "ios";
#elif UNITY_ANDROID
        const string Platform = "android";
#else
        const string Platform = "pc";
#endif
        OuterDataFullPath = Path.Combine(OuterDataParentFullPath, string.Format("{0}{1}/{2}", Prefix, OuterDataID, Platform));

        CLog.LogFormat(e_LogLevel.Normal, null, "OuterDataFullPath: {0}", OuterDataFullPath);

        try
        {
            Directory.CreateDirectory(OuterDataFullPath);
        }
        catch (Exception e)
        {
            CLog.Log(e_LogLevel.Exception, null, e);
            CLog.LogFormat(e_LogLevel.Exception, null, "Failed to create: {0}", this.OuterDataFullPath);
        }

        this.UnpackedAbFullPath = Path.Combine(OuterDataFullPath, UnpackedAbPath);


        // set inner assets to this place
        InnerDataFullPath = "assets://" + InnerDataPath;
		#if UNITY_ANDROID
	if(ObbPathUtility.isObbPathReady){
				InnerDataFullPath = "obb://"+ ObbPathUtility.RawObbPath + ":obb_end://" + InnerDataPath;
		}
		#endif
		Debug.LogFormat("InnerDataFullPath: {0}", InnerDataFullPath);
			
        ServerListPath = Path.Combine(OuterDataFullPath, "serverlist");
        System.IO.Directory.CreateDirectory(ServerListPath);
    }

    public void DeleteUnpackedAbDir()
    {
        try
        {
            if (Directory.Exists(UnpackedAbFullPath))
            {
                Directory.Delete(UnpackedAbFullPath, true);
            }
        }
        catch (Exception e)
        {
            CLog.Log(e_LogLevel.Exception, null, e);
            CLog.Log(e_LogLevel.Exception, null, "Failed on DeleteUnpackedAbDir");
        }
    }

    private void DeleteExpireDataDir(string strFullPath, bool bDir)
    {
        if (!bDir)
        {
            return;
        }
        int i = strFullPath.IndexOf(Prefix);
        if (i < 0)
        {
            return;
        }
        int NumPart;
        if (!int.TryParse(strFullPath.Substring(i + Prefix.Length), out NumPart))
        {
            return;
        }
        if (NumPart == this.OuterDataID)
        {
            return;
        }

        try
        {
            System.IO.Directory.Delete(strFullPath, true);
        }
        catch (Exception e)
        {
            CLog.Log(e_LogLevel.Exception, null, e);
            CLog.LogFormat(e_LogLevel.Exception, null, "Failed to delete path: {0}", strFullPath);
        }
    }
}
