using UnityEngine;

public static class CustomQualitySetting
{
    /// <summary>
    /// set custom quality level
    /// 
    /// 0: low
    /// 1: middle
    /// 2: high
    /// not use 3 level
    /// </summary>
    public static void SetQualityLevel(int lv)
    {
        QualitySettings.SetQualityLevel(lv);
    }

    /// <summary>
    /// Index 2 or above maps to high, 1 to middle, anything lower to low; e.g. index 3 reports
    /// high.
    /// </summary>
    public static QualityLevel GetQuality()
    {
        int lv = QualitySettings.GetQualityLevel();
        if (lv >= 2)
        {
            return QualityLevel.high;
        }
        else if (lv >= 1)
        {
            return QualityLevel.middle;
        }
        else
        {
            return QualityLevel.low;
        }
    }

    /// <summary>
    /// use hard shadow,idontknow whether to use soft shadow
    /// </summary>
    public static void EnableShadow(bool enable)
    {
        // Enabling always picks hard shadows; soft shadows are never selected here.
        QualitySettings.shadows = enable ? ShadowQuality.HardOnly : ShadowQuality.Disable;
    }

    public static void SetPoolCacheSize(int max)
    {
        GameObjectPool.Instance.SetPoolSize(max);
    }

    public static void SetLoadingTaskCnt(int max)
    {
        ResourcesManager.Instance.SetMaxSyncLoadingCnt(max);
    }

    public static void SetMipmapLevel(int lv)
    {
        // Drops that many top mip levels on all textures: 0 keeps full size, 1 halves, 2 quarters
        // each dimension.
        QualitySettings.masterTextureLimit = lv;
    }

    public static void SetShaderLOD(int lod)
    {
        // Shaders and subshaders with a LOD above this value are skipped globally.
        Shader.globalMaximumLOD = lod;
    }

    public static void SetCombineTexSize(int size)
    {
        Game3DAbout.C3DGameAssist.maxAltasSize = size;
    }

	/// <summary>
	/// 开启阴影效果 hard shadow
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public static void EnableHardShadow(bool enable)
	{
		// Same effect as EnableShadow.
		QualitySettings.shadows = enable ? ShadowQuality.HardOnly : ShadowQuality.Disable;
	}
}
