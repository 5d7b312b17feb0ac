/// <summary>
/// Kind of a GameEventNotice; no value is sent yet.
/// </summary>
public enum GAME_EVENT_TYPE
{
}
