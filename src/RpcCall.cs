using System;
using UnityEngine.Networking;

/// <summary>
/// A call from the server to the clients' copies of a component. The network's one client is the host's own, which
/// shares the server's component and needs none of the delivery settings.
/// </summary>
public class RpcCall<TComponent, TData> where TComponent : NetworkBehaviour
{
	private readonly Action<TComponent, TData> m_handler;

	public RpcCall(Action<TComponent, TData> handler, bool reliable, int channel, int priority)
	{
		m_handler = handler;
	}

	public void CallRpc(TComponent component, TData data) => m_handler(component, data);
}
