/// <summary>
/// Counts frames and, once at least 0.01 s of real time has passed since the last sample, sets FPS
/// to frames divided by elapsed time; 3 frames in 0.05 s gives 60. Start must run first.
/// </summary>
internal static class CFps{
	private static float m_UpdateShowDeltaTime = 0.01f;//更新显示的时间间隔
	private static float m_LastUpdateShowTime = 0f;//上次更新帧率的时间;
	private static int m_FrameUpdate = 0;//帧数;
	private static float m_FPS = 0f;//帧率
	
	public static float FPS{
		get{ return m_FPS; }
	}
	
	public static void Start(){
		m_LastUpdateShowTime = UnityEngine.Time.realtimeSinceStartup;
	}
	
	public static void Update(){
		m_FrameUpdate ++;
		if(UnityEngine.Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime){
			m_FPS = m_FrameUpdate / (UnityEngine.Time.realtimeSinceStartup - m_LastUpdateShowTime);
			m_FrameUpdate = 0;
			m_LastUpdateShowTime = UnityEngine.Time.realtimeSinceStartup;
		}
	}
}
