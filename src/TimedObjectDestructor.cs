/// <summary>
/// Enumerations that choose when a property starts up and what is done to the object or component
/// after a transition.
/// </summary>
public enum PropertyStartupModes
{
    OnEnable = 0,
    OnStart = 1,
    None = 2
}

public enum AfterTransitionActions
{
    DoNothing = 0,
    DeactivateGameObject = 1,
    DestroyGameObject = 2,
    DisableComponent = 3,
    DestroyComponent = 4,
}
