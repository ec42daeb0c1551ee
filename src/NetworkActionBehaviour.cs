using UnityEngine.Networking;

/// <summary>
/// A networked behaviour that miners use through its actions.
/// </summary>
public abstract class NetworkActionBehaviour : NetworkBehaviour
{
	public abstract UseActionList Actions { get; }
}
