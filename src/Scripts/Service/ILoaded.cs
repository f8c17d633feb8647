/// A service filled from a data file at start-up (ApplicationController.InitializeService).
public interface ILoaded<T>
{
    void Load(T data);
}
