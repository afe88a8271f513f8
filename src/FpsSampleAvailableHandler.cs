/// <summary>
/// Callback that carries an FPS sample from a GameController to its listeners.
/// </summary>
public delegate void FpsSampleAvailableHandler(GameController sender, float fps);
