/// <summary>
/// An object ticked by an UpdateObjectManager while valid.
/// </summary>
public interface IUpdater
{
    bool valid { get; set; }
    void OnUpdate(float deltaTime);
    void OnLateUpdate(float deltaTime);
    void OnFixedUpdate(float deltaTime);
}
