/// <summary>
/// Marks a timer event. Kept in the global namespace so it wins over System.Threading.ITimer.
/// </summary>
public interface ITimer
{
}
