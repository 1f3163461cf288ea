/// <summary>
/// Game phases. The tutorial starts its routine while the state is Tutorial.
/// </summary>
public enum GameState
{
    Menu,
    Playing,
    Tutorial,
    Animating
}
